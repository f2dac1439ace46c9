// Stand-in for the ODX model library (Vector.ODXToolset.ODX201Model): DIAG-CODED-TYPE, PHYSICAL-TYPE, COMPU-METHOD, limits, UNITs.
using System;
using System.Collections.Generic;

namespace Vector.ODXToolset.ODX201Model
{
    [OdxElement("DIAG-CODED-TYPE")]
    [OdxTag(VOdxTagEnum.DIAG_CODED_TYPE)]
    public class VDiagCodedType : VOdxElement
    {
        public enum VDataType
        {
            UNDEFINED,
            A_INT32,
            A_UINT32,
            A_FLOAT32,
            A_FLOAT64,
            A_ASCIISTRING,
            A_UTF8STRING,
            A_UNICODE2STRING,
            A_BYTEFIELD,
            A_ANY
        }

        public enum VEncoding
        {
            UNDEFINED,
            BCD_P,
            BCD_UP,
            ONEC,
            TWOC,
            SM,
            UTF_8,
            UCS_2,
            ISO_8859_1,
            ISO_8859_2,
            WINDOWS_1252
        }

        /// <summary>The BASE-DATA-TYPE attribute; UNDEFINED when absent or not an ODX value.</summary>
        public VDataType GetBaseDataType()
        {
            return OdxEnumText.Parse(Attr("BASE-DATA-TYPE"), VDataType.UNDEFINED, VDataType.UNDEFINED);
        }

        /// <summary>IS-HIGHLOW-BYTE-ORDER; true (the ODX default) when absent.</summary>
        public bool IsHighlowByteOrder()
        {
            return Bool("IS-HIGHLOW-BYTE-ORDER", true);
        }

        /// <summary>The BIT-LENGTH of a STANDARD-LENGTH-TYPE; 0 for the other kinds (their length varies).</summary>
        internal uint GetStandardBitLength()
        {
            VStandardLengthType standardLengthType = this as VStandardLengthType;
            return standardLengthType == null ? 0 : standardLengthType.GetBitLength();
        }
    }

    [OdxElement("DIAG-CODED-TYPE", "STANDARD-LENGTH-TYPE")]
    public class VStandardLengthType : VDiagCodedType
    {
        public uint GetBitLength()
        {
            return UInt("BIT-LENGTH");
        }
    }

    [OdxElement("DIAG-CODED-TYPE", "MIN-MAX-LENGTH-TYPE")]
    public class VMinMaxLengthType : VDiagCodedType
    {
        public uint GetMinLength()
        {
            return UInt("MIN-LENGTH");
        }

        public bool HasMaxLength()
        {
            return Has("MAX-LENGTH");
        }

        public uint GetMaxLength()
        {
            return UInt("MAX-LENGTH");
        }
    }

    [OdxElement("DIAG-CODED-TYPE", "LEADING-LENGTH-INFO-TYPE")]
    public class VLeadingLengthInfoType : VDiagCodedType
    {
        public uint GetBitLength()
        {
            return UInt("BIT-LENGTH");
        }
    }

    [OdxElement("DIAG-CODED-TYPE", "PARAM-LENGTH-INFO-TYPE")]
    public class VParamLengthInfoType : VDiagCodedType
    {
        public bool HasLengthKeyRef()
        {
            return Has("LENGTH-KEY-REF");
        }

        public VLengthKeyLink GetLengthKeyRef()
        {
            return Get<VLengthKeyLink>("LENGTH-KEY-REF");
        }
    }

    [OdxElement("PHYSICAL-TYPE")]
    public class VPhysicalType : VOdxElement
    {
        public enum VPhysicalDataType
        {
            UNDEFINED,
            A_INT32,
            INT32 = A_INT32,
            A_UINT32,
            UINT32 = A_UINT32,
            A_FLOAT32,
            FLOAT32 = A_FLOAT32,
            A_FLOAT64,
            FLOAT64 = A_FLOAT64,
            A_ASCIISTRING,
            A_UNICODE2STRING,
            UNICODE2STRING = A_UNICODE2STRING,
            A_BYTEFIELD,
            BYTEFIELD = A_BYTEFIELD,
            PHYSICAL_UNKNOWN
        }

        public enum VRadix
        {
            UNDEFINED,
            HEX,
            DEC,
            BIN,
            OCT
        }

        /// <summary>The BASE-DATA-TYPE attribute; UNDEFINED when absent, PHYSICAL_UNKNOWN for a text that is no data type.</summary>
        public VPhysicalDataType GetBaseDataType()
        {
            string text = Attr("BASE-DATA-TYPE");
            if (text != null && !text.Trim().StartsWith("A_", StringComparison.Ordinal))
            {
                return VPhysicalDataType.PHYSICAL_UNKNOWN;
            }
            return OdxEnumText.Parse(text, VPhysicalDataType.UNDEFINED, VPhysicalDataType.PHYSICAL_UNKNOWN);
        }

