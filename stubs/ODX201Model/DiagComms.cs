// Stand-in for the ODX model library (Vector.ODXToolset.ODX201Model): DIAG-COMMs, requests, responses, COMPARAM-REFs, jobs.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Vector.ODXToolset.ODX201Model
{
    /// <summary>An entry of DIAG-COMMS: a DIAG-SERVICE, a SINGLE-ECU-JOB or a DIAG-COMM-REF.</summary>
    public interface IDiagCommProxy
    {
        bool IsDiagService();

        bool IsSingleEcuJob();

        bool IsDiagCommRef();

        /// <summary>The entry as DIAG-SERVICE, null when it is none.</summary>
        VDiagService GetAsDiagService();

        /// <summary>The entry as SINGLE-ECU-JOB, null when it is none.</summary>
        VSingleEcuJob GetAsSingleEcuJob();
    }

    [OdxTag(VOdxTagEnum.DIAG_COMM)]
    public class VDiagComm : VQualified, IDiagCommProxy
    {
        /// <summary>The DIAGNOSTIC-CLASS values of ODX 2.0.1 (READ-DYN-DEFS written READ_DYN_DEFS), with the other spellings as aliases.</summary>
        public enum VDiagClassType
        {
            UNDEFINED,
            STARTCOMM,
            STOPCOMM,
            VARIANTIDENTIFICATION,
            READ_DYN_DEFS,
            ReadDynDefinedMessage = READ_DYN_DEFS,
            DYN_DEF_MESSAGE,
            DynDefMessage = DYN_DEF_MESSAGE,
            CLEAR_DYN_DEF_MESSAGE,
            ClearDynDefMessage = CLEAR_DYN_DEF_MESSAGE
        }

        /// <summary>The DIAGNOSTIC-CLASS texts of ODX 2.0.1 and the values they stand for.</summary>
        internal static readonly Dictionary<string, VDiagClassType> DiagClassTexts = new Dictionary<string, VDiagClassType>
        {
            { "STARTCOMM", VDiagClassType.STARTCOMM },
            { "STOPCOMM", VDiagClassType.STOPCOMM },
            { "VARIANTIDENTIFICATION", VDiagClassType.VARIANTIDENTIFICATION },
            { "READ-DYN-DEFS", VDiagClassType.READ_DYN_DEFS },
            { "DYN-DEF-MESSAGE", VDiagClassType.DYN_DEF_MESSAGE },
            { "CLEAR-DYN-DEF-MESSAGE", VDiagClassType.CLEAR_DYN_DEF_MESSAGE }
        };

        public bool IsDiagService()
        {
            return this is VDiagService;
        }

        public bool IsSingleEcuJob()
        {
            return this is VSingleEcuJob;
        }

        public bool IsDiagCommRef()
        {
            return false;
        }

        public VDiagService GetAsDiagService()
        {
            return this as VDiagService;
        }

        public VSingleEcuJob GetAsSingleEcuJob()
        {
            return this as VSingleEcuJob;
        }

        /// <summary>The layer that holds the DIAG-COMM.</summary>
        public VDiagLayer GetLayer()
        {
            return VOdxLinkUtil.GetLayer(this);
        }

        public bool HasSemantic()
        {
            return Has("SEMANTIC");
        }

        public string GetSemantic()
        {
            return Text("SEMANTIC");
        }

        public bool HasDiagnosticClass()
        {
            return Has("DIAGNOSTIC-CLASS");
        }

        /// <summary>The DIAGNOSTIC-CLASS; UNDEFINED when absent or not an ODX 2.0.1 value.</summary>
        public VDiagClassType GetDiagnosticClass()
        {
            string text = Text("DIAGNOSTIC-CLASS");
            VDiagClassType diagClass;
            return text != null && DiagClassTexts.TryGetValue(text, out diagClass) ? diagClass : VDiagClassType.UNDEFINED;
        }

        public bool IsMandatory()
        {
            return Bool("IS-MANDATORY", false);
        }

        public bool IsFinal()
        {
            return Bool("IS-FINAL", false);
        }

        public bool HasComparamRefCollection()
        {
            return Has("COMPARAM-REFS");
        }

        /// <summary>The COMPARAM-REFS element; null when absent.</summary>
        public VComparamRefCollection ComparamRefCollection()
        {
            return Get<VComparamRefCollection>("COMPARAM-REFS");
        }

        public bool HasProtocolLinkCollection()
        {
            return HasItems("PROTOCOL-SNREFS");
        }

        public VProtocolLinkCollection ProtocolLinkCollection()
        {
            return new VProtocolLinkCollection(Items<VProtocolLink>("PROTOCOL-SNREFS"));
        }

        public List<VFunctClassLink> FunctClassLinkCollection()
        {
            return Items<VFunctClassLink>("FUNCT-CLASS-REFS");
        }
    }

    [OdxElement("DIAG-SERVICE")]
    public class VDiagService : VDiagComm
    {
        public bool HasRequestRef()
        {
            return Has("REQUEST-REF");
        }

        public VRequestLink GetRequestRef()
        {
            return Get<VRequestLink>("REQUEST-REF");
        }

        public VPosResponseLinkCollection PosResponseLinkCollection()
        {
            return new VPosResponseLinkCollection(Items<VPosResponseLink>("POS-RESPONSE-REFS"));
        }

        public VNegResponseLinkCollection NegResponseLinkCollection()
        {
            return new VNegResponseLinkCollection(Items<VNegResponseLink>("NEG-RESPONSE-REFS"));
        }
    }

    [OdxElement("SINGLE-ECU-JOB")]
    public class VSingleEcuJob : VDiagComm
    {
        public List<VOutputParam> OutputParamCollection()
        {
            return Items<VOutputParam>("OUTPUT-PARAMS");
        }

        public VProgCodeCollection ProgCodeCollection()
        {
            return new VProgCodeCollection(Items<VProgCode>("PROG-CODES"));
        }
    }

    public class VDiagCommProxyCollection : List<IDiagCommProxy>
    {
        internal VDiagCommProxyCollection(IEnumerable<IDiagCommProxy> items) : base(items)
        {
        }
    }

    /// <summary>
    /// A reference to a DIAG-COMM: DIAG-COMM-REF (ODX-LINK) or DIAG-COMM-SNREF. HasDiagComm(...) resolves it (an
    /// ODX-LINK by ID, an SNREF with VDiagLayer.FindDiagComm in the layers it is given) and keeps the target for
    /// GetDiagComm().
    /// </summary>
    public class VDiagCommLink : VOdxlink, IDiagCommProxy
    {
        private bool searched;
        private VDiagComm diagComm;

        public bool IsDiagService()
        {
            return false;
        }

        public bool IsSingleEcuJob()
        {
            return false;
        }

        public bool IsDiagCommRef()
        {
            return this is VDiagCommRef;
        }

        public VDiagService GetAsDiagService()
        {
            return null;
        }

        public VSingleEcuJob GetAsSingleEcuJob()
        {
            return null;
        }

        public VDiagCommRef GetAsDiagCommRef()
        {
            return this as VDiagCommRef;
        }

        /// <summary>Resolves an SNREF among the DIAG-COMMs of the enclosing layer (with inherited ones).</summary>
        public bool HasDiagComm()
        {
            return HasDiagComm(VOdxLinkUtil.GetLayer(this));
        }

        /// <summary>Resolves an SNREF among the DIAG-COMMs of the layer (with inherited ones).</summary>
        public bool HasDiagComm(VDiagLayer layer)
        {
            return ResolveIn(layer == null ? Enumerable.Empty<VDiagLayer>() : new[] { layer });
        }

        /// <summary>
        /// Resolves an SNREF among the DIAG-COMMs (with inherited ones) of the layers that the ECU-MEM-CONNECTOR's
        /// LAYER-REFs name.
        /// </summary>
        public bool HasDiagComm(VEcuMemConnector connector)
        {
            return ResolveIn(connector == null ? Enumerable.Empty<VDiagLayer>() : connector.GetLayers());
        }

        /// <summary>The target found by the last HasDiagComm(...); resolved in the enclosing layer if none ran.</summary>
        public VDiagComm GetDiagComm()
        {
            if (!searched)
            {
                HasDiagComm();
            }
            return diagComm;
        }

        /// <summary>Resolves an ODX-LINK by ID, an SNREF in the first of the layers that has it; keeps the target.</summary>
        private bool ResolveIn(IEnumerable<VDiagLayer> layers)
        {
            string shortName = GetSnrefShortName();
            diagComm = IsOdxlink() ? Target<VDiagComm>()
                                   : layers.Select(layer => layer.FindDiagComm(shortName)).FirstOrDefault(found => found != null);
            searched = true;
            return diagComm != null;
        }
    }

    [OdxElement("DIAG-COMM-REF")]
    [OdxElement("CLEAR-DYN-DEF-MESSAGE-REF")]
    [OdxElement("DYN-DEF-MESSAGE-REF")]
    [OdxElement("READ-DYN-DEF-MESSAGE-REF")]
    public class VDiagCommRef : VDiagCommLink
    {
    }

    [OdxElement("DIAG-COMM-SNREF")]
    [OdxElement("CLEAR-DYN-DEF-MESSAGE-SNREF")]
    [OdxElement("DYN-DEF-MESSAGE-SNREF")]
    [OdxElement("READ-DYN-DEF-MESSAGE-SNREF")]
    public class VDiagCommSnref : VDiagCommLink
    {
    }

    [OdxElement("RELATED-DIAG-COMM-REF")]
    public class VRelatedDiagCommRef : VOdxlink
    {
        public bool HasDiagComm()
        {
            return GetDiagComm() != null;
        }

        public VDiagComm GetDiagComm()
        {
            return Target<VDiagComm>();
        }
    }

    [OdxElement("NOT-INHERITED-DIAG-COMM")]
    public class VNotInheritedDiagComm : VOdxElement
    {
        public bool HasDiagCommSnref()
        {
            return Has("DIAG-COMM-SNREF");
        }

        public VDiagCommLink GetDiagCommSnref()
        {
            return Get<VDiagCommLink>("DIAG-COMM-SNREF");
        }
    }

    [OdxElement("REQUEST")]
    public class VRequest : VQualified
    {
        public VParamCollection ParamCollection()
        {
            return new VParamCollection(Items<VParam>("PARAMS"));
        }
    }

    [OdxTag(VOdxTagEnum.RESPONSE)]
    public class VResponse : VQualified
    {
        public VParamCollection ParamCollection()
        {
            return new VParamCollection(Items<VParam>("PARAMS"));
        }
    }

    [OdxElement("POS-RESPONSE")]
    public class VPosResponse : VResponse
    {
    }

    [OdxElement("NEG-RESPONSE")]
    public class VNegResponse : VResponse
    {
    }

    [OdxElement("GLOBAL-NEG-RESPONSE")]
    public class VGlobalNegResponse : VResponse
    {
    }

    [OdxElement("REQUEST-REF")]
    public class VRequestLink : VOdxlink
    {
        public bool HasRequest()
        {
            return GetRequest() != null;
        }

        public VRequest GetRequest()
        {
            return Target<VRequest>();
        }
    }

    [OdxElement("POS-RESPONSE-REF")]
    public class VPosResponseLink : VOdxlink
    {
        public bool HasPosResponse()
        {
            return GetPosResponse() != null;
        }

        public VPosResponse GetPosResponse()
        {
            return Target<VPosResponse>();
        }
    }

    [OdxElement("NEG-RESPONSE-REF")]
    public class VNegResponseLink : VOdxlink
    {
        public bool HasNegResponse()
        {
            return GetNegResponse() != null;
        }

        public VNegResponse GetNegResponse()
        {
            return Target<VNegResponse>();
        }
    }

    public class VPosResponseLinkCollection : List<VPosResponseLink>
    {
        internal VPosResponseLinkCollection(IEnumerable<VPosResponseLink> items) : base(items)
        {
        }
    }

    public class VNegResponseLinkCollection : List<VNegResponseLink>
    {
        internal VNegResponseLinkCollection(IEnumerable<VNegResponseLink> items) : base(items)
        {
        }
    }

    [OdxElement("COMPARAM")]
    public class VComparam : VQualified
    {
    }

    [OdxElement("COMPARAM-REF")]
    public class VComparamRef : VOdxlink
    {
        public bool HasComparam()
        {
            return GetComparam() != null;
        }

        public VComparam GetComparam()
        {
            return Target<VComparam>();
        }

        public bool HasProtocolSnref()
        {
            return Has("PROTOCOL-SNREF");
        }

        public VProtocolLink GetProtocolSnref()
        {
            return Get<VProtocolLink>("PROTOCOL-SNREF");
        }
    }

    /// <summary>The COMPARAM-REFS element and its COMPARAM-REFs.</summary>
    [OdxElement("COMPARAM-REFS")]
    public class VComparamRefCollection : VOdxElement, IEnumerable<VComparamRef>
    {
        public VComparamRef this[int index]
        {
            get { return Items<VComparamRef>()[index]; }
        }

        public int Count()
        {
            return Items<VComparamRef>().Count;
        }

        public IEnumerator<VComparamRef> GetEnumerator()
        {
            return Items<VComparamRef>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    [OdxElement("COMPARAM-SPEC-REF")]
    public class VComparamSpecLink : VOdxlink
    {
        public bool HasComparamSpec()
        {
            return GetComparamSpec() != null;
        }

        public VComparamSpec GetComparamSpec()
        {
            return Target<VComparamSpec>();
        }
    }

    /// <summary>
    /// A PROTOCOL-SNREF, or the PROTOCOL-REF of a LOGICAL-LINK. HasProtocol(...) resolves it and keeps the
    /// target for GetProtocol().
    /// </summary>
    [OdxElement("PROTOCOL-SNREF")]
    [OdxElement("PROTOCOL-REF", null, "LOGICAL-LINK")]
    public class VProtocolLink : VOdxlink
    {
        private bool searched;
        private VProtocol protocol;

        /// <summary>Resolves an ODX-LINK by ID, an SNREF among the PROTOCOLs of all loaded files.</summary>
        public bool HasProtocol()
        {
            return HasProtocol(null);
        }

        /// <summary>Resolves an ODX-LINK by ID, an SNREF among the PROTOCOLs under the root element, then of all loaded files.</summary>
        public bool HasProtocol(VOdxElement rootElement)
        {
            protocol = Target<VProtocol>(rootElement == null ? Model.AllElements() : rootElement.Descendants().Concat(Model.AllElements()));
            searched = true;
            return protocol != null;
        }

        public VProtocol GetProtocol()
        {
            if (!searched)
            {
                HasProtocol(GetRootElement());
            }
            return protocol;
        }
    }

    public class VProtocolLinkCollection : VCollection<VProtocolLink>
    {
        internal VProtocolLinkCollection(IEnumerable<VProtocolLink> items) : base(items)
        {
        }
    }

    /// <summary>What an OUT-PARAM-IF-SNREF names: a PARAM of type VALUE or an OUTPUT-PARAM.</summary>
    public interface IOutParamIf
    {
        bool IsValue();

        bool IsOutputParam();

        VValue GetAsValue();

        VOutputParam GetAsOutputParam();
    }

    [OdxElement("OUTPUT-PARAM")]
    public class VOutputParam : VQualified, IOutParamIf
    {
        public bool IsValue()
        {
            return false;
        }

        public bool IsOutputParam()
        {
            return true;
        }

        public VValue GetAsValue()
        {
            return null;
        }

        public VOutputParam GetAsOutputParam()
        {
            return this;
        }

        public VDopBaseRef GetDopBaseRef()
        {
            return Get<VDopBaseRef>("DOP-BASE-REF");
        }
    }

    /// <summary>
    /// A reference to an OUT-PARAM-IF. HasOutparamif(layer, diagComm) resolves it for a DIAG-COMM and keeps the
    /// target for GetOutparamif().
    /// </summary>
    public class VOutParamIfLink : VOdxlink
    {
        private IOutParamIf outParamIf;

        public bool IsOutParamIfSnref()
        {
            return this is VOutParamIfSnref && IsSnref();
        }

        public VOutParamIfSnref GetAsOutParamIfSnref()
        {
            return this as VOutParamIfSnref;
        }

        /// <summary>
        /// Resolves the SHORT-NAME among the VALUE PARAMs of the POS-RESPONSEs of a DIAG-SERVICE (first the
        /// PARAMs of the responses, then those of the STRUCTUREs their VALUE PARAMs refer to; DOP-SNREFs are
        /// resolved in the layer), or among the OUTPUT-PARAMs of a SINGLE-ECU-JOB.
        /// </summary>
        public bool HasOutparamif(VDiagLayer layer, VDiagComm diagComm)
        {
            string shortName = GetSnrefShortName();
            outParamIf = null;
            VDiagService diagService = diagComm as VDiagService;
            VSingleEcuJob singleEcuJob = diagComm as VSingleEcuJob;
            if (shortName != null && diagService != null)
            {
                IEnumerable<VParam> responseParams = diagService.PosResponseLinkCollection().Select(link => link.GetPosResponse())
                    .Where(response => response != null).SelectMany(response => response.ParamCollection());
                outParamIf = VParam.FindByShortName<VValue>(responseParams, shortName, layer ?? diagComm.GetLayer());
            }
            else if (shortName != null && singleEcuJob != null)
            {
                outParamIf = singleEcuJob.OutputParamCollection().FirstOrDefault(outputParam => outputParam.GetShortName() == shortName);
            }
            return outParamIf != null;
        }

        /// <summary>The target found by the last HasOutparamif(...), or null.</summary>
        public IOutParamIf GetOutparamif()
        {
            return outParamIf;
        }
    }

    [OdxElement("OUT-PARAM-IF-SNREF")]
    public class VOutParamIfSnref : VOutParamIfLink
    {
    }

    [OdxElement("IN-PARAM-IF-SNREF")]
    public class VInParamIfLink : VOdxlink
    {
    }

    /// <summary>The IN-PARAM-IF-SNREF | OUT-PARAM-IF-SNREF choice of a COMM-RELATION.</summary>
    public class VInParamIfSnrefOutParamIfSnrefChoice
    {
        private readonly VOdxlink link;

        internal VInParamIfSnrefOutParamIfSnrefChoice(VOdxlink link)
        {
            this.link = link;
        }

        public bool IsInParamIfSnref()
        {
            return link is VInParamIfLink;
        }

        public bool IsOutParamIfSnref()
        {
            return link is VOutParamIfLink;
        }

        public VInParamIfLink GetAsInParamIfSnref()
        {
            return link as VInParamIfLink;
        }

        public VOutParamIfLink GetAsOutParamIfSnref()
        {
            return link as VOutParamIfLink;
        }
    }

    [OdxElement("COMM-RELATION")]
    public class VCommRelation : VOdxElement
    {
        /// <summary>The DIAG-COMM-REF or DIAG-COMM-SNREF, or null.</summary>
        public VDiagCommLink GetDiagCommLink()
        {
            return Get<VDiagCommLink>("DIAG-COMM-REF") ?? Get<VDiagCommLink>("DIAG-COMM-SNREF");
        }

        public bool HasInParamIfSnrefOutParamIfSnrefChoice()
        {
            return Has("IN-PARAM-IF-SNREF") || Has("OUT-PARAM-IF-SNREF");
        }

        public VInParamIfSnrefOutParamIfSnrefChoice GetInParamIfSnrefOutParamIfSnrefChoice()
        {
            VOdxlink link = (VOdxlink)Get<VInParamIfLink>("IN-PARAM-IF-SNREF") ?? Get<VOutParamIfLink>("OUT-PARAM-IF-SNREF");
            return link == null ? null : new VInParamIfSnrefOutParamIfSnrefChoice(link);
        }
    }

    public class VCommRelationCollection : List<VCommRelation>
    {
        internal VCommRelationCollection(IEnumerable<VCommRelation> items) : base(items)
        {
        }
    }

    [OdxElement("DIAG-VARIABLE")]
    public class VDiagVariable : VQualified
    {
        public VCommRelationCollection CommRelationCollection()
        {
            return new VCommRelationCollection(Items<VCommRelation>("COMM-RELATIONS"));
        }
    }

    [OdxElement("PROG-CODE")]
    public class VProgCode : VOdxElement
    {
        /// <summary>The SYNTAX text; empty when absent.</summary>
        public string GetSyntax()
        {
            return Text("SYNTAX") ?? string.Empty;
        }

        public bool HasEntrypoint()
        {
            return Has("ENTRYPOINT");
        }

        public string GetEntrypoint()
        {
            return Text("ENTRYPOINT");
        }
    }

    public class VProgCodeCollection : VCollection<VProgCode>
    {
        internal VProgCodeCollection(IEnumerable<VProgCode> items) : base(items)
        {
        }
    }

    [OdxElement("MULTIPLE-ECU-JOB")]
    public class VMultipleEcuJob : VQualified
    {
        public VProgCodeCollection ProgCodeCollection()
        {
            return new VProgCodeCollection(Items<VProgCode>("PROG-CODES"));
        }
    }

    /// <summary>The MULTIPLE-ECU-JOB-REF | DIAG-COMM-REF choice of a MATCHING-COMPONENT.</summary>
    public interface IMultipleEcuJobRefDiagCommRefChoice
    {
        bool IsDiagCommRef();

        /// <summary>The DIAG-COMM-REF, null when the choice is a MULTIPLE-ECU-JOB-REF.</summary>
        VDiagCommRef GetAsDiagCommRef();
    }

    /// <summary>The choice as the MATCHING-COMPONENT holds it: its DIAG-COMM-REF or MULTIPLE-ECU-JOB-REF element.</summary>
    internal class VMultipleEcuJobRefDiagCommRefChoice : IMultipleEcuJobRefDiagCommRefChoice
    {
        private readonly VOdxElement reference;

        internal VMultipleEcuJobRefDiagCommRefChoice(VOdxElement reference)
        {
            this.reference = reference;
        }

        public bool IsDiagCommRef()
        {
            return reference is VDiagCommRef;
        }

        public VDiagCommRef GetAsDiagCommRef()
        {
            return reference as VDiagCommRef;
        }
    }

    [OdxElement("MATCHING-COMPONENT")]
    public class VMatchingComponent : VOdxElement
    {
        public bool HasMultipleEcuJobRefDiagCommRefChoice()
        {
            return Has("MULTIPLE-ECU-JOB-REF") || Has("DIAG-COMM-REF");
        }

        /// <summary>The MULTIPLE-ECU-JOB-REF or DIAG-COMM-REF; null when there is neither.</summary>
        public IMultipleEcuJobRefDiagCommRefChoice GetMultipleEcuJobRefDiagCommRefChoice()
        {
            VOdxElement reference = Get<VOdxElement>("DIAG-COMM-REF") ?? Get<VOdxElement>("MULTIPLE-ECU-JOB-REF");
            return reference == null ? null : new VMultipleEcuJobRefDiagCommRefChoice(reference);
        }

        public bool HasOutParamIfSnref()
        {
            return Has("OUT-PARAM-IF-SNREF");
        }

        public VOutParamIfLink GetOutParamIfSnref()
        {
            return Get<VOutParamIfLink>("OUT-PARAM-IF-SNREF");
        }
    }

    [OdxElement("MATCHING-PARAMETER")]
    public class VMatchingParameter : VOdxElement
    {
        public bool HasDiagCommSnref()
        {
            return Has("DIAG-COMM-SNREF");
        }

        public VDiagCommLink GetDiagCommSnref()
        {
            return Get<VDiagCommLink>("DIAG-COMM-SNREF");
        }

        public bool HasOutParamIfSnref()
        {
            return Has("OUT-PARAM-IF-SNREF");
        }

        public VOutParamIfLink GetOutParamIfSnref()
        {
            return Get<VOutParamIfLink>("OUT-PARAM-IF-SNREF");
        }
    }

    [OdxElement("DYN-DEFINED-SPEC")]
    public class VDynDefinedSpec : VOdxElement
    {
        public bool HasDynIdDefModeInfoCollection()
        {
            return HasItems("DYN-ID-DEF-MODE-INFOS");
        }

        public List<VDynIdDefModeInfo> DynIdDefModeInfoCollection()
        {
            return Items<VDynIdDefModeInfo>("DYN-ID-DEF-MODE-INFOS");
        }
    }

    [OdxElement("DYN-ID-DEF-MODE-INFO")]
    public class VDynIdDefModeInfo : VOdxElement
    {
        public string GetDefMode()
        {
            return Text("DEF-MODE");
        }

        /// <summary>The CLEAR-DYN-DEF-MESSAGE-REF (or -SNREF), or null.</summary>
        public VDiagCommLink GetClearDynDefMessageRef()
        {
            return Get<VDiagCommLink>("CLEAR-DYN-DEF-MESSAGE-REF") ?? Get<VDiagCommLink>("CLEAR-DYN-DEF-MESSAGE-SNREF");
        }

        /// <summary>The READ-DYN-DEF-MESSAGE-REF (or -SNREF), or null.</summary>
        public VDiagCommLink GetReadDynDefMessageRef()
        {
            return Get<VDiagCommLink>("READ-DYN-DEF-MESSAGE-REF") ?? Get<VDiagCommLink>("READ-DYN-DEF-MESSAGE-SNREF");
        }

        /// <summary>The DYN-DEF-MESSAGE-REF (or -SNREF), or null.</summary>
        public VDiagCommLink GetDynDefMessageRef()
        {
            return Get<VDiagCommLink>("DYN-DEF-MESSAGE-REF") ?? Get<VDiagCommLink>("DYN-DEF-MESSAGE-SNREF");
        }

        public bool HasTableLinkCollection()
        {
            return TableLinkCollection().Count > 0;
        }

        /// <summary>The SELECTION-TABLE-REFs.</summary>
        public List<VTableLink> TableLinkCollection()
        {
            return Items<VTableLink>("SELECTION-TABLE-REFS");
        }
    }

    /// <summary>A SELECTION-TABLE-REF (or -SNREF) of a DYN-ID-DEF-MODE-INFO: a reference to a TABLE.</summary>
    [OdxElement("SELECTION-TABLE-REF")]
    [OdxElement("SELECTION-TABLE-SNREF")]
    internal class VSelectionTableLink : VTableLink
    {
    }
}
