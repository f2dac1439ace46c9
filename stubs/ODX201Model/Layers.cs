// Stand-in for the ODX model library (Vector.ODXToolset.ODX201Model): DIAG-LAYERs, their PARENT-REFs and imports.
using System.Collections.Generic;
using System.Linq;

namespace Vector.ODXToolset.ODX201Model
{
    /// <summary>A DIAG-LAYER: BASE-VARIANT, ECU-VARIANT, PROTOCOL, FUNCTIONAL-GROUP or ECU-SHARED-DATA.</summary>
    public class VDiagLayer : VQualified
    {
        public VDiagCommProxyCollection DiagCommProxyCollection()
        {
            return new VDiagCommProxyCollection(Items<IDiagCommProxy>("DIAG-COMMS"));
        }

        /// <summary>The layers this one inherits from through its PARENT-REFs, nearest first, transitively.</summary>
        internal IEnumerable<VParentRef> GetParentRefs()
        {
            return Items<VParentRef>("PARENT-REFS");
        }

        /// <summary>The layers imported through IMPORT-REFS.</summary>
        internal IEnumerable<VDiagLayer> GetImportedLayers()
        {
            return Items<VOdxlink>("IMPORT-REFS").Select(link => { link.Resolve(); return link.GetReferencable() as VDiagLayer; }).Where(layer => layer != null);
        }

        /// <summary>
        /// The T with that SHORT-NAME in this layer, else in the layers it inherits from (less what the
        /// PARENT-REF's NOT-INHERITED-* exclude), else in the layers it imports.
        /// </summary>
        internal T FindByShortName<T>(string shortName) where T : VQualified
        {
            return shortName == null ? null : FindByShortName<T>(shortName, new HashSet<VDiagLayer>());
        }

        /// <summary>
        /// The DIAG-COMM with that SHORT-NAME among the DIAG-COMMS of this layer (DIAG-SERVICEs, SINGLE-ECU-JOBs and
        /// the targets of DIAG-COMM-REFs), else among those it inherits through its PARENT-REFs, less what their
        /// NOT-INHERITED-DIAG-COMMS exclude.
        /// </summary>
        internal VDiagComm FindDiagComm(string shortName)
        {
            return shortName == null ? null : FindDiagComm(shortName, new HashSet<VDiagLayer>());
        }

        private VDiagComm FindDiagComm(string shortName, HashSet<VDiagLayer> path)
        {
            if (!path.Add(this))
            {
                return null;
            }
            VDiagComm found = null;
            foreach (IDiagCommProxy proxy in DiagCommProxyCollection())
            {
                VDiagComm diagComm = proxy as VDiagComm;
                VDiagCommLink link = proxy as VDiagCommLink;
                if (diagComm == null && link != null && link.IsOdxlink() && link.Resolve())
                {
                    diagComm = link.GetReferencable() as VDiagComm;
                }
                if (diagComm != null && diagComm.GetShortName() == shortName)
                {
                    found = diagComm;
                    break;
                }
            }
            if (found == null)
            {
                foreach (VParentRef parentRef in GetParentRefs())
                {
                    VDiagLayer parentLayer = parentRef.GetLayer();
                    if (parentLayer != null && !parentRef.GetNotInheritedShortNames("NOT-INHERITED-DIAG-COMMS").Contains(shortName))
                    {
                        found = parentLayer.FindDiagComm(shortName, path);
                        if (found != null)
                        {
                            break;
                        }
                    }
                }
            }
            path.Remove(this);
            return found;
        }

