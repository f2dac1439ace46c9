// Stand-in for the model helper library (Vector.ODX201Access): byte-array arithmetic, typed limits, data types and SCALE-CONSTR ranges.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;

using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201Access
{
    /// <summary>Unsigned big-endian arithmetic on byte arrays (addresses and sizes of any length).</summary>
    public static class ValueUtil
    {
        /// <summary>The sum of two unsigned big-endian numbers, as long as the longer one (one byte more on a carry).</summary>
        public static byte[] AddValuesOfByteArrays(byte[] a, byte[] b)
        {
            a = a ?? new byte[0];
            b = b ?? new byte[0];
            int length = Math.Max(a.Length, b.Length);
            byte[] sum = new byte[length];
            int carry = 0;
            for (int i = 1; i <= length; i++)
            {
                int digit = carry;
                digit += a.Length - i >= 0 ? a[a.Length - i] : 0;
                digit += b.Length - i >= 0 ? b[b.Length - i] : 0;
                sum[length - i] = (byte)(digit & 0xFF);
                carry = digit >> 8;
            }
            if (carry == 0)
            {
                return sum;
            }
            byte[] extended = new byte[length + 1];
            extended[0] = (byte)carry;
            Array.Copy(sum, 0, extended, 1, length);
            return extended;
        }

        /// <summary>True when the inclusive ranges [start1, end1] and [start2, end2] share at least one value.</summary>
        public static bool AreRangesOverlapping(byte[] start1, byte[] end1, byte[] start2, byte[] end2)
        {
            return Compare(start2, end1) <= 0 && Compare(start1, end2) <= 0;
        }

        public static string ByteArrayToHexString(byte[] bytes)
        {
            StringBuilder text = new StringBuilder();
            foreach (byte value in bytes ?? new byte[0])
            {
                text.Append(value.ToString("X2", CultureInfo.InvariantCulture));
            }
            return text.ToString();
        }

        /// <summary>Numeric comparison of two unsigned big-endian numbers; leading zeros and lengths do not matter.</summary>
        public static bool IsByteArray1LargerThanByteArray2(byte[] a, byte[] b)
        {
            return Compare(a, b) > 0;
        }

        /// <summary>-1, 0 or 1 as the unsigned big-endian value of a is less than, equal to or greater than b's.</summary>
        internal static int Compare(byte[] a, byte[] b)
        {
            a = a ?? new byte[0];
            b = b ?? new byte[0];
            int startA = 0;
            while (startA < a.Length && a[startA] == 0)
            {
                startA++;
            }
            int startB = 0;
            while (startB < b.Length && b[startB] == 0)
            {
                startB++;
            }
            int lengthA = a.Length - startA;
            int lengthB = b.Length - startB;
            if (lengthA != lengthB)
            {
                return lengthA < lengthB ? -1 : 1;
            }
            for (int i = 0; i < lengthA; i++)
            {
                if (a[startA + i] != b[startB + i])
                {
                    return a[startA + i] < b[startB + i] ? -1 : 1;
                }
            }
            return 0;
        }
    }

    /// <summary>
    /// The value of a LOWER-LIMIT or UPPER-LIMIT, typed by a coded or physical data type: a number for the
    /// numeric types, big-endian bytes for A_BYTEFIELD, text (ordinal order) for the string types; with an
    /// unknown type a number where the text is one, else the text. An OPEN limit lies just inside its value
    /// (a lower limit just above it, an upper limit just below it); an INFINITE one at the end of the value
    /// range of the coded type, or at infinity. A missing or unreadable limit compares false with anything.
    /// </summary>
    public class LimitX
    {
        private readonly bool valid;
        private readonly int infinity;
        private readonly int openOffset;
        private readonly double? number;
        private readonly byte[] bytes;
        private readonly string text;

        public LimitX(VLimit limit, VDiagCodedType.VDataType dataType, VDiagCodedType.VEncoding encoding)
            : this(limit, dataType, encoding, 0)
        {
        }

        public LimitX(VLimit limit, VDiagCodedType.VDataType dataType, VDiagCodedType.VEncoding encoding, uint bitLength)
        {
            if (limit == null)
            {
                return;
            }
            bool isLower = limit.Xml.Name.LocalName == "LOWER-LIMIT";
            VLimit.VIntervalType intervalType = limit.GetIntervalType();
            if (intervalType == VLimit.VIntervalType.Infinite)
            {
                double min;
                double max;
                if (OdxValueReader.TryGetCodedRange(dataType, encoding, bitLength, out min, out max))
                {
                    number = isLower ? min : max;
                }
                else
                {
                    infinity = isLower ? -1 : 1;
                }
                valid = true;
                return;
            }
            if (intervalType == VLimit.VIntervalType.Open)
            {
                openOffset = isLower ? 1 : -1;
            }
            valid = Parse(limit.GetBaseMember(), dataType, out number, out bytes, out text);
        }

        /// <summary>A closed point value given as text, typed like a limit.</summary>
        internal LimitX(string value, VDiagCodedType.VDataType dataType)
        {
            valid = value != null && Parse(value, dataType, out number, out bytes, out text);
        }

        /// <summary>A closed point value.</summary>
        internal LimitX(double value)
        {
            valid = true;
            number = value;
        }

        internal bool IsValid
        {
            get { return valid; }
        }

        /// <summary>True when this value is at or above lower and at or below upper; a null or unreadable bound does not bound.</summary>
        internal bool IsWithin(LimitX lower, LimitX upper)
        {
            return (ReferenceEquals(lower, null) || !lower.valid || this >= lower) && (ReferenceEquals(upper, null) || !upper.valid || this <= upper);
        }

        public static bool operator <(LimitX a, LimitX b)
        {
            int? result = Compare(a, b);
            return result.HasValue && result.Value < 0;
        }

        public static bool operator >(LimitX a, LimitX b)
        {
            int? result = Compare(a, b);
            return result.HasValue && result.Value > 0;
        }

        public static bool operator <=(LimitX a, LimitX b)
        {
            int? result = Compare(a, b);
            return result.HasValue && result.Value <= 0;
        }

        public static bool operator >=(LimitX a, LimitX b)
        {
            int? result = Compare(a, b);
            return result.HasValue && result.Value >= 0;
        }

        public static bool operator ==(LimitX a, LimitX b)
        {
            int? result = Compare(a, b);
            return result.HasValue && result.Value == 0;
        }

        public static bool operator !=(LimitX a, LimitX b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj as LimitX;
        }

        public override int GetHashCode()
        {
            return infinity * 3 + openOffset;
        }

        public override string ToString()
        {
            if (!valid)
            {
                return "<undefined>";
            }
            if (infinity != 0)
            {
                return infinity < 0 ? "-INF" : "INF";
            }
            return number.HasValue ? number.Value.ToString("R", CultureInfo.InvariantCulture)
                                   : bytes != null ? ValueUtil.ByteArrayToHexString(bytes) : text;
        }

        private static bool Parse(string value, VDiagCodedType.VDataType dataType, out double? number, out byte[] bytes, out string text)
        {
            number = null;
            bytes = null;
            text = value;
            double parsed;
            switch (dataType)
            {
                case VDiagCodedType.VDataType.A_INT32:
                case VDiagCodedType.VDataType.A_UINT32:
                case VDiagCodedType.VDataType.A_FLOAT32:
                case VDiagCodedType.VDataType.A_FLOAT64:
                    if (!OdxValueReader.TryParseNumber(value, out parsed))
                    {
                        return false;
                    }
                    number = parsed;
                    return true;
                case VDiagCodedType.VDataType.A_BYTEFIELD:
                    bytes = VByteStream.ParseHex(value, false);
                    return bytes != null;
                case VDiagCodedType.VDataType.A_ASCIISTRING:
                case VDiagCodedType.VDataType.A_UTF8STRING:
                case VDiagCodedType.VDataType.A_UNICODE2STRING:
                    return true;
                default:
                    if (OdxValueReader.TryParseNumber(value, out parsed))
                    {
                        number = parsed;
                    }
                    return true;
            }
        }

        /// <summary>-1, 0 or 1; null when the two cannot be compared.</summary>
        private static int? Compare(LimitX a, LimitX b)
        {
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null) || !a.valid || !b.valid)
            {
                return null;
            }
            int result;
            if (a.infinity != 0 || b.infinity != 0)
            {
                result = a.infinity.CompareTo(b.infinity);
            }
            else if (a.number.HasValue && b.number.HasValue)
            {
                result = a.number.Value.CompareTo(b.number.Value);
            }
            else if (a.bytes != null && b.bytes != null)
            {
                result = ValueUtil.Compare(a.bytes, b.bytes);
            }
            else if (a.text != null && b.text != null)
            {
                result = Math.Sign(string.CompareOrdinal(a.text, b.text));
            }
            else
            {
                return null;
            }
            if (result == 0 && a.infinity == 0)
            {
                result = a.openOffset.CompareTo(b.openOffset);
            }
            return result;
        }
    }

    /// <summary>Data types of DOPs and COMPU-METHODs, and whether a text is a value of a data type.</summary>
    public static class DataTypeHelper
    {
        public static bool DataTypeIsNumeric(VDiagCodedType.VDataType dataType)
        {
            return dataType == VDiagCodedType.VDataType.A_INT32 || dataType == VDiagCodedType.VDataType.A_UINT32 ||
                   dataType == VDiagCodedType.VDataType.A_FLOAT32 || dataType == VDiagCodedType.VDataType.A_FLOAT64;
        }

        /// <summary>
        /// True when the DOP owning the COMPU-METHOD has a string data type on one of the sides asked for: the
        /// internal side (DIAG-CODED-TYPE) or the physical side (PHYSICAL-TYPE).
        /// </summary>
        public static bool DataTypeIsString(VCompuMethod compuMethod, bool internalType, bool physicalType)
        {
            VDopBase dop = compuMethod == null ? null : compuMethod.GetAncestor<VDopBase>();
            VDiagCodedType.VDataType dataType;
            VDiagCodedType.VEncoding encoding;
            return (internalType && TryGetDataTypeAndEncoding(dop, true, out dataType, out encoding) && IsStringType(dataType)) ||
                   (physicalType && TryGetDataTypeAndEncoding(dop, false, out dataType, out encoding) && IsStringType(dataType));
        }

        /// <summary>The BASE-DATA-TYPE of the DOP's DIAG-CODED-TYPE; UNDEFINED when there is none.</summary>
        public static VDiagCodedType.VDataType GetInternalDataType(VDataObjectProp dop)
        {
            VDiagCodedType diagCodedType = dop == null ? null : dop.GetDiagCodedType();
            return diagCodedType == null ? VDiagCodedType.VDataType.UNDEFINED : diagCodedType.GetBaseDataType();
        }

        /// <summary>
        /// The data type of the values an element's limits are written in: the internal (coded) type of the
        /// owning DOP under COMPU-INTERNAL-TO-PHYS or INTERNAL-CONSTR, the physical type under
        /// COMPU-PHYS-TO-INTERNAL or PHYS-CONSTR; UNDEFINED when that cannot be found.
        /// </summary>
        public static VDiagCodedType.VDataType GetSourceDataTypeFromParentCompuMethod(VOdxElement element)
        {
            if (element == null)
            {
                return VDiagCodedType.VDataType.UNDEFINED;
            }
            foreach (XElement ancestor in element.Xml.Ancestors())
            {
                string name = ancestor.Name.LocalName;
                bool internalSide = name == "COMPU-INTERNAL-TO-PHYS" || name == "INTERNAL-CONSTR";
                if (internalSide || name == "COMPU-PHYS-TO-INTERNAL" || name == "PHYS-CONSTR")
                {
                    VDiagCodedType.VDataType dataType;
                    VDiagCodedType.VEncoding encoding;
                    return TryGetDataTypeAndEncoding(element.GetAncestor<VDopBase>(), internalSide, out dataType, out encoding)
                        ? dataType : VDiagCodedType.VDataType.UNDEFINED;
                }
            }
            return VDiagCodedType.VDataType.UNDEFINED;
        }

        /// <summary>True when the text (surrounding white space aside) is a value of the physical data type.</summary>
        public static bool StringIsDataTypeValid(string value, VPhysicalType.VPhysicalDataType dataType)
        {
            if (value == null)
            {
                return false;
            }
            string trimmed = value.Trim();
            const NumberStyles integerStyle = NumberStyles.AllowLeadingSign;
            switch (dataType)
            {
                case VPhysicalType.VPhysicalDataType.A_INT32:
                    int intValue;
                    return int.TryParse(trimmed, integerStyle, CultureInfo.InvariantCulture, out intValue);
                case VPhysicalType.VPhysicalDataType.A_UINT32:
                    uint uintValue;
                    return uint.TryParse(trimmed, integerStyle, CultureInfo.InvariantCulture, out uintValue);
                case VPhysicalType.VPhysicalDataType.A_FLOAT32:
                    double floatValue;
                    return OdxValueReader.TryParseNumber(trimmed, out floatValue) &&
                           (double.IsInfinity(floatValue) || double.IsNaN(floatValue) || Math.Abs(floatValue) <= float.MaxValue);
                case VPhysicalType.VPhysicalDataType.A_FLOAT64:
                    double doubleValue;
                    return OdxValueReader.TryParseNumber(trimmed, out doubleValue);
                case VPhysicalType.VPhysicalDataType.A_ASCIISTRING:
                    return value.All(c => c <= '\u00FF');
                case VPhysicalType.VPhysicalDataType.A_UNICODE2STRING:
                    return true;
                case VPhysicalType.VPhysicalDataType.A_BYTEFIELD:
                    return VByteStream.ParseHex(trimmed, false) != null;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The BASE-DATA-TYPE and BASE-TYPE-ENCODING of the DIAG-CODED-TYPE of a DOP of any kind (codedType true)
        /// or the BASE-DATA-TYPE of its PHYSICAL-TYPE, read as a coded data type (codedType false, encoding
        /// UNDEFINED). The encoding is UNDEFINED where the DIAG-CODED-TYPE gives none. False when the DOP has no
        /// such type or an unknown one.
        /// </summary>
        public static bool TryGetDataTypeAndEncoding(VDopBase dop, bool codedType, out VDiagCodedType.VDataType dataType, out VDiagCodedType.VEncoding encoding)
        {
            dataType = VDiagCodedType.VDataType.UNDEFINED;
            encoding = VDiagCodedType.VEncoding.UNDEFINED;
            if (codedType)
            {
                VDiagCodedType diagCodedType = OdxValueReader.ChildOf<VDiagCodedType>(dop);
                if (diagCodedType == null)
                {
                    return false;
                }
                dataType = diagCodedType.GetBaseDataType();
                encoding = OdxValueReader.ParseEncoding((string)diagCodedType.Xml.Attribute("BASE-TYPE-ENCODING"));
            }
            else
            {
                VPhysicalType physicalType = OdxValueReader.ChildOf<VPhysicalType>(dop);
                if (physicalType == null)
                {
                    return false;
                }
                dataType = OdxEnumText.Parse((string)physicalType.Xml.Attribute("BASE-DATA-TYPE"), VDiagCodedType.VDataType.UNDEFINED, VDiagCodedType.VDataType.UNDEFINED);
            }
            return dataType != VDiagCodedType.VDataType.UNDEFINED;
        }

        /// <summary>Data type and encoding (see TryGetDataTypeAndEncoding) of the DOP that encloses the element; the refs stay as they are when there is none.</summary>
        public static bool TryGetParentDataTypeAndEncoding(VOdxElement element, bool codedType, ref VDiagCodedType.VDataType dataType, ref VDiagCodedType.VEncoding encoding)
        {
            VDiagCodedType.VDataType foundType;
            VDiagCodedType.VEncoding foundEncoding;
            if (element == null || !TryGetDataTypeAndEncoding(element.GetAncestor<VDopBase>(), codedType, out foundType, out foundEncoding))
            {
                return false;
            }
            dataType = foundType;
            encoding = foundEncoding;
            return true;
        }

        private static bool IsStringType(VDiagCodedType.VDataType dataType)
        {
            return dataType == VDiagCodedType.VDataType.A_ASCIISTRING || dataType == VDiagCodedType.VDataType.A_UTF8STRING ||
                   dataType == VDiagCodedType.VDataType.A_UNICODE2STRING;
        }
    }

    /// <summary>Whether the limits of a SCALE-CONSTR lie in the range of their INTERNAL-CONSTR.</summary>
    public static class ScaleConstrHelper
    {
        public static bool LowerLimitIsWithinInternalConstr(VLimit lowerLimit, VInternalConstr internalConstr, VDiagCodedType.VDataType dataType, VDiagCodedType.VEncoding encoding, uint bitLength)
        {
            return LimitIsWithinInternalConstr(lowerLimit, internalConstr, dataType, encoding, bitLength);
        }

        public static bool UpperLimitIsWithinInternalConstr(VLimit upperLimit, VInternalConstr internalConstr, VDiagCodedType.VDataType dataType, VDiagCodedType.VEncoding encoding, uint bitLength)
        {
            return LimitIsWithinInternalConstr(upperLimit, internalConstr, dataType, encoding, bitLength);
        }

        /// <summary>
        /// A missing limit is within; an unreadable one is not. A missing INTERNAL-CONSTR limit is the end of
        /// the value range of the coded type and bit length (no bound for types without such a range).
        /// </summary>
        private static bool LimitIsWithinInternalConstr(VLimit limit, VInternalConstr internalConstr, VDiagCodedType.VDataType dataType, VDiagCodedType.VEncoding encoding, uint bitLength)
        {
            if (limit == null || internalConstr == null)
            {
                return true;
            }
            LimitX value = new LimitX(limit, dataType, encoding, bitLength);
            if (!value.IsValid)
            {
                return false;
            }
            LimitX lower = GetBound(internalConstr.GetLowerLimit(), true, dataType, encoding, bitLength);
            LimitX upper = GetBound(internalConstr.GetUpperLimit(), false, dataType, encoding, bitLength);
            return value.IsWithin(lower, upper);
        }

        private static LimitX GetBound(VLimit limit, bool isLower, VDiagCodedType.VDataType dataType, VDiagCodedType.VEncoding encoding, uint bitLength)
        {
            if (limit != null)
            {
                return new LimitX(limit, dataType, encoding, bitLength);
            }
            double min;
            double max;
            if (OdxValueReader.TryGetCodedRange(dataType, encoding, bitLength, out min, out max))
            {
                return new LimitX(isLower ? min : max);
            }
            return null;
        }
    }

    /// <summary>
    /// What the model's typed members leave to the helpers: parsers of ODX value texts (numbers, hexBinary,
    /// encodings), the value ranges and bit lengths of coded types, and the typed children of DOPs of any kind.
    /// </summary>
    internal static class OdxValueReader
    {
        /// <summary>
        /// The first child the model reads as a T (the DIAG-CODED-TYPE, PHYSICAL-TYPE, COMPU-METHOD or
        /// INTERNAL-CONSTR of a DOP of any kind, where only DATA-OBJECT-PROP has typed getters), or null.
        /// </summary>
        internal static T ChildOf<T>(VOdxElement element) where T : VOdxElement
        {
            return element == null ? null : element.Children().OfType<T>().FirstOrDefault();
        }

        internal static bool TryParseNumber(string text, out double value)
        {
            value = 0;
            if (text == null)
            {
                return false;
            }
            string trimmed = text.Trim();
            switch (trimmed)
            {
                case "INF":
                    value = double.PositiveInfinity;
                    return true;
                case "-INF":
                    value = double.NegativeInfinity;
                    return true;
                case "NaN":
                    value = double.NaN;
                    return true;
            }
            return trimmed.Length > 0 && (char.IsDigit(trimmed[trimmed.Length - 1]) || trimmed[trimmed.Length - 1] == '.') &&
                   double.TryParse(trimmed, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>The BASE-TYPE-ENCODING text as the model's enum value; UNDEFINED when absent or unknown.</summary>
        internal static VDiagCodedType.VEncoding ParseEncoding(string text)
        {
            switch (text == null ? null : text.Trim())
            {
                case "BCD-P":
                    return VDiagCodedType.VEncoding.BCD_P;
                case "BCD-UP":
                    return VDiagCodedType.VEncoding.BCD_UP;
                case "1C":
                    return VDiagCodedType.VEncoding.ONEC;
                case "2C":
                    return VDiagCodedType.VEncoding.TWOC;
                case "SM":
                    return VDiagCodedType.VEncoding.SM;
                case "UTF-8":
                    return VDiagCodedType.VEncoding.UTF_8;
                case "UCS-2":
                    return VDiagCodedType.VEncoding.UCS_2;
                case "ISO-8859-1":
                    return VDiagCodedType.VEncoding.ISO_8859_1;
                case "ISO-8859-2":
                    return VDiagCodedType.VEncoding.ISO_8859_2;
                case "WINDOWS-1252":
                    return VDiagCodedType.VEncoding.WINDOWS_1252;
                default:
                    return VDiagCodedType.VEncoding.UNDEFINED;
            }
        }

        /// <summary>
        /// The values a coded number of that type, encoding and bit length can take (32 bits where the length
        /// is unknown); false for types without a numeric range.
        /// </summary>
        internal static bool TryGetCodedRange(VDiagCodedType.VDataType dataType, VDiagCodedType.VEncoding encoding, uint bitLength, out double min, out double max)
        {
            int bits = bitLength == 0 || bitLength > 32 ? 32 : (int)bitLength;
            min = 0;
            max = 0;
            switch (dataType)
            {
                case VDiagCodedType.VDataType.A_UINT32:
                    if (encoding == VDiagCodedType.VEncoding.BCD_P || encoding == VDiagCodedType.VEncoding.BCD_UP)
                    {
                        max = Math.Pow(10, bits / (encoding == VDiagCodedType.VEncoding.BCD_P ? 4 : 8)) - 1;
                    }
                    else
                    {
                        max = Math.Pow(2, bits) - 1;
                    }
                    return true;
                case VDiagCodedType.VDataType.A_INT32:
                    max = Math.Pow(2, bits - 1) - 1;
                    min = encoding == VDiagCodedType.VEncoding.ONEC || encoding == VDiagCodedType.VEncoding.SM ? -max : -max - 1;
                    return true;
                case VDiagCodedType.VDataType.A_FLOAT32:
                    max = float.MaxValue;
                    min = -max;
                    return true;
                case VDiagCodedType.VDataType.A_FLOAT64:
                    max = double.MaxValue;
                    min = -max;
                    return true;
                default:
                    return false;
            }
        }
    }
}
