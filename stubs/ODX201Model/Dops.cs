// Stand-in for the ODX model library (Vector.ODXToolset.ODX201Model): DOPs, STRUCTUREs, FIELDs, MUX, TABLEs, DTCs, ENV-DATA.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Vector.ODXToolset.ODX201Model
{
    [OdxTag(VOdxTagEnum.DOP_BASE)]
    public class VDopBase : VQualified
    {
        /// <summary>True when the DOP has a PHYSICAL-TYPE (a DATA-OBJECT-PROP or DTC-DOP).</summary>
        public bool HasPhysicalType()
        {
            return Has("PHYSICAL-TYPE");
        }

        public VPhysicalType GetPhysicalType()
        {
            return Get<VPhysicalType>("PHYSICAL-TYPE");
        }
    }

    [OdxElement("DATA-OBJECT-PROP")]
    public class VDataObjectProp : VDopBase
    {
        public bool HasDiagCodedType()
        {
            return Has("DIAG-CODED-TYPE");
        }

        public VDiagCodedType GetDiagCodedType()
        {
            return Get<VDiagCodedType>("DIAG-CODED-TYPE");
        }

        public bool HasCompuMethod()
        {
            return Has("COMPU-METHOD");
        }

        public VCompuMethod GetCompuMethod()
        {
            return Get<VCompuMethod>("COMPU-METHOD");
        }

        public bool HasInternalConstr()
        {
            return Has("INTERNAL-CONSTR");
        }

        public VInternalConstr GetInternalConstr()
        {
            return Get<VInternalConstr>("INTERNAL-CONSTR");
        }

        public bool HasUnitRef()
        {
            return Has("UNIT-REF");
        }

        public VUnitLink GetUnitRef()
        {
            return Get<VUnitLink>("UNIT-REF");
        }

        /// <summary>The BIT-LENGTH of a STANDARD-LENGTH-TYPE DIAG-CODED-TYPE; 0 when unknown.</summary>
        public uint GetDopBitLength()
        {
            VDiagCodedType diagCodedType = GetDiagCodedType();
            return diagCodedType == null ? 0 : diagCodedType.GetStandardBitLength();
        }
    }

    [OdxElement("DTC-DOP")]
    public class VDtcDop : VDopBase
    {
        /// <summary>The DTCs and DTC-REFs of DTCS (empty when absent).</summary>
        public VDtcProxyCollection DtcProxyCollection()
        {
            return new VDtcProxyCollection(Items<IDtcProxy>("DTCS"));
        }
    }

    [OdxTag(VOdxTagEnum.COMPLEX_DOP)]
    public class VComplexDop : VDopBase
    {
        /// <summary>The DOPs it is made of: a FIELD's BASIC-STRUCTURE-REF or ENV-DATA-DESC-REF target, a MUX's CASE STRUCTUREs.</summary>
        internal virtual IEnumerable<VDopBase> InnerDops()
        {
            return Enumerable.Empty<VDopBase>();
        }
    }

    /// <summary>A STRUCTURE or an ENV-DATA: a DOP made of PARAMS.</summary>
    public class VBasicStructure : VComplexDop
    {
        public VParamCollection ParamCollection()
        {
            return new VParamCollection(Items<VParam>("PARAMS"));
        }
    }

    [OdxElement("STRUCTURE")]
    public class VStructure : VBasicStructure
    {
        /// <summary>The IS-VISIBLE attribute; true when absent (the ODX default).</summary>
        public bool IsVisible()
        {
            return Bool("IS-VISIBLE", true);
        }
    }

    [OdxElement("ENV-DATA")]
    public class VEnvData : VBasicStructure, IEnvDataProxy
    {
        public bool HasAllValueDtcValuesChoice()
        {
            return Has("ALL-VALUE") || Has("DTC-VALUES");
        }

        /// <summary>The ALL-VALUE or DTC-VALUES of the ENV-DATA, or null when it has neither.</summary>
        public VAllValueDtcValuesChoice GetAllValueDtcValuesChoice()
        {
            if (Has("ALL-VALUE"))
            {
                return new VAllValueDtcValuesChoice(null);
            }
            if (!Has("DTC-VALUES"))
            {
                return null;
            }
            List<int> values = new List<int>();
            foreach (XElement dtcValue in ChildXml("DTC-VALUES").Elements("DTC-VALUE"))
            {
                long value;
                if (long.TryParse(dtcValue.Value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                {
                    values.Add(unchecked((int)value));
                }
            }
            return new VAllValueDtcValuesChoice(new VIntCollection(values));
        }

        public bool IsEnvData()
        {
            return true;
        }

        public bool IsEnvDataRef()
        {
            return false;
        }

        public VEnvData GetAsEnvData()
        {
            return this;
        }

        public VEnvDataLink GetAsEnvDataRef()
        {
            return null;
        }
    }

    /// <summary>The ALL-VALUE | DTC-VALUES choice of an ENV-DATA.</summary>
    public class VAllValueDtcValuesChoice
    {
        private readonly VIntCollection dtcValues;

        internal VAllValueDtcValuesChoice(VIntCollection dtcValues)
        {
            this.dtcValues = dtcValues;
        }

        public bool IsAllValue()
        {
            return dtcValues == null;
        }

        /// <summary>The DTC-VALUEs; null when the choice is ALL-VALUE.</summary>
        public VIntCollection GetAsDtcValues()
        {
            return dtcValues;
        }
    }

    [OdxElement("STATIC-FIELD")]
    [OdxElement("DYNAMIC-LENGTH-FIELD")]
    [OdxElement("DYNAMIC-ENDMARKER-FIELD")]
    public class VField : VComplexDop
    {
        public bool HasBasicStructureRefEnvDataDescRefChoice()
        {
            return Has("BASIC-STRUCTURE-REF") || Has("ENV-DATA-DESC-REF");
        }

        /// <summary>The BASIC-STRUCTURE-REF or ENV-DATA-DESC-REF of the field, or null.</summary>
        public VBasicStructureRefEnvDataDescRefChoice GetBasicStructureRefEnvDataDescRefChoice()
        {
            return HasBasicStructureRefEnvDataDescRefChoice() ? new VBasicStructureRefEnvDataDescRefChoice(Get<VBasicStructureLink>("BASIC-STRUCTURE-REF")) : null;
        }

        internal override IEnumerable<VDopBase> InnerDops()
        {
            return new[] { Get<VOdxlink>("BASIC-STRUCTURE-REF"), Get<VOdxlink>("ENV-DATA-DESC-REF") }
                .Select(link => link == null ? null : link.Target<VDopBase>()).Where(dop => dop != null);
        }
    }

    /// <summary>The BASIC-STRUCTURE-REF | ENV-DATA-DESC-REF choice of a field.</summary>
    public class VBasicStructureRefEnvDataDescRefChoice
    {
        private readonly VBasicStructureLink basicStructureRef;

        internal VBasicStructureRefEnvDataDescRefChoice(VBasicStructureLink basicStructureRef)
        {
            this.basicStructureRef = basicStructureRef;
        }

        public bool IsBasicStructureRef()
        {
            return basicStructureRef != null;
        }

        /// <summary>The BASIC-STRUCTURE-REF; null when the choice is ENV-DATA-DESC-REF.</summary>
        public VBasicStructureLink GetAsBasicStructureRef()
        {
            return basicStructureRef;
        }
    }

    [OdxElement("END-OF-PDU-FIELD")]
    public class VEndOfPduField : VField
    {
        public bool HasMinNumberOfItems()
        {
            return Has("MIN-NUMBER-OF-ITEMS");
        }

        public uint GetMinNumberOfItems()
        {
            return UInt("MIN-NUMBER-OF-ITEMS");
        }

        public bool HasMaxNumberOfItems()
        {
            return Has("MAX-NUMBER-OF-ITEMS");
        }

        public uint GetMaxNumberOfItems()
        {
            return UInt("MAX-NUMBER-OF-ITEMS");
        }
    }

    /// <summary>
    /// An element that places the value of a DATA-OBJECT-PROP at a BYTE-POSITION and BIT-POSITION: SWITCH-KEY,
    /// DETERMINE-NUMBER-OF-ITEMS.
    /// </summary>
    public class VPositionedDopElement : VOdxElement
    {
        public bool HasBitPosition()
        {
            return Has("BIT-POSITION");
        }

        public uint GetBitPosition()
        {
            return UInt("BIT-POSITION");
        }

        public bool HasDataObjectPropRef()
        {
            return Has("DATA-OBJECT-PROP-REF");
        }

        public VDataObjectPropLink GetDataObjectPropRef()
        {
            return Get<VDataObjectPropLink>("DATA-OBJECT-PROP-REF");
        }
    }

    /// <summary>The DETERMINE-NUMBER-OF-ITEMS of a DYNAMIC-LENGTH-FIELD.</summary>
    [OdxElement("DETERMINE-NUMBER-OF-ITEMS")]
    public class VDetermineNumberOfItems : VPositionedDopElement
    {
    }

    [OdxElement("BASIC-STRUCTURE-REF")]
    public class VBasicStructureLink : VOdxlink
    {
        public bool HasBasicStructure()
        {
            return GetBasicStructure() != null;
        }

        /// <summary>The STRUCTURE (or ENV-DATA) the link points at, or null.</summary>
        public VBasicStructure GetBasicStructure()
        {
            return Target<VBasicStructure>();
        }
    }

    [OdxElement("STRUCTURE-REF")]
    public class VStructureLink : VOdxlink
    {
        public bool HasStructure()
        {
            return GetStructure() != null;
        }

        public VStructure GetStructure()
        {
            return Target<VStructure>();
        }
    }

    [OdxElement("MUX")]
    public class VMux : VComplexDop
    {
        public bool HasSwitchKey()
        {
            return Has("SWITCH-KEY");
        }

        public VSwitchKey GetSwitchKey()
        {
            return Get<VSwitchKey>("SWITCH-KEY");
        }

        public bool HasDefaultCase()
        {
            return Has("DEFAULT-CASE");
        }

        public VDefaultCase GetDefaultCase()
        {
            return Get<VDefaultCase>("DEFAULT-CASE");
        }

        public bool HasCaseCollection()
        {
            return HasItems("CASES");
        }

        /// <summary>The CASEs of CASES; empty (not null) when CASES is absent.</summary>
        public VCaseCollection CaseCollection()
        {
            return new VCaseCollection(Items<VCase>("CASES"));
        }

        internal override IEnumerable<VDopBase> InnerDops()
        {
            VDefaultCase defaultCase = GetDefaultCase();
            return CaseCollection().Select(muxCase => muxCase.GetStructureRef()).Concat(new[] { defaultCase == null ? null : defaultCase.GetStructureRef() })
                .Select(link => link == null ? null : link.Target<VDopBase>()).Where(dop => dop != null);
        }
    }

    [OdxElement("SWITCH-KEY")]
    public class VSwitchKey : VPositionedDopElement
    {
    }

    [OdxElement("CASE")]
    public class VCase : VLimitedElement
    {
        public bool HasStructureRef()
        {
            return Has("STRUCTURE-REF");
        }

        public VStructureLink GetStructureRef()
        {
            return Get<VStructureLink>("STRUCTURE-REF");
        }
    }

    [OdxElement("DEFAULT-CASE")]
    public class VDefaultCase : VQualified
    {
        public bool HasStructureRef()
        {
            return Has("STRUCTURE-REF");
        }

        public VStructureLink GetStructureRef()
        {
            return Get<VStructureLink>("STRUCTURE-REF");
        }
    }

    public class VCaseCollection : VCollection<VCase>
    {
        internal VCaseCollection(IEnumerable<VCase> items) : base(items)
        {
        }
    }

    [OdxElement("ENV-DATA-DESC")]
    public class VEnvDataDesc : VComplexDop
    {
        public bool HasParamLink()
        {
            return Has("PARAM-SNREF");
        }

        public VParamLink GetParamLink()
        {
            return Get<VParamLink>("PARAM-SNREF");
        }

        /// <summary>The ENV-DATAs and ENV-DATA-REFs of ENV-DATAS (empty when absent).</summary>
        public VEnvDataProxyCollection EnvDataProxyCollection()
        {
            return new VEnvDataProxyCollection(Items<IEnvDataProxy>("ENV-DATAS"));
        }
    }

    /// <summary>An ENV-DATA of an ENV-DATA-DESC, inline or through an ENV-DATA-REF.</summary>
    public interface IEnvDataProxy
    {
        bool IsEnvData();

        bool IsEnvDataRef();

        VEnvData GetAsEnvData();

        VEnvDataLink GetAsEnvDataRef();
    }

    [OdxElement("ENV-DATA-REF")]
    public class VEnvDataLink : VOdxlink, IEnvDataProxy
    {
        public bool HasEnvData()
        {
            return GetEnvData() != null;
        }

        public VEnvData GetEnvData()
        {
            return Target<VEnvData>();
        }

        public bool IsEnvData()
        {
            return false;
        }

        public bool IsEnvDataRef()
        {
            return true;
        }

        public VEnvData GetAsEnvData()
        {
            return null;
        }

        public VEnvDataLink GetAsEnvDataRef()
        {
            return this;
        }
    }

    public class VEnvDataProxyCollection : List<IEnvDataProxy>
    {
        internal VEnvDataProxyCollection(IEnumerable<IEnvDataProxy> items) : base(items)
        {
        }
    }

    public class VIntCollection : List<int>
    {
        internal VIntCollection(IEnumerable<int> items) : base(items)
        {
        }
    }

    [OdxElement("TABLE")]
    public class VTable : VQualified
    {
        public bool HasKeyDopRef()
        {
            return Has("KEY-DOP-REF");
        }

        public VDataObjectPropLink GetKeyDopRef()
        {
            return Get<VDataObjectPropLink>("KEY-DOP-REF");
        }

        public bool HasSemantic()
        {
            return Has("SEMANTIC");
        }

        public string GetSemantic()
        {
            return Attr("SEMANTIC");
        }

        /// <summary>The TABLE-ROWs and TABLE-ROW-REFs of the TABLE, in document order.</summary>
        public IEnumerable<IRowWrapper> RowWrapperCollection()
        {
            return Children().OfType<IRowWrapper>().ToList();
        }
    }

    /// <summary>A row of a TABLE: a TABLE-ROW, or a TABLE-ROW-REF to one.</summary>
    public interface IRowWrapper
    {
        bool IsTableRow();

        bool IsTableRowRef();

        VTableRow GetAsTableRow();

        VTableRowLink GetAsTableRowRef();
    }

    [OdxElement("TABLE-ROW")]
    public class VTableRow : VQualified, IRowWrapper
    {
        /// <summary>The KEY text; empty when absent.</summary>
        public string GetKey()
        {
            return Text("KEY") ?? string.Empty;
        }

        public bool IsTableRow()
        {
            return true;
        }

        public bool IsTableRowRef()
        {
            return false;
        }

        public VTableRow GetAsTableRow()
        {
            return this;
        }

        public VTableRowLink GetAsTableRowRef()
        {
            return null;
        }
    }

    [OdxElement("DTC")]
    public class VDtc : VOdxElement, IDtcProxy
    {
        public string GetShortName()
        {
            return Text("SHORT-NAME");
        }

        /// <summary>The TROUBLE-CODE; 0 when absent or not a number.</summary>
        public uint GetTroubleCode()
        {
            return UInt("TROUBLE-CODE");
        }

        public VDtc GetAsDtc()
        {
            return this;
        }

        public VDtcLink GetAsDtcRef()
        {
            return null;
        }
    }

    /// <summary>A DTC of a DTC-DOP, inline or through a DTC-REF.</summary>
    public interface IDtcProxy
    {
        VDtc GetAsDtc();

        VDtcLink GetAsDtcRef();
    }

    [OdxElement("DTC-REF")]
    public class VDtcLink : VOdxlink, IDtcProxy
    {
        public bool HasDtc()
        {
            return GetDtc() != null;
        }

        public VDtc GetDtc()
        {
            return Target<VDtc>();
        }

        public VDtc GetAsDtc()
        {
            return null;
        }

        public VDtcLink GetAsDtcRef()
        {
            return this;
        }
    }

    public class VDtcProxyCollection : List<IDtcProxy>
    {
        internal VDtcProxyCollection(IEnumerable<IDtcProxy> items) : base(items)
        {
        }
    }
}