        /// <summary>The DISPLAY-RADIX attribute; UNDEFINED when absent.</summary>
        public VRadix GetDisplayRadix()
        {
            return OdxEnumText.Parse(Attr("DISPLAY-RADIX"), VRadix.UNDEFINED, VRadix.UNDEFINED);
        }

        public bool HasPrecision()
        {
            return Has("PRECISION");
        }
    }

    [OdxElement("COMPU-METHOD")]
    public class VCompuMethod : VOdxElement
    {
        /// <summary>
        /// The CATEGORY of a COMPU-METHOD. SCALE_LINEAR_AND_TEXTTABLE, TEXTTABLE_AND_SCALE_LINEAR and PHYS_CONST
        /// name no ODX 2.0.1 category, so no CATEGORY text gives them.
        /// </summary>
        public enum VCompuCategory
        {
            UNDEFINED,
            IDENTICAL,
            LINEAR,
            Linear = LINEAR,
            SCALE_LINEAR,
            TEXTTABLE,
            COMPU_CODE,
            TAB_INTP,
            TableInt = TAB_INTP,
            RAT_FUNC,
            Rational_Function = RAT_FUNC,
            SCALE_RAT_FUNC,
            SCALE_LINEAR_AND_TEXTTABLE,
            TEXTTABLE_AND_SCALE_LINEAR,
            PHYS_CONST
        }

        /// <summary>The CATEGORY child; UNDEFINED when absent or not an ODX 2.0.1 category.</summary>
        public new VCompuCategory GetCategory()
        {
            string text = Text("CATEGORY");
            if (text == null)
            {
                return VCompuCategory.UNDEFINED;
            }
            switch (text.Trim())
            {
                case "IDENTICAL":
                    return VCompuCategory.IDENTICAL;
                case "LINEAR":
                    return VCompuCategory.LINEAR;
                case "SCALE-LINEAR":
                    return VCompuCategory.SCALE_LINEAR;
                case "TEXTTABLE":
                    return VCompuCategory.TEXTTABLE;
                case "COMPUCODE":
                case "COMPU-CODE":
                    return VCompuCategory.COMPU_CODE;
                case "TAB-INTP":
                    return VCompuCategory.TAB_INTP;
                case "RAT-FUNC":
                    return VCompuCategory.RAT_FUNC;
                case "SCALE-RAT-FUNC":
                    return VCompuCategory.SCALE_RAT_FUNC;
                default:
                    return VCompuCategory.UNDEFINED;
            }
        }

        public bool HasCompuInternalToPhys()
        {
            return Has("COMPU-INTERNAL-TO-PHYS");
        }

        public VCompuInternalToPhys GetCompuInternalToPhys()
        {
            return Get<VCompuInternalToPhys>("COMPU-INTERNAL-TO-PHYS");
        }

        public bool HasCompuPhysToInternal()
        {
            return Has("COMPU-PHYS-TO-INTERNAL");
        }
    }

    /// <summary>A COMPU-INTERNAL-TO-PHYS or a COMPU-PHYS-TO-INTERNAL.</summary>
    [OdxElement("COMPU-INTERNAL-TO-PHYS")]
    [OdxElement("COMPU-PHYS-TO-INTERNAL")]
    public class VCompuInternalToPhys : VOdxElement
    {
        /// <summary>True when COMPU-SCALES or PROG-CODE is there.</summary>
        public bool HasCompuScalesProgCodeChoice()
        {
            return Has("COMPU-SCALES") || Has("PROG-CODE");
        }

        /// <summary>The COMPU-SCALES | PROG-CODE choice; never null (with neither, it holds no scales).</summary>
        public ICompuScalesProgCodeChoice GetCompuScalesProgCodeChoice()
        {
            return new CompuScalesProgCodeChoice(this);
        }

        public bool HasCompuDefaultValue()
        {
            return Has("COMPU-DEFAULT-VALUE");
        }

        /// <summary>The COMPU-SCALE items of COMPU-SCALES (empty when absent).</summary>
        internal VCompuScaleCollection GetCompuScales()
        {
            return new VCompuScaleCollection(Items<VCompuScale>("COMPU-SCALES"));
        }

        internal VProgCode GetProgCode()
        {
            return Get<VProgCode>("PROG-CODE");
        }
    }

    /// <summary>The COMPU-SCALES | PROG-CODE choice of a COMPU-INTERNAL-TO-PHYS.</summary>
    public interface ICompuScalesProgCodeChoice
    {
        bool IsProgCode();

        /// <summary>The COMPU-SCALEs; null when the choice is PROG-CODE.</summary>
        VCompuScaleCollection GetAsCompuScales();
    }

    internal class CompuScalesProgCodeChoice : ICompuScalesProgCodeChoice
    {
        private readonly VCompuInternalToPhys owner;

        internal CompuScalesProgCodeChoice(VCompuInternalToPhys owner)
        {
            this.owner = owner;
        }

        public bool IsProgCode()
        {
            return owner.GetProgCode() != null;
        }

        public VCompuScaleCollection GetAsCompuScales()
        {
            return IsProgCode() ? null : owner.GetCompuScales();
        }
    }

