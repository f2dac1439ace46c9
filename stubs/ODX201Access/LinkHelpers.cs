// Stand-in for the model helper library (Vector.ODX201Access): resolving links to DIAG-COMMs, DOPs, TABLEs and PARAMs.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201Access
{
    /// <summary>
    /// Resolves references: an ODX-LINK by ID over all loaded files, an SNREF by SHORT-NAME in the given
    /// layer (with what it inherits and imports), or in the layer that holds the link when none is given.
    /// Every method returns null for a null or unresolved link or a target of another kind.
    /// </summary>
    public static class LinkResolveHelper
    {
        /// <summary>A DIAG-COMM-REF by ID, a DIAG-COMM-SNREF among the DIAG-COMMs visible in the layer.</summary>
        public static VDiagComm GetDiagCommFromLink(VOdxlink link, VDiagLayer diagLayer)
        {
            if (link == null)
            {
                return null;
            }
            if (link.IsOdxlink())
            {
                return link.Target<VDiagComm>();
            }
            VDiagLayer scope = diagLayer ?? VOdxLinkUtil.GetLayer(link);
            if (!link.IsSnref() || scope == null)
            {
                return null;
            }
            return DiagCommViewCache.Instance().GetDiagCommView(scope).Find(link.GetSnrefShortName());
        }

        /// <summary>A DOP-REF by ID, a DOP-SNREF among the DOPs of the layer's scope.</summary>
        public static VDopBase GetDopBaseFromLink(VDopBaseLink link, VDiagLayer layer = null)
        {
            return link == null ? null : link.GetDopBase(layer);
        }

        public static VDataObjectProp GetDataObjectPropFromLink(VDopBaseLink link, VDiagLayer diagLayer)
        {
            return GetDopBaseFromLink(link, diagLayer) as VDataObjectProp;
        }

        public static VDiagLayer GetParentLayerFromParentRef(VParentRef parentRef)
        {
            return parentRef == null ? null : parentRef.GetLayer();
        }

        public static VTable GetTableFromLink(VOdxlink link, VDiagLayer layer)
        {
            return ModelNavigation.Resolve<VTable>(link, layer);
        }

        /// <summary>
        /// The TABLE-KEY a TABLE-KEY-REF points at (the same object the PARAMS of its container hold); an SNREF
        /// is looked up among the PARAMs of the context element first, then in the layer.
        /// </summary>
        public static VTableKey GetTableKeyFromLink(VOdxlink link, VOdxElement context, VDiagLayer diagLayer)
        {
            if (link != null && link.IsSnref())
            {
                string shortName = link.GetSnrefShortName();
                VTableKey local = ModelNavigation.Params(context).OfType<VTableKey>()
                    .FirstOrDefault(param => param.GetShortName() == shortName);
                if (local != null)
                {
                    return local;
                }
            }
            return ModelNavigation.Resolve<VTableKey>(link, diagLayer);
        }
    }

    /// <summary>The DOP a PARAM references through DOP-REF or DOP-SNREF, resolved in a layer.</summary>
    public class DopOfParamGetter
    {
        private readonly VDiagLayer diagLayer;

        public DopOfParamGetter(VDiagLayer diagLayer)
        {
            this.diagLayer = diagLayer;
        }

        /// <summary>The PARAM's DATA-OBJECT-PROP; null for no DOP, an unresolved one or another DOP kind.</summary>
        public VDataObjectProp GetDataObjectPropForParam(VParam param)
        {
            return GetDop(param) as VDataObjectProp;
        }

        /// <summary>The PARAM's DTC-DOP, or null.</summary>
        public VDtcDop GetDtcDopForParam(VParam param)
        {
            return GetDop(param) as VDtcDop;
        }

        private VDopBase GetDop(VParam param)
        {
            return LinkResolveHelper.GetDopBaseFromLink(param.DopLink(), diagLayer);
        }
    }

    public static class MuxManager
    {
        /// <summary>The DATA-OBJECT-PROP the SWITCH-KEY's DATA-OBJECT-PROP-REF points at, or null.</summary>
        public static VDataObjectProp GetDataObjectPropFor(VSwitchKey switchKey)
        {
            VDataObjectPropLink dataObjectPropRef = switchKey == null ? null : switchKey.GetDataObjectPropRef();
            return dataObjectPropRef == null ? null : dataObjectPropRef.GetDataObjectProp();
        }
    }

    public static class ModelHelpers
    {
        /// <summary>The nearest ancestor that carries the tag (as its own tag or a base tag), or null.</summary>
        public static VOdxElement GetParentElement(VOdxElement element, VOdxTagEnum tag)
        {
            for (VOdxElement ancestor = element == null ? null : element.GetParent(); ancestor != null; ancestor = ancestor.GetParent())
            {
                if (ancestor.GetOdxTags().Contains(tag))
                {
                    return ancestor;
                }
            }
            return null;
        }

        /// <summary>The PARAMS of a REQUEST, response, STRUCTURE or ENV-DATA; null for other elements.</summary>
        public static VParamCollection GetParamCollection(VOdxElement element)
        {
            if (element == null || !(element is VRequest || element is VResponse || element is VBasicStructure || element.Xml.Element("PARAMS") != null))
            {
                return null;
            }
            return new VParamCollection(ModelNavigation.Params(element));
        }

        /// <summary>
        /// The bit length of the DOP's coded value: BIT-LENGTH of a STANDARD-LENGTH-TYPE, MAX-LENGTH bytes of a
        /// MIN-MAX-LENGTH-TYPE; 0 when the DIAG-CODED-TYPE does not give it.
        /// </summary>
        public static uint GetDopBitLength(VDataObjectProp dop)
        {
            if (dop == null)
            {
                return 0;
            }
            VMinMaxLengthType minMaxLengthType = dop.GetDiagCodedType() as VMinMaxLengthType;
            return minMaxLengthType == null ? dop.GetDopBitLength() : minMaxLengthType.GetMaxLength() * 8;
        }
    }

    /// <summary>
    /// Collects the ENV-DATA-DESCs a response uses: those its PARAMs reference through DOP-REF/DOP-SNREF,
    /// directly or inside the STRUCTUREs, FIELDs and MUX cases they reference, resolved in a layer.
    /// </summary>
    public class EnvDataDescGetterCache
    {
        private static readonly EnvDataDescGetterCache instance = new EnvDataDescGetterCache();

        private readonly ConditionalWeakTable<VResponse, Dictionary<object, HashSet<VEnvDataDesc>>> cache =
            new ConditionalWeakTable<VResponse, Dictionary<object, HashSet<VEnvDataDesc>>>();

        private EnvDataDescGetterCache()
        {
        }

        public static EnvDataDescGetterCache Instance()
        {
            return instance;
        }

        /// <summary>The ENV-DATA-DESCs of the response in the layer's scope; never null.</summary>
        public HashSet<VEnvDataDesc> GetEnvDataDescs(VResponse response, VDiagLayer diagLayer)
        {
            if (response == null)
            {
                return new HashSet<VEnvDataDesc>();
            }
            VDiagLayer scope = diagLayer ?? VOdxLinkUtil.GetLayer(response);
            Dictionary<object, HashSet<VEnvDataDesc>> perLayer = cache.GetValue(response, key => new Dictionary<object, HashSet<VEnvDataDesc>>());
            object key = (object)scope ?? response;
            HashSet<VEnvDataDesc> envDataDescs;
            if (!perLayer.TryGetValue(key, out envDataDescs))
            {
                envDataDescs = new HashSet<VEnvDataDesc>();
                CollectFromParams(response, scope, envDataDescs, new HashSet<VOdxElement>());
                perLayer.Add(key, envDataDescs);
            }
            return envDataDescs;
        }

        private static void CollectFromParams(VOdxElement container, VDiagLayer scope, HashSet<VEnvDataDesc> result, HashSet<VOdxElement> visited)
        {
            foreach (VParam param in ModelNavigation.Params(container))
            {
                Collect(LinkResolveHelper.GetDopBaseFromLink(param.DopLink(), scope), scope, result, visited);
            }
        }

        private static void Collect(VDopBase dop, VDiagLayer scope, HashSet<VEnvDataDesc> result, HashSet<VOdxElement> visited)
        {
            VComplexDop complexDop = dop as VComplexDop;
            if (complexDop == null || !visited.Add(complexDop))
            {
                return;
            }
            if (complexDop is VEnvDataDesc)
            {
                result.Add((VEnvDataDesc)complexDop);
            }
            else if (complexDop is VStructure)
            {
                CollectFromParams(complexDop, scope, result, visited);
            }
            foreach (VDopBase inner in complexDop.InnerDops())
            {
                Collect(inner, scope, result, visited);
            }
        }
    }

    /// <summary>
    /// What the IN-PARAM-IF and OUT-PARAM-IF validators share: the DIAG-COMM, the layer and the SNREF, and the
    /// lookup of the PARAM the SNREF names (also inside the STRUCTUREs PARAMs reference, resolved in the layer).
    /// </summary>
    public abstract class ParamIfValidator
    {
        protected readonly VDiagComm diagComm;
        private readonly VDiagLayer diagLayer;
        private readonly VOdxlink link;

        protected ParamIfValidator(VDiagComm diagComm, VDiagLayer diagLayer, VOdxlink link)
        {
            this.diagComm = diagComm;
            this.diagLayer = diagLayer;
            this.link = link;
        }

        /// <summary>The SHORT-NAME the SNREF names.</summary>
        public string GetShortname()
        {
            return link == null ? null : link.GetSnrefShortName();
        }

        /// <summary>True when the REQUEST or response holds a PARAM of the SHORT-NAME.</summary>
        protected bool HoldsParam(VOdxElement pdu)
        {
            return VParam.FindByShortName<VParam>(ModelNavigation.Params(pdu), GetShortname(), diagLayer) != null;
        }
    }

    /// <summary>Decides whether an IN-PARAM-IF-SNREF names a REQUEST PARAM of a DIAG-SERVICE or an INPUT-PARAM of a SINGLE-ECU-JOB.</summary>
    public class InParamIfValidator : ParamIfValidator
    {
        public InParamIfValidator(VDiagComm diagComm, VDiagLayer diagLayer, VInParamIfLink link) : base(diagComm, diagLayer, link)
        {
        }

        public bool IsValid()
        {
            string shortName = GetShortname();
            if (shortName == null)
            {
                return false;
            }
            if (diagComm is VDiagService)
            {
                VRequestLink requestRef = ((VDiagService)diagComm).GetRequestRef();
                return HoldsParam(requestRef == null ? null : requestRef.GetRequest());
            }
            if (diagComm is VSingleEcuJob)
            {
                return diagComm.Items<VQualified>("INPUT-PARAMS").Any(param => param.GetShortName() == shortName);
            }
            return false;
        }
    }

    /// <summary>
    /// Decides whether an OUT-PARAM-IF-SNREF names a PARAM of one of the POS-RESPONSEs of a DIAG-SERVICE or an
    /// OUTPUT-PARAM of a SINGLE-ECU-JOB.
    /// </summary>
    public class OutParamIfValidator : ParamIfValidator
    {
        public OutParamIfValidator(VDiagComm diagComm, VDiagLayer diagLayer, VOutParamIfLink link, bool allPosResponses) : base(diagComm, diagLayer, link)
        {
        }

        public bool IsValid()
        {
            string shortName = GetShortname();
            if (shortName == null)
            {
                return false;
            }
            if (diagComm is VDiagService)
            {
                return ((VDiagService)diagComm).PosResponseLinkCollection().Select(link => link.GetPosResponse()).Any(HoldsParam);
            }
            if (diagComm is VSingleEcuJob)
            {
                return ((VSingleEcuJob)diagComm).OutputParamCollection().Any(param => param.GetShortName() == shortName);
            }
            return false;
        }
    }

    /// <summary>
    /// Looks for a PARAM with a given SHORT-NAME in a REQUEST, response or STRUCTURE, also inside the
    /// STRUCTUREs its PARAMs reference (DOP-REF, or DOP-SNREF resolved in the layer).
    /// </summary>
    public class FindParamShortnameTraverser
    {
        private readonly string shortName;
        private readonly VDiagLayer diagLayer;

        public FindParamShortnameTraverser(string shortName, VDiagLayer diagLayer)
        {
            this.shortName = shortName;
            this.diagLayer = diagLayer;
        }

        public bool Found { get; private set; }

        public void DispatchOdxElement(VOdxElement element)
        {
            VParam param = element as VParam;
            IEnumerable<VParam> parameters = param != null ? new[] { param } : ModelNavigation.Params(element);
            Found = Found || VParam.FindByShortName<VParam>(parameters, shortName, diagLayer) != null;
        }
    }
}
