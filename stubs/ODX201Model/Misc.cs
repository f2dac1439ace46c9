// Stand-in for the ODX model library (Vector.ODXToolset.ODX201Model): ADMIN-DATA, COMPANY-DATAs, LOGICAL-LINKs, ID maps.
using System;
using System.Linq;

namespace Vector.ODXToolset.ODX201Model
{
    [OdxElement("ADMIN-DATA")]
    public class VAdminData : VOdxElement
    {
        public bool HasLanguage()
        {
            return Has("LANGUAGE");
        }

        public string GetLanguage()
        {
            return Text("LANGUAGE");
        }
    }

    [OdxElement("COMPANY-DATA")]
    public class VCompanyData : VQualified
    {
    }

    [OdxElement("COMPANY-DATA-REF")]
    public class VCompanyDataLink : VOdxlink
    {
        public bool HasCompanyData()
        {
            return GetCompanyData() != null;
        }

        public VCompanyData GetCompanyData()
        {
            return Target<VCompanyData>();
        }
    }

    [OdxElement("TEAM-MEMBER")]
    public class VTeamMember : VQualified
    {
    }

    [OdxElement("TEAM-MEMBER-REF")]
    public class VTeamMemberLink : VOdxlink
    {
        public bool HasTeamMember()
        {
            return GetTeamMember() != null;
        }

        public VTeamMember GetTeamMember()
        {
            return Target<VTeamMember>();
        }
    }

    [OdxElement("LOGICAL-LINK")]
    public class VLogicalLink : VQualified
    {
        public bool HasBaseVariantRef()
        {
            return Has("BASE-VARIANT-REF");
        }

        public VBaseVariantLink GetBaseVariantRef()
        {
            return Get<VBaseVariantLink>("BASE-VARIANT-REF");
        }

        public bool HasFunctionalGroupRef()
        {
            return Has("FUNCTIONAL-GROUP-REF");
        }

        public VFunctionalGroupLink GetFunctionalGroupRef()
        {
            return Get<VFunctionalGroupLink>("FUNCTIONAL-GROUP-REF");
        }

        public bool HasProtocolRef()
        {
            return Has("PROTOCOL-REF");
        }

        public VProtocolLink GetProtocolRef()
        {
            return Get<VProtocolLink>("PROTOCOL-REF");
        }
    }

    [OdxElement("BASE-VARIANT-REF", null, "LOGICAL-LINK")]
    public class VBaseVariantLink : VOdxlink
    {
        public bool HasBaseVariant()
        {
            return GetBaseVariant() != null;
        }

        public VBaseVariant GetBaseVariant()
        {
            return Target<VBaseVariant>();
        }
    }

    [OdxElement("FUNCTIONAL-GROUP-REF", null, "LOGICAL-LINK")]
    public class VFunctionalGroupLink : VOdxlink
    {
        public bool HasFunctionalGroup()
        {
            return GetFunctionalGroup() != null;
        }

        public VFunctionalGroup GetFunctionalGroup()
        {
            return Target<VFunctionalGroup>();
        }
    }

    /// <summary>A LAYER-REF of an ECU-MEM-CONNECTOR.</summary>
    [OdxElement("LAYER-REF")]
    public class VHierarchyElementLink : VOdxlink
    {
        public bool HasHierarchyElement()
        {
            return GetHierarchyElement() != null;
        }

        public VHierarchyElement GetHierarchyElement()
        {
            return Target<VHierarchyElement>();
        }
    }

    /// <summary>The IDs of all loaded files, resolved as ODX-LINKs resolve them.</summary>
    public class VIdRefMap
    {
        private readonly VOdxModel model;

        internal VIdRefMap(VOdxModel model)
        {
            this.model = model;
        }

        public bool ContainsKey(string idRef)
        {
            return idRef != null && model.HasId(idRef);
        }

        /// <summary>
        /// The element with that ID: with a DOCREF inside the category or layer of that name, without one inside
        /// the category of the referencing element; null when there is none.
        /// </summary>
        public IReferencable Find(string idRef, string docref, string doctype, VOdxElement referencingElement)
        {
            return model.FindById(idRef, docref, referencingElement);
        }
    }

    /// <summary>The ODX spellings of the model's enum values.</summary>
    public class VEnumMapper
    {
        private static readonly VEnumMapper instance = new VEnumMapper();

        private VEnumMapper()
        {
        }

        public static VEnumMapper Instance()
        {
            return instance;
        }

        public string GetDataTypeStr(VDiagCodedType.VDataType dataType)
        {
            return GetOdxDataTypeName(dataType);
        }

        public string GetPhysicalDataTypeStr(VPhysicalType.VPhysicalDataType dataType)
        {
            return GetOdxDataTypeName(dataType);
        }

        /// <summary>The DIAGNOSTIC-CLASS text; empty for a DIAG-COMM without one.</summary>
        public string GetDiagClassTypeStr(VDiagComm.VDiagClassType diagClass)
        {
            return VDiagComm.DiagClassTexts.Where(entry => entry.Value == diagClass).Select(entry => entry.Key).FirstOrDefault()
                ?? string.Empty;
        }

        /// <summary>The A_ name of a data type (A_UINT32, ...), whatever alias the value was written with.</summary>
        private static string GetOdxDataTypeName(Enum dataType)
        {
            Type type = dataType.GetType();
            string name = Enum.GetNames(type).FirstOrDefault(candidate => candidate.StartsWith("A_") && Enum.Parse(type, candidate).Equals(dataType));
            return name ?? dataType.ToString();
        }
    }
}