        private T FindByShortName<T>(string shortName, HashSet<VDiagLayer> visited) where T : VQualified
        {
            if (!visited.Add(this))
            {
                return null;
            }
            T own = Descendants().OfType<T>().FirstOrDefault(element => element.GetShortName() == shortName);
            if (own != null)
            {
                return own;
            }
            foreach (VParentRef parentRef in GetParentRefs())
            {
                VDiagLayer parentLayer = parentRef.GetLayer();
                if (parentLayer != null && !parentRef.GetNotInheritedShortNames().Contains(shortName))
                {
                    T inherited = parentLayer.FindByShortName<T>(shortName, visited);
                    if (inherited != null)
                    {
                        return inherited;
                    }
                }
            }
            foreach (VDiagLayer imported in GetImportedLayers())
            {
                T found = imported.FindByShortName<T>(shortName, visited);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }

    /// <summary>A DIAG-LAYER with PARENT-REFs: BASE-VARIANT, ECU-VARIANT, PROTOCOL, FUNCTIONAL-GROUP.</summary>
    public class VHierarchyElement : VDiagLayer
    {
        public bool HasParentRefCollection()
        {
            return HasItems("PARENT-REFS");
        }

        public VParentRefCollection ParentRefCollection()
        {
            return new VParentRefCollection(Items<VParentRef>("PARENT-REFS"));
        }

        public bool HasEcuSharedDataLinkCollection()
        {
            return EcuSharedDataLinkCollection().Count > 0;
        }

        /// <summary>The IMPORT-REFs of the layer that point at ECU-SHARED-DATA.</summary>
        public VEcuSharedDataLinkCollection EcuSharedDataLinkCollection()
        {
            return new VEcuSharedDataLinkCollection(Items<VEcuSharedDataLink>("IMPORT-REFS"));
        }
    }

    [OdxElement("BASE-VARIANT")]
    public class VBaseVariant : VHierarchyElement
    {
    }

    [OdxElement("ECU-VARIANT")]
    public class VEcuVariant : VHierarchyElement
    {
    }

    [OdxElement("FUNCTIONAL-GROUP")]
    public class VFunctionalGroup : VHierarchyElement
    {
    }

    [OdxElement("PROTOCOL")]
    public class VProtocol : VHierarchyElement
    {
        public bool HasComparamSpecRef()
        {
            return Has("COMPARAM-SPEC-REF");
        }

        public VComparamSpecLink GetComparamSpecRef()
        {
            return Get<VComparamSpecLink>("COMPARAM-SPEC-REF");
        }
    }

    [OdxElement("ECU-SHARED-DATA")]
    public class VEcuSharedData : VDiagLayer
    {
    }

    /// <summary>A PARENT-REF; its xsi:type tells the kind of layer it points at.</summary>
    [OdxElement("PARENT-REF")]
    public class VParentRef : VOdxlink
    {
        /// <summary>The layer the PARENT-REF points at, whatever its kind.</summary>
        public VDiagLayer GetLayer()
        {
            return Target<VDiagLayer>();
        }

        /// <summary>The SHORT-NAMEs that the NOT-INHERITED-* of this PARENT-REF exclude.</summary>
        internal HashSet<string> GetNotInheritedShortNames()
        {
            return new HashSet<string>(Children().Where(child => child.Xml.Name.LocalName.StartsWith("NOT-INHERITED-"))
                .SelectMany(child => child.Xml.Descendants()).Select(snref => (string)snref.Attribute("SHORT-NAME")).Where(name => name != null));
        }

        /// <summary>The SHORT-NAMEs that one NOT-INHERITED-* wrapper (e.g. NOT-INHERITED-DIAG-COMMS) of this PARENT-REF excludes.</summary>
        internal HashSet<string> GetNotInheritedShortNames(string wrapperName)
        {
            return new HashSet<string>(Children().Where(child => child.Xml.Name.LocalName == wrapperName)
                .SelectMany(child => child.Xml.Descendants()).Select(snref => (string)snref.Attribute("SHORT-NAME")).Where(name => name != null));
        }
    }

    [OdxElement("PARENT-REF", "BASE-VARIANT-REF")]
    public class VBaseVariantRef : VParentRef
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

    [OdxElement("PARENT-REF", "ECU-SHARED-DATA-REF")]
    public class VEcuSharedDataRef : VParentRef
    {
        public bool HasEcuSharedData()
        {
            return Target<VEcuSharedData>() != null;
        }
    }

    [OdxElement("PARENT-REF", "FUNCTIONAL-GROUP-REF")]
    public class VFunctionalGroupRef : VParentRef
    {
        public bool HasFunctionalGroup()
        {
            return Target<VFunctionalGroup>() != null;
        }
    }

    [OdxElement("PARENT-REF", "PROTOCOL-REF")]
    public class VProtocolRef : VParentRef
    {
        public bool HasProtocol()
        {
            return Target<VProtocol>() != null;
        }
    }

    public class VParentRefCollection : List<VParentRef>
    {
        internal VParentRefCollection(IEnumerable<VParentRef> items) : base(items)
        {
        }
    }

    /// <summary>An IMPORT-REF to an ECU-SHARED-DATA.</summary>
    [OdxElement("IMPORT-REF")]
    public class VEcuSharedDataLink : VOdxlink
    {
        public bool HasEcuSharedData()
        {
            return GetEcuSharedData() != null;
        }

        public VEcuSharedData GetEcuSharedData()
        {
            return Target<VEcuSharedData>();
        }
    }

    public class VEcuSharedDataLinkCollection : List<VEcuSharedDataLink>
    {
        internal VEcuSharedDataLinkCollection(IEnumerable<VEcuSharedDataLink> items) : base(items)
        {
        }
    }

    [OdxElement("COMPARAM-SPEC")]
    public class VComparamSpec : VOdxCategory
    {
    }

    [OdxElement("MULTIPLE-ECU-JOB-SPEC")]
    public class VMultipleEcuJobSpec : VOdxCategory
    {
    }
}