    /// <summary>
    /// An element with a LOWER-LIMIT and an UPPER-LIMIT: COMPU-SCALE, INTERNAL-CONSTR, SCALE-CONSTR, and the CASE of a MUX,
    /// the only one of them with a SHORT-NAME.
    /// </summary>
    public class VLimitedElement : VQualified
    {
        public bool HasLowerLimit()
        {
            return Has("LOWER-LIMIT");
        }

        public VLimit GetLowerLimit()
        {
            return Get<VLimit>("LOWER-LIMIT");
        }

        public bool HasUpperLimit()
        {
            return Has("UPPER-LIMIT");
        }

        public VLimit GetUpperLimit()
        {
            return Get<VLimit>("UPPER-LIMIT");
        }
    }

    [OdxElement("COMPU-SCALE")]
    public class VCompuScale : VLimitedElement
    {
    }

    public class VCompuScaleCollection : VCollection<VCompuScale>
    {
        internal VCompuScaleCollection(IEnumerable<VCompuScale> items) : base(items)
        {
        }
    }

    /// <summary>A LOWER-LIMIT or UPPER-LIMIT: the limit text with its INTERVAL-TYPE.</summary>
    [OdxElement("LOWER-LIMIT")]
    [OdxElement("UPPER-LIMIT")]
    public class VLimit : VOdxElement
    {
        public enum VIntervalType
        {
            Closed,
            Open,
            Infinite
        }

        /// <summary>The limit text as written (empty for an empty element).</summary>
        public string GetBaseMember()
        {
            return BaseMember();
        }

        /// <summary>The INTERVAL-TYPE attribute; Closed (the ODX default) when absent.</summary>
        public VIntervalType GetIntervalType()
        {
            string text = Attr("INTERVAL-TYPE");
            switch (text == null ? null : text.Trim())
            {
                case "OPEN":
                    return VIntervalType.Open;
                case "INFINITE":
                    return VIntervalType.Infinite;
                default:
                    return VIntervalType.Closed;
            }
        }
    }

    [OdxElement("INTERNAL-CONSTR")]
    public class VInternalConstr : VLimitedElement
    {
        public bool HasScaleConstrCollection()
        {
            return HasItems("SCALE-CONSTRS");
        }

        /// <summary>The SCALE-CONSTRs (empty when SCALE-CONSTRS is absent).</summary>
        public VScaleConstrCollection ScaleConstrCollection()
        {
            return new VScaleConstrCollection(Items<VScaleConstr>("SCALE-CONSTRS"));
        }
    }

    /// <summary>A SCALE-CONSTR; deliberately not a VInternalConstr.</summary>
    [OdxElement("SCALE-CONSTR")]
    public class VScaleConstr : VLimitedElement
    {
    }

    public class VScaleConstrCollection : List<VScaleConstr>
    {
        internal VScaleConstrCollection(IEnumerable<VScaleConstr> items) : base(items)
        {
        }
    }

    [OdxElement("UNIT")]
    public class VUnit : VQualified
    {
        public bool HasFactorSiToUnit()
        {
            return Has("FACTOR-SI-TO-UNIT");
        }

        public bool HasOffsetSiToUnit()
        {
            return Has("OFFSET-SI-TO-UNIT");
        }

        public bool HasPhysicalDimensionRef()
        {
            return Has("PHYSICAL-DIMENSION-REF");
        }
    }

    [OdxElement("UNIT-REF")]
    public class VUnitLink : VOdxlink
    {
        /// <summary>True when the ODX-LINK resolves to a UNIT.</summary>
        public bool HasUnit()
        {
            return GetUnit() != null;
        }

        public VUnit GetUnit()
        {
            return Target<VUnit>();
        }
    }

    [OdxElement("PHYSICAL-DIMENSION")]
    public class VPhysicalDimension : VQualified
    {
    }

    [OdxElement("PHYSICAL-DIMENSION-REF")]
    public class VPhysicalDimensionLink : VOdxlink
    {
        /// <summary>True when the ODX-LINK resolves to a PHYSICAL-DIMENSION.</summary>
        public bool HasPhysicalDimension()
        {
            return GetPhysicalDimension() != null;
        }

        public VPhysicalDimension GetPhysicalDimension()
        {
            return Target<VPhysicalDimension>();
        }
    }

    /// <summary>Reads ODX enumeration texts ("A_UINT32", "SCALE-LINEAR", "UTF-8") into the model's enums.</summary>
    internal static class OdxEnumText
    {
        /// <summary>
        /// The enum value whose name is the text with '-' read as '_'; <paramref name="absent"/> for no text,
        /// <paramref name="unknown"/> for a text that names no value.
        /// </summary>
        internal static T Parse<T>(string text, T absent, T unknown) where T : struct
        {
            if (text == null)
            {
                return absent;
            }
            string name = text.Trim().Replace('-', '_');
            if (name.Length == 0 || !Enum.IsDefined(typeof(T), name))
            {
                return unknown;
            }
            return (T)Enum.Parse(typeof(T), name);
        }
    }
}
