// Stand-in for the ODX model library (Vector.ODXToolset.ODX201Model): DIAG-LAYERs, their PARENT-REFs and imports.
using System;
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

        /// <summary>The PARENT-REFs of the layer, in document order.</summary>
        internal IEnumerable<VParentRef> GetParentRefs()
        {
            return Items<VParentRef>("PARENT-REFS");
        }

        /// <summary>The layers that the IMPORT-REFs resolve to.</summary>
        internal IEnumerable<VDiagLayer> GetImportedLayers()
        {
            return Items<VOdxlink>("IMPORT-REFS").Select(link => link.Target<VDiagLayer>()).Where(layer => layer != null);
        }

        /// <summary>
        /// The DIAG-COMMs of the layer's DIAG-COMMS: its DIAG-SERVICEs and SINGLE-ECU-JOBs, and the targets of its
        /// DIAG-COMM-REFs that resolve.
        /// </summary>
        internal IEnumerable<VDiagComm> GetDiagComms()
        {
            foreach (IDiagCommProxy proxy in DiagCommProxyCollection())
            {
                VDiagCommLink link = proxy as VDiagCommLink;
                VDiagComm diagComm = link != null && link.IsOdxlink() ? link.GetDiagComm() : proxy as VDiagComm;
                if (diagComm != null)
                {
                    yield return diagComm;
                }
            }
        }

        /// <summary>
        /// The T with that SHORT-NAME in this layer, else in the layers it inherits from (less what the
        /// PARENT-REF's NOT-INHERITED-* exclude), else in the layers it imports.
        /// </summary>
        internal T FindByShortName<T>(string shortName) where T : VQualified
        {
            return Find(shortName, layer => layer.Descendants().OfType<T>(), null, true);
        }

        /// <summary>
        /// The DIAG-COMM with that SHORT-NAME among the DIAG-COMMs of this layer (GetDiagComms()), else among those
        /// it inherits through its PARENT-REFs, less what their NOT-INHERITED-DIAG-COMMS exclude.
        /// </summary>
        internal VDiagComm FindDiagComm(string shortName)
        {
            return Find(shortName, layer => layer.GetDiagComms(), "NOT-INHERITED-DIAG-COMMS", false);
        }

        /// <summary>The first candidate with that SHORT-NAME along the inheritance walk where the name is not hidden.</summary>
        private T Find<T>(string shortName, Func<VDiagLayer, IEnumerable<T>> candidates, string notInheritedWrapper, bool withImports) where T : VQualified
        {
            return shortName == null ? null : InheritanceWalk(notInheritedWrapper, withImports).Where(step => !step.Value.Contains(shortName))
                .Select(step => candidates(step.Key).FirstOrDefault(element => element.GetShortName() == shortName))
                .FirstOrDefault(found => found != null);
        }

        /// <summary>
        /// The walk of a layer's inheritance, each layer once on a path: the layer, then depth first the layers its
        /// PARENT-REFs reach, then, where asked, the layers it imports. Each comes with the SHORT-NAMEs hidden on the
        /// way to it by the NOT-INHERITED-* of the PARENT-REFs passed (all, or only the one wrapper named).
        /// </summary>
        internal IEnumerable<KeyValuePair<VDiagLayer, HashSet<string>>> InheritanceWalk(string notInheritedWrapper, bool withImports)
        {
            return InheritanceWalk(notInheritedWrapper, withImports, new HashSet<string>(), new HashSet<VDiagLayer>());
        }

        private IEnumerable<KeyValuePair<VDiagLayer, HashSet<string>>> InheritanceWalk(string notInheritedWrapper, bool withImports, HashSet<string> hidden,
                                                                                       HashSet<VDiagLayer> path)
        {
            if (!path.Add(this))
            {
                yield break;
            }
            yield return new KeyValuePair<VDiagLayer, HashSet<string>>(this, hidden);
            foreach (VParentRef parentRef in GetParentRefs().Where(parentRef => parentRef.GetLayer() != null))
            {
                HashSet<string> parentHidden = parentRef.GetNotInheritedShortNames(notInheritedWrapper);
                parentHidden.UnionWith(hidden);
                foreach (KeyValuePair<VDiagLayer, HashSet<string>> step in parentRef.GetLayer().InheritanceWalk(notInheritedWrapper, withImports, parentHidden, path))
                {
                    yield return step;
                }
            }
            if (withImports)
            {
                foreach (VDiagLayer imported in GetImportedLayers())
                {
                    foreach (KeyValuePair<VDiagLayer, HashSet<string>> step in imported.InheritanceWalk(notInheritedWrapper, true, hidden, path))
                    {
                        yield return step;
                    }
                }
            }
            path.Remove(this);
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
            return new VParentRefCollection(GetParentRefs());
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

        /// <summary>
        /// The SHORT-NAMEs that the NOT-INHERITED-* wrappers of this PARENT-REF exclude; with a wrapper name
        /// (e.g. NOT-INHERITED-DIAG-COMMS), only those of that wrapper.
        /// </summary>
        internal HashSet<string> GetNotInheritedShortNames(string wrapperName = null)
        {
            return new HashSet<string>(Children()
                .Where(child => wrapperName == null ? child.Xml.Name.LocalName.StartsWith("NOT-INHERITED-") : child.Xml.Name.LocalName == wrapperName)
                .SelectMany(child => child.Xml.Descendants()).Select(snref => (string)snref.Attribute("SHORT-NAME"))
                .Where(name => name != null));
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
