// Stand-in for the model helper library (Vector.ODX201Access): COMPU-METHOD invertibility and physical-to-coded value conversion.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;

using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201Access
{
    public static class CompuMethodHelper
    {
        /// <summary>
        /// Whether the COMPU-INTERNAL-TO-PHYS (internalToPhys true) or the COMPU-PHYS-TO-INTERNAL can be inverted
        /// unambiguously: IDENTICAL and TAB-INTP always; LINEAR when V1 != 0 or there is a COMPU-INVERSE-VALUE;
        /// SCALE-LINEAR when adjacent scales agree on their common boundary, all V1 have one sign (or are 0) and a
        /// scale with V1 = 0 has a COMPU-INVERSE-VALUE; TEXTTABLE when its constants are unique or every scale
        /// has a COMPU-INVERSE-VALUE; COMPUCODE when the other direction is given; RAT-FUNC and SCALE-RAT-FUNC never.
        /// </summary>
        public static bool CompuMethodIsInvertable(VCompuMethod compuMethod, VDopBase dop, bool internalToPhys)
        {
            if (compuMethod == null)
            {
                return true;
            }
            VCompuScaleCollection scales = CompuReader.Scales(compuMethod, internalToPhys);
            switch (compuMethod.GetCategory())
            {
                case VCompuMethod.VCompuCategory.IDENTICAL:
                case VCompuMethod.VCompuCategory.TAB_INTP:
                    return true;
                case VCompuMethod.VCompuCategory.LINEAR:
                    return scales.All(scale => CompuReader.Coefficient(scale, 1) != 0 || CompuReader.HasInverseValue(scale));
                case VCompuMethod.VCompuCategory.SCALE_LINEAR:
                    return ScaleLinearIsInvertable(scales);
                case VCompuMethod.VCompuCategory.TEXTTABLE:
                    List<string> constants = scales.Select(CompuReader.ConstText).ToList();
                    return constants.Distinct().Count() == constants.Count || scales.All(CompuReader.HasInverseValue);
                case VCompuMethod.VCompuCategory.COMPU_CODE:
                    return internalToPhys ? compuMethod.HasCompuPhysToInternal() : compuMethod.HasCompuInternalToPhys();
                case VCompuMethod.VCompuCategory.RAT_FUNC:
                case VCompuMethod.VCompuCategory.SCALE_RAT_FUNC:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>The COMPU-METHOD of the DOP, or null.</summary>
        public static VCompuMethod GetCompuMethod(VDopBase dop)
        {
            return OdxValueReader.ChildOf<VCompuMethod>(dop);
        }

        /// <summary>The COMPU-SCALEs of COMPU-INTERNAL-TO-PHYS (true) or COMPU-PHYS-TO-INTERNAL (false); null when there are none.</summary>
        public static VCompuScaleCollection GetCompuScaleCollection(VCompuMethod compuMethod, bool internalToPhys)
        {
            VCompuScaleCollection scales = compuMethod == null ? null : CompuReader.Scales(compuMethod, internalToPhys);
            return scales == null || scales.Count() == 0 ? null : scales;
        }

        private static bool ScaleLinearIsInvertable(VCompuScaleCollection scales)
        {
            int sign = 0;
            foreach (VCompuScale scale in scales)
            {
                int scaleSign = Math.Sign(CompuReader.Coefficient(scale, 1));
                if (scaleSign == 0 && !CompuReader.HasInverseValue(scale))
                {
                    return false;
                }
                if (scaleSign != 0 && sign != 0 && scaleSign != sign)
                {
                    return false;
                }
                sign = scaleSign != 0 ? scaleSign : sign;
            }
            // Adjacent scales: the upper limit of one is the lower limit of the next (in the order of their lower limits).
            List<VCompuScale> ordered = scales.Where(scale => CompuReader.LimitNumber(scale.GetLowerLimit()).HasValue)
                                              .OrderBy(scale => CompuReader.LimitNumber(scale.GetLowerLimit()).Value).ToList();
            for (int i = 0; i + 1 < ordered.Count; i++)
            {
                double? boundary = CompuReader.LimitNumber(ordered[i].GetUpperLimit());
                if (boundary.HasValue && boundary == CompuReader.LimitNumber(ordered[i + 1].GetLowerLimit()) &&
                    CompuReader.Evaluate(ordered[i], boundary.Value) != CompuReader.Evaluate(ordered[i + 1], boundary.Value))
                {
                    return false;
                }
            }
            return true;
        }
    }

    public static class ValueValidationHelper
    {
        public enum ValidityResult
        {
            /// <summary>The value converts to a coded value that its DOP allows.</summary>
            Valid,

            /// <summary>The physical value is not a value of the DOP's PHYSICAL-TYPE.</summary>
            NotOfRequiredType,

            /// <summary>The value cannot be converted, or the internal value does not fit the DIAG-CODED-TYPE.</summary>
            NotValid,

            /// <summary>The internal value lies outside the INTERNAL-CONSTR or in a SCALE-CONSTR that is not VALID.</summary>
            LimitCannotBeEvaluated
        }

        /// <summary>
        /// Converts a physical value of the DOP to its internal (coded) value: parses it by the PHYSICAL-TYPE,
        /// applies the COMPU-PHYS-TO-INTERNAL or inverts the COMPU-INTERNAL-TO-PHYS (IDENTICAL, LINEAR,
        /// SCALE-LINEAR, TEXTTABLE, TAB-INTP), then checks the result against the INTERNAL-CONSTR and the range of
        /// the DIAG-CODED-TYPE. True when it passes, or when there is nothing to check it against (no
        /// PHYSICAL-TYPE, a COMPU-METHOD that cannot be inverted); then codedValue stays null.
        /// </summary>
        public static bool GetCodedFromPhysicalValue(string physicalValue, VDopBase dop, VDiagLayer layer, out string codedValue, out ValidityResult validityResult)
        {
            codedValue = null;
            validityResult = ValidityResult.Valid;
            if (physicalValue == null || dop == null)
            {
                validityResult = ValidityResult.NotValid;
                return false;
            }
            VPhysicalType physicalType = OdxValueReader.ChildOf<VPhysicalType>(dop);
            if (physicalType == null)
            {
                return true;
            }
            VPhysicalType.VPhysicalDataType physicalDataType = physicalType.GetBaseDataType();
            if (!DataTypeHelper.StringIsDataTypeValid(physicalValue, physicalDataType))
            {
                validityResult = ValidityResult.NotOfRequiredType;
                return false;
            }
            string physical = physicalDataType == VPhysicalType.VPhysicalDataType.A_ASCIISTRING ||
                              physicalDataType == VPhysicalType.VPhysicalDataType.A_UNICODE2STRING ? physicalValue : physicalValue.Trim();

            string internalValue;
            bool evaluable;
            if (!CompuReader.ToInternal(OdxValueReader.ChildOf<VCompuMethod>(dop), physical, out internalValue, out evaluable))
            {
                validityResult = ValidityResult.NotValid;
                return false;
            }
            if (!evaluable)
            {
                return true;
            }

            VDiagCodedType.VDataType codedDataType;
            VDiagCodedType.VEncoding encoding;
            DataTypeHelper.TryGetDataTypeAndEncoding(dop, true, out codedDataType, out encoding);
            if (!IsWithinInternalConstr(OdxValueReader.ChildOf<VInternalConstr>(dop), internalValue, codedDataType))
            {
                validityResult = ValidityResult.LimitCannotBeEvaluated;
                return false;
            }
            if (!FitsCodedType(OdxValueReader.ChildOf<VDiagCodedType>(dop), codedDataType, encoding, ref internalValue))
            {
                validityResult = ValidityResult.NotValid;
                return false;
            }
            codedValue = internalValue;
            return true;
        }

        private static bool IsWithinInternalConstr(VInternalConstr internalConstr, string internalValue, VDiagCodedType.VDataType codedDataType)
        {
            if (internalConstr == null)
            {
                return true;
            }
            LimitX value = new LimitX(internalValue, codedDataType);
            if (!value.IsValid)
            {
                return true;
            }
            if (!IsWithin(internalConstr, value, codedDataType))
            {
                return false;
            }
            foreach (VScaleConstr scaleConstr in internalConstr.ScaleConstrCollection())
            {
                string validity = (string)scaleConstr.Xml.Attribute("VALIDITY");
                if (validity != null && validity != "VALID" && IsWithin(scaleConstr, value, codedDataType))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>True when the value lies within the LOWER-LIMIT and UPPER-LIMIT the element gives (a missing one does not bound).</summary>
        private static bool IsWithin(VLimitedElement constraint, LimitX value, VDiagCodedType.VDataType dataType)
        {
            return value.IsWithin(new LimitX(constraint.GetLowerLimit(), dataType, VDiagCodedType.VEncoding.UNDEFINED),
                                  new LimitX(constraint.GetUpperLimit(), dataType, VDiagCodedType.VEncoding.UNDEFINED));
        }

        /// <summary>Whether the internal value is a value of the coded type and fits its bit length; integers are rounded.</summary>
        private static bool FitsCodedType(VDiagCodedType diagCodedType, VDiagCodedType.VDataType dataType, VDiagCodedType.VEncoding encoding, ref string internalValue)
        {
            if (diagCodedType == null)
            {
                return true;
            }
            int bitLength = (int)diagCodedType.GetStandardBitLength();
            double number;
            double min;
            double max;
            switch (dataType)
            {
                case VDiagCodedType.VDataType.A_INT32:
                case VDiagCodedType.VDataType.A_UINT32:
                    if (!OdxValueReader.TryParseNumber(internalValue, out number) || double.IsNaN(number) || double.IsInfinity(number))
                    {
                        return false;
                    }
                    number = Math.Round(number, MidpointRounding.AwayFromZero);
                    OdxValueReader.TryGetCodedRange(dataType, encoding, (uint)bitLength, out min, out max);
                    internalValue = number.ToString("F0", CultureInfo.InvariantCulture);
                    return number >= min && number <= max;
                case VDiagCodedType.VDataType.A_FLOAT32:
                case VDiagCodedType.VDataType.A_FLOAT64:
                    if (!OdxValueReader.TryParseNumber(internalValue, out number))
                    {
                        return false;
                    }
                    OdxValueReader.TryGetCodedRange(dataType, encoding, (uint)bitLength, out min, out max);
                    return double.IsNaN(number) || double.IsInfinity(number) || (number >= min && number <= max);
                case VDiagCodedType.VDataType.A_BYTEFIELD:
                    byte[] bytes = VByteStream.ParseHex(internalValue, false);
                    return bytes != null && (bitLength == 0 || bytes.Length * 8 <= bitLength);
                case VDiagCodedType.VDataType.A_ASCIISTRING:
                    return bitLength == 0 || internalValue.Length * 8 <= bitLength;
                case VDiagCodedType.VDataType.A_UTF8STRING:
                    return bitLength == 0 || Encoding.UTF8.GetByteCount(internalValue) * 8 <= bitLength;
                case VDiagCodedType.VDataType.A_UNICODE2STRING:
                    return bitLength == 0 || internalValue.Length * 16 <= bitLength;
                default:
                    return true;
            }
        }
    }

    /// <summary>Reads and evaluates the COMPU-SCALEs of a COMPU-METHOD: their values, coefficients and inverse values, which the model has no members for.</summary>
    internal static class CompuReader
    {
        /// <summary>The COMPU-INTERNAL-TO-PHYS (true) or COMPU-PHYS-TO-INTERNAL (false) of the method, or null.</summary>
        internal static VCompuInternalToPhys Section(VCompuMethod compuMethod, bool internalToPhys)
        {
            if (internalToPhys)
            {
                return compuMethod.GetCompuInternalToPhys();
            }
            XElement physToInternal = compuMethod.ChildXml("COMPU-PHYS-TO-INTERNAL");
            return physToInternal == null ? null : compuMethod.Model.GetElement(physToInternal) as VCompuInternalToPhys;
        }

        /// <summary>The COMPU-SCALEs of COMPU-INTERNAL-TO-PHYS (true) or COMPU-PHYS-TO-INTERNAL (false); empty when there are none.</summary>
        internal static VCompuScaleCollection Scales(VCompuMethod compuMethod, bool internalToPhys)
        {
            VCompuInternalToPhys section = Section(compuMethod, internalToPhys);
            return section == null ? new VCompuScaleCollection(Enumerable.Empty<VCompuScale>()) : section.GetCompuScales();
        }

        /// <summary>The i-th V of the COMPU-NUMERATOR (0 when absent or unreadable).</summary>
        internal static double Coefficient(VCompuScale scale, int index)
        {
            return Numbers(scale, "COMPU-NUMERATOR").ElementAtOrDefault(index);
        }

        /// <summary>The V of COMPU-RATIONAL-COEFFS/COMPU-NUMERATOR or COMPU-DENOMINATOR.</summary>
        internal static List<double> Numbers(VCompuScale scale, string part)
        {
            XElement coefficients = scale.ChildXml("COMPU-RATIONAL-COEFFS");
            coefficients = coefficients == null ? null : coefficients.Element(part);
            List<double> numbers = new List<double>();
            if (coefficients != null)
            {
                foreach (XElement v in coefficients.Elements("V"))
                {
                    double value;
                    numbers.Add(OdxValueReader.TryParseNumber(v.Value, out value) ? value : 0);
                }
            }
            return numbers;
        }

        /// <summary>The rational function of the scale at x: sum(N[i] x^i) / sum(D[i] x^i), the denominator 1 when absent.</summary>
        internal static double Evaluate(VCompuScale scale, double x)
        {
            List<double> denominator = Numbers(scale, "COMPU-DENOMINATOR");
            return Polynomial(Numbers(scale, "COMPU-NUMERATOR"), x) / (denominator.Count == 0 ? 1 : Polynomial(denominator, x));
        }

        private static double Polynomial(List<double> coefficients, double x)
        {
            double sum = 0;
            for (int i = coefficients.Count - 1; i >= 0; i--)
            {
                sum = sum * x + coefficients[i];
            }
            return sum;
        }

        /// <summary>The V or VT of the scale's COMPU-CONST, or null.</summary>
        internal static string ConstText(VCompuScale scale)
        {
            return ValueText(scale.ChildXml("COMPU-CONST"));
        }

        internal static bool HasInverseValue(VCompuScale scale)
        {
            return scale.ChildXml("COMPU-INVERSE-VALUE") != null;
        }

        /// <summary>The V or VT of the scale's COMPU-INVERSE-VALUE, else the text of its LOWER-LIMIT; null when it has neither.</summary>
        private static string InverseValueOrLowerLimit(VCompuScale scale)
        {
            VLimit lower = scale.GetLowerLimit();
            return ValueText(scale.ChildXml("COMPU-INVERSE-VALUE")) ?? (lower == null ? null : lower.GetBaseMember());
        }

        /// <summary>The V or VT of a COMPU-CONST / COMPU-INVERSE-VALUE / COMPU-DEFAULT-VALUE, or null.</summary>
        internal static string ValueText(XElement value)
        {
            if (value == null)
            {
                return null;
            }
            XElement v = value.Element("V") ?? value.Element("VT");
            return v == null ? null : v.Value;
        }

        /// <summary>The number of a finite limit, or null.</summary>
        internal static double? LimitNumber(VLimit limit)
        {
            double value;
            if (limit == null || limit.GetIntervalType() == VLimit.VIntervalType.Infinite || !OdxValueReader.TryParseNumber(limit.GetBaseMember(), out value))
            {
                return null;
            }
            return value;
        }

        /// <summary>True when x lies within the scale's limits, their INTERVAL-TYPEs respected.</summary>
        internal static bool Contains(VCompuScale scale, double x)
        {
            double? lower = LimitNumber(scale.GetLowerLimit());
            double? upper = LimitNumber(scale.GetUpperLimit());
            bool lowerOpen = lower.HasValue && scale.GetLowerLimit().GetIntervalType() == VLimit.VIntervalType.Open;
            bool upperOpen = upper.HasValue && scale.GetUpperLimit().GetIntervalType() == VLimit.VIntervalType.Open;
            return (!lower.HasValue || (lowerOpen ? x > lower.Value : x >= lower.Value)) &&
                   (!upper.HasValue || (upperOpen ? x < upper.Value : x <= upper.Value));
        }

        /// <summary>
        /// The internal value of a physical value: through the COMPU-PHYS-TO-INTERNAL where there is one, else by
        /// inverting the COMPU-INTERNAL-TO-PHYS. False when the value has no internal value; evaluable false when
        /// the method cannot be computed here (COMPUCODE, RAT-FUNC without PHYS-TO-INTERNAL).
        /// </summary>
        internal static bool ToInternal(VCompuMethod compuMethod, string physical, out string internalValue, out bool evaluable)
        {
            internalValue = physical;
            evaluable = true;
            VCompuMethod.VCompuCategory category = compuMethod == null ? VCompuMethod.VCompuCategory.IDENTICAL : compuMethod.GetCategory();
            if (category == VCompuMethod.VCompuCategory.IDENTICAL)
            {
                return true;
            }
            VCompuScaleCollection physToInternal = Scales(compuMethod, false);
            if (physToInternal.Count() > 0)
            {
                return Forward(category, physToInternal, Section(compuMethod, false), physical, out internalValue, out evaluable);
            }
            return Inverse(category, Scales(compuMethod, true), Section(compuMethod, true), physical, out internalValue, out evaluable);
        }

        private static bool Forward(VCompuMethod.VCompuCategory category, VCompuScaleCollection scales, VCompuInternalToPhys section, string input, out string output, out bool evaluable)
        {
            output = null;
            evaluable = true;
            double x;
            bool isNumber = OdxValueReader.TryParseNumber(input, out x);
            switch (category)
            {
                case VCompuMethod.VCompuCategory.TEXTTABLE:
                    foreach (VCompuScale scale in scales)
                    {
                        VLimit lower = scale.GetLowerLimit();
                        if (lower != null && (lower.GetBaseMember() == input || (isNumber && Contains(scale, x))))
                        {
                            output = ConstText(scale);
                            return output != null;
                        }
                    }
                    break;
                case VCompuMethod.VCompuCategory.LINEAR:
                case VCompuMethod.VCompuCategory.SCALE_LINEAR:
                case VCompuMethod.VCompuCategory.RAT_FUNC:
                case VCompuMethod.VCompuCategory.SCALE_RAT_FUNC:
                    if (!isNumber)
                    {
                        return false;
                    }
                    foreach (VCompuScale scale in scales.Where(scale => Contains(scale, x)))
                    {
                        output = Format(Evaluate(scale, x));
                        return true;
                    }
                    break;
                case VCompuMethod.VCompuCategory.TAB_INTP:
                    double y;
                    if (isNumber && Interpolate(scales, x, false, out y))
                    {
                        output = Format(y);
                        return true;
                    }
                    break;
                default:
                    evaluable = false;
                    return true;
            }
            output = ValueText(section.ChildXml("COMPU-DEFAULT-VALUE"));
            return output != null;
        }

        private static bool Inverse(VCompuMethod.VCompuCategory category, VCompuScaleCollection scales, VCompuInternalToPhys section, string physical, out string internalValue, out bool evaluable)
        {
            internalValue = null;
            evaluable = true;
            double y;
            bool isNumber = OdxValueReader.TryParseNumber(physical, out y);
            switch (category)
            {
                case VCompuMethod.VCompuCategory.LINEAR:
                case VCompuMethod.VCompuCategory.SCALE_LINEAR:
                    if (!isNumber)
                    {
                        return false;
                    }
                    foreach (VCompuScale scale in scales)
                    {
                        double factor = Coefficient(scale, 1);
                        List<double> denominator = Numbers(scale, "COMPU-DENOMINATOR");
                        double divisor = denominator.Count == 0 ? 1 : denominator[0];
                        if (factor != 0)
                        {
                            double x = (y * divisor - Coefficient(scale, 0)) / factor;
                            if (Contains(scale, x))
                            {
                                internalValue = Format(x);
                                return true;
                            }
                        }
                        else if (divisor != 0 && Coefficient(scale, 0) / divisor == y)
                        {
                            internalValue = InverseValueOrLowerLimit(scale);
                            return internalValue != null;
                        }
                    }
                    return false;
                case VCompuMethod.VCompuCategory.TEXTTABLE:
                    foreach (VCompuScale scale in scales.Where(scale => ConstText(scale) == physical))
                    {
                        internalValue = InverseValueOrLowerLimit(scale);
                        return internalValue != null;
                    }
                    XElement defaultValue = section == null ? null : section.ChildXml("COMPU-DEFAULT-VALUE");
                    if (defaultValue != null && ValueText(defaultValue) == physical)
                    {
                        internalValue = ValueText(defaultValue.Element("COMPU-INVERSE-VALUE"));
                        return internalValue != null;
                    }
                    return false;
                case VCompuMethod.VCompuCategory.TAB_INTP:
                    double internalNumber;
                    if (isNumber && Interpolate(scales, y, true, out internalNumber))
                    {
                        internalValue = Format(internalNumber);
                        return true;
                    }
                    return false;
                default:
                    evaluable = false;
                    return true;
            }
        }

        /// <summary>
        /// Linear interpolation over the points (LOWER-LIMIT, COMPU-CONST) of a TAB-INTP, from x to y, or from y
        /// back to x (inverse).
        /// </summary>
        private static bool Interpolate(VCompuScaleCollection scales, double value, bool inverse, out double result)
        {
            result = 0;
            List<double[]> points = new List<double[]>();
            foreach (VCompuScale scale in scales)
            {
                double? x = LimitNumber(scale.GetLowerLimit());
                double y;
                if (x.HasValue && OdxValueReader.TryParseNumber(ConstText(scale), out y))
                {
                    points.Add(inverse ? new[] { y, x.Value } : new[] { x.Value, y });
                }
            }
            for (int i = 0; i < points.Count; i++)
            {
                if (points[i][0] == value)
                {
                    result = points[i][1];
                    return true;
                }
                if (i + 1 < points.Count && Math.Min(points[i][0], points[i + 1][0]) < value && value < Math.Max(points[i][0], points[i + 1][0]))
                {
                    result = points[i][1] + (value - points[i][0]) * (points[i + 1][1] - points[i][1]) / (points[i + 1][0] - points[i][0]);
                    return true;
                }
            }
            return false;
        }

        private static string Format(double value)
        {
            return value.ToString("R", CultureInfo.InvariantCulture);
        }
    }
}
