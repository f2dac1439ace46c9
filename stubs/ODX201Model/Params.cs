// Stand-in for the ODX model library (Vector.ODXToolset.ODX201Model): PARAMs by xsi:type and the links they hold.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Vector.ODXToolset.ODX201Model
{
    [OdxElement("PARAM")]
    [OdxTag(VOdxTagEnum.PARAM)]
    public class VParam : VQualified
    {
        public string GetSemantic()
        {
            return Attr("SEMANTIC");
        }

        /// <summary>The DOP-REF or DOP-SNREF of the PARAM, or null.</summary>
        internal VDataObjectPropLink DopLink()
        {
            return Get<VDataObjectPropLink>("DOP-REF") ?? Get<VDataObjectPropLink>("DOP-SNREF");
        }

        /// <summary>
        /// The first T with that SHORT-NAME among the PARAMs, else inside the STRUCTUREs their DOP-REF or DOP-SNREF
        /// (resolved in the layer, else in the enclosing one) point at, directly or through FIELDs and MUX CASEs;
        /// null when there is none.
        /// </summary>
        internal static T FindByShortName<T>(IEnumerable<VParam> parameters, string shortName, VDiagLayer layer) where T : VParam
        {
            return shortName == null ? null : FindByShortName<T>(parameters.ToList(), shortName, layer, new HashSet<VDopBase>());
        }

        private static T FindByShortName<T>(List<VParam> parameters, string shortName, VDiagLayer layer, HashSet<VDopBase> visited) where T : VParam
        {
            T found = parameters.OfType<T>().FirstOrDefault(param => param.GetShortName() == shortName);
            for (int i = 0; found == null && i < parameters.Count; i++)
            {
                VDataObjectPropLink dopLink = parameters[i].DopLink();
                found = FindInDop<T>(dopLink == null ? null : dopLink.GetDopBase(layer) as VComplexDop, shortName, layer, visited);
            }
            return found;
        }

        private static T FindInDop<T>(VComplexDop dop, string shortName, VDiagLayer layer, HashSet<VDopBase> visited) where T : VParam
        {
            if (dop == null || !visited.Add(dop))
            {
                return null;
            }
            VStructure structure = dop as VStructure;
            T found = structure == null ? null : FindByShortName<T>(structure.ParamCollection(), shortName, layer, visited);
            return found ?? dop.InnerDops().Select(inner => FindInDop<T>(inner as VComplexDop, shortName, layer, visited)).FirstOrDefault(param => param != null);
        }
    }

    /// <summary>A PARAM kind that can carry BYTE-POSITION and BIT-POSITION.</summary>
    public class VPositionableParam : VParam
    {
        public bool HasBitPosition()
        {
            return Has("BIT-POSITION");
        }

        public uint GetBitPosition()
        {
            return UInt("BIT-POSITION");
        }
    }

    [OdxElement("PARAM", "CODED-CONST")]
    public class VCodedConst : VPositionableParam
    {
    }

    [OdxElement("PARAM", "NRC-CONST")]
    public class VNrcConst : VPositionableParam
    {
    }

    [OdxElement("PARAM", "PHYS-CONST")]
    public class VPhysConst : VPositionableParam
    {
        /// <summary>The PHYS-CONSTANT-VALUE text, or null.</summary>
        public string GetPhysConstantValue()
        {
            return Text("PHYS-CONSTANT-VALUE");
        }

        public VDataObjectPropLink GetDataObjectPropLink()
        {
            return DopLink();
        }
    }

    [OdxElement("PARAM", "VALUE")]
    public class VValue : VPositionableParam, IOutParamIf
    {
        public bool HasPhysicalDefaultValue()
        {
            return Has("PHYSICAL-DEFAULT-VALUE");
        }

        /// <summary>The PHYSICAL-DEFAULT-VALUE text, or null.</summary>
        public string GetPhysicalDefaultValue()
        {
            return Text("PHYSICAL-DEFAULT-VALUE");
        }

        /// <summary>The DOP-REF or DOP-SNREF, or null.</summary>
        public VDopBaseLink GetDopBaseLink()
        {
            return DopLink();
        }

        public bool IsValue()
        {
            return true;
        }

        public bool IsOutputParam()
        {
            return false;
        }

        public VValue GetAsValue()
        {
            return this;
        }

        public VOutputParam GetAsOutputParam()
        {
            return null;
        }
    }

    [OdxElement("PARAM", "RESERVED")]
    public class VReserved : VPositionableParam
    {
        public uint GetBitLength()
        {
            return UInt("BIT-LENGTH");
        }

        public bool HasCodedValue()
        {
            return Has("CODED-VALUE");
        }

        public bool HasDiagCodedType()
        {
            return Has("DIAG-CODED-TYPE");
        }
    }

    [OdxElement("PARAM", "SYSTEM")]
    public class VSystem : VPositionableParam
    {
        /// <summary>The SYSPARAM attribute as written, or null.</summary>
        public string GetSysparam()
        {
            return Attr("SYSPARAM");
        }

        public VDataObjectPropLink GetDataObjectPropLink()
        {
            return DopLink();
        }
    }

    [OdxElement("PARAM", "LENGTH-KEY")]
    public class VLengthKey : VPositionableParam
    {
        public VDataObjectPropLink GetDataObjectPropLink()
        {
            return DopLink();
        }
    }

    [OdxElement("PARAM", "TABLE-KEY")]
    public class VTableKey : VPositionableParam
    {
    }

    [OdxElement("PARAM", "TABLE-STRUCT")]
    public class VTableStruct : VPositionableParam
    {
        /// <summary>The TABLE-KEY-REF or TABLE-KEY-SNREF, or null.</summary>
        public VTableKeyLink GetTableKeyRef()
        {
            return Get<VTableKeyLink>("TABLE-KEY-REF") ?? Get<VTableKeyLink>("TABLE-KEY-SNREF");
        }
    }

    [OdxElement("PARAM", "MATCHING-REQUEST-PARAM")]
    public class VMatchingRequestParam : VPositionableParam
    {
        public int GetRequestBytePos()
        {
            int value;
            return int.TryParse(Text("REQUEST-BYTE-POS"), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        public uint GetByteLength()
        {
            return UInt("BYTE-LENGTH");
        }
    }

    [OdxElement("PARAM", "TABLE-ENTRY")]
    public class VTableEntry : VParam
    {
    }

    public class VParamCollection : List<VParam>
    {
        internal VParamCollection(IEnumerable<VParam> items) : base(items)
        {
        }
    }

    /// <summary>A PARAM-SNREF (of an ENV-DATA-DESC): names a PARAM of the response the description is used in.</summary>
    [OdxElement("PARAM-SNREF")]
    public class VParamLink : VOdxlink
    {
        private VParam param;

        /// <summary>Resolves the SNREF among the PARAMs of the response and its STRUCTUREs and keeps the result for GetParam().</summary>
        public bool HasParam(VResponse response, VDiagLayer diagLayer)
        {
            param = VParam.FindByShortName<VParam>(response == null ? Enumerable.Empty<VParam>() : response.ParamCollection(), GetSnrefShortName(), diagLayer);
            return param != null;
        }

        /// <summary>The PARAM found by the last HasParam call, or null.</summary>
        public VParam GetParam()
        {
            return param;
        }
    }

    [OdxElement("LENGTH-KEY-REF")]
    public class VLengthKeyLink : VOdxlink
    {
        public bool HasLengthKey()
        {
            return GetLengthKey() != null;
        }

        public VLengthKey GetLengthKey()
        {
            return Target<VLengthKey>();
        }
    }

    [OdxElement("TABLE-KEY-REF")]
    [OdxElement("TABLE-KEY-SNREF")]
    public class VTableKeyLink : VOdxlink
    {
    }

    [OdxElement("TABLE-REF")]
    [OdxElement("TABLE-SNREF")]
    public class VTableLink : VOdxlink
    {
    }

    [OdxElement("TABLE-ROW-REF")]
    [OdxElement("TABLE-ROW-SNREF")]
    public class VTableRowLink : VOdxlink, IRowWrapper
    {
        public bool HasTableRow()
        {
            return GetTableRow() != null;
        }

        public VTableRow GetTableRow()
        {
            return Target<VTableRow>((VDiagLayer)null);
        }

        public bool IsTableRow()
        {
            return false;
        }

        public bool IsTableRowRef()
        {
            return true;
        }

        public VTableRow GetAsTableRow()
        {
            return null;
        }

        public VTableRowLink GetAsTableRowRef()
        {
            return this;
        }
    }

    /// <summary>A reference to a DOP-BASE.</summary>
    public class VDopBaseLink : VOdxlink
    {
        /// <summary>The DOP: an ODX-LINK by ID, an SNREF in the given layer (else the enclosing one) and what it inherits.</summary>
        internal VDopBase GetDopBase(VDiagLayer layer)
        {
            return Target<VDopBase>(layer);
        }
    }

    /// <summary>A reference to a DATA-OBJECT-PROP, or a DOP-REF/DOP-SNREF of a PARAM.</summary>
    [OdxElement("DATA-OBJECT-PROP-REF")]
    [OdxElement("KEY-DOP-REF")]
    [OdxElement("DOP-REF")]
    [OdxElement("DOP-SNREF")]
    public class VDataObjectPropLink : VDopBaseLink
    {
        /// <summary>True when the element names a target, by ID-REF or by SHORT-NAME.</summary>
        public bool HasLink()
        {
            return IsOdxlink() || IsSnref();
        }

        public bool HasDataObjectProp()
        {
            return GetDataObjectProp() != null;
        }

        /// <summary>The target if it is a DATA-OBJECT-PROP; an SNREF resolves in the enclosing layer.</summary>
        public VDataObjectProp GetDataObjectProp()
        {
            return GetDopBase(null) as VDataObjectProp;
        }
    }

    [OdxElement("DOP-BASE-REF")]
    public class VDopBaseRef : VDopBaseLink
    {
    }
}
