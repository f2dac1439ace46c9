// Stand-in for the model helper library (Vector.ODX201Access): traversers over the PARAMs of a PDU and the DOPs, STRUCTUREs and TABLEs they reach.
using System;
using System.Collections.Generic;
using System.Linq;

using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201Access
{
    /// <summary>Collects the LENGTH-KEY PARAMs of a PDU and the DOPs with a PARAM-LENGTH-INFO-TYPE it uses.</summary>
    public class LengthKeyDopAndParamTraverser
    {
        private readonly PduWalker walker;

        public LengthKeyDopAndParamTraverser(VDiagLayer layer)
        {
            DopParamLengthInfoList = new List<VDataObjectProp>();
            LengthKeyList = new List<VLengthKey>();
            walker = new PduWalker(layer);
            walker.ParamVisited = (param, position) =>
            {
                VLengthKey lengthKey = param as VLengthKey;
                if (lengthKey != null && !LengthKeyList.Contains(lengthKey))
                {
                    LengthKeyList.Add(lengthKey);
                }
            };
            walker.DopVisited = (dop, position) =>
            {
                VDataObjectProp dataObjectProp = dop as VDataObjectProp;
                if (dataObjectProp != null && dataObjectProp.GetDiagCodedType() is VParamLengthInfoType && !DopParamLengthInfoList.Contains(dataObjectProp))
                {
                    DopParamLengthInfoList.Add(dataObjectProp);
                }
            };
        }

        /// <summary>DOPs with a PARAM-LENGTH-INFO-TYPE, in the order they are reached.</summary>
        public List<VDataObjectProp> DopParamLengthInfoList { get; private set; }

        public List<VLengthKey> LengthKeyList { get; private set; }

        /// <summary>Walks a PDU (or a PARAM, or a DOP) and what its PARAMs reference.</summary>
        public void DispatchOdxElement(VOdxElement element)
        {
            walker.Walk(element, PduWalker.KindOf(element));
        }
    }

    /// <summary>Finds the TABLE-KEYs reached from a PARAM of a response that do not reference a TABLE.</summary>
    public class FindTableKeyInParamTraverser
    {
        private readonly PduWalker walker;
        private readonly PduWalker.PduKind kind;
        private readonly List<VTableKey> invalidTableKeys = new List<VTableKey>();

        public FindTableKeyInParamTraverser(VResponse response, VDiagLayer diagLayer)
        {
            kind = PduWalker.KindOf(response);
            walker = new PduWalker(diagLayer);
            walker.ParamVisited = (param, position) =>
            {
                VTableKey tableKey = param as VTableKey;
                if (tableKey != null && !invalidTableKeys.Contains(tableKey) && PduWalker.TableOf(tableKey, diagLayer) == null)
                {
                    invalidTableKeys.Add(tableKey);
                }
            };
        }

        /// <summary>TABLE-KEYs whose TABLE-REF/TABLE-SNREF is missing (e.g. a TABLE-ROW-REF instead) or does not lead to a TABLE.</summary>
        public IEnumerable<VTableKey> InvalidTableKeys
        {
            get { return invalidTableKeys; }
        }

        public void DispatchOdxElement(VOdxElement element)
        {
            walker.Walk(element, kind);
        }
    }

    /// <summary>
    /// Checks the PARAMs of a REQUEST, POS-RESPONSE, NEG-RESPONSE or COMPLEX-DOP, and of the STRUCTUREs, FIELDs,
    /// MUX cases, ENV-DATAs and TABLE-ROWs they reach, against the positioning of PARAM and DOP types:
    /// MATCHING-REQUEST-PARAM and DYNAMIC only in responses, NRC-CONST only in negative responses; PHYS-CONST,
    /// LENGTH-KEY and SYSTEM reference a DATA-OBJECT-PROP only; no PARAM references an ENV-DATA directly, an
    /// END-OF-PDU-FIELD below the top level of a PDU, or an ENV-DATA-DESC in a request. Where a COMPLEX-DOP is
    /// checked on its own, the kind of PDU is unknown and only the rules that hold everywhere apply.
    /// </summary>
    public class FindInvalidParamInRequestResponseTraverser
    {
        private readonly VQualified container;
        private readonly PduWalker walker;

        public FindInvalidParamInRequestResponseTraverser(VQualified container, VDiagLayer layer)
        {
            this.container = container;
            NotAllowedParamTypes = new Dictionary<VParam, VTableRow>();
            NotAllowedReferenceTargets = new Dictionary<VParam, Tuple<string, string>>();
            walker = new PduWalker(layer);
            walker.ParamVisited = (param, position) =>
            {
                if (!PduWalker.ParamTypeIsAllowed(param.GetOdxTag(), position.Kind))
                {
                    NotAllowedParamTypes[param] = position.Row;
                }
            };
            walker.ReferenceVisited = (param, target, position) =>
            {
                if (!ReferenceIsAllowed(param.GetOdxTag(), target, position))
                {
                    NotAllowedReferenceTargets[param] = Tuple.Create(VOdxTagEnumMapper.EnumToChar(param.GetOdxTag()), VOdxTagEnumMapper.EnumToChar(target.GetOdxTag()));
                }
            };
        }

        /// <summary>Each PARAM of a type not allowed where it is, with the TABLE-ROW it was reached through (or null).</summary>
        public Dictionary<VParam, VTableRow> NotAllowedParamTypes { get; private set; }

        /// <summary>Each PARAM referencing a kind of DOP it may not reference: (PARAM type, element name of the target), as tag texts.</summary>
        public Dictionary<VParam, Tuple<string, string>> NotAllowedReferenceTargets { get; private set; }

        public void Start()
        {
            if (container != null)
            {
                walker.Walk(container, PduWalker.KindOf(container));
            }
        }

        private static bool ReferenceIsAllowed(VOdxTagEnum paramType, VDopBase target, PduWalker.Position position)
        {
            switch (paramType)
            {
                case VOdxTagEnum.PHYS_CONST:
                case VOdxTagEnum.LENGTH_KEY:
                case VOdxTagEnum.SYSTEM:
                    return target is VDataObjectProp;
            }
            if (target is VEnvData)
            {
                return false;
            }
            if (target is VEndOfPduField)
            {
                return !position.Nested;
            }
            return !(target is VEnvDataDesc) || position.Kind != PduWalker.PduKind.Request;
        }
    }

    /// <summary>Finds MATCHING-REQUEST-PARAMs and DYNAMIC PARAMs in a request: at a PARAM and in what it references.</summary>
    public class FindInvalidParamInRequestTraverser201
    {
        private readonly PduWalker walker;
        private readonly PduWalker.PduKind kind;

        public FindInvalidParamInRequestTraverser201(VRequest request, VDiagLayer layer, bool isRequest)
        {
            kind = isRequest ? PduWalker.PduKind.Request : PduWalker.PduKind.Unknown;
            NotAllowedParamTypes = new Dictionary<VParam, string>();
            walker = new PduWalker(layer);
            walker.ParamVisited = (param, position) =>
            {
                VOdxTagEnum paramType = param.GetOdxTag();
                if (position.Kind == PduWalker.PduKind.Request && (paramType == VOdxTagEnum.MATCHING_REQUEST_PARAM || paramType == VOdxTagEnum.DYNAMIC))
                {
                    NotAllowedParamTypes[param] = VOdxTagEnumMapper.EnumToChar(paramType);
                }
            };
        }

        /// <summary>Each offending PARAM with its type (the tag text of its xsi:type).</summary>
        public Dictionary<VParam, string> NotAllowedParamTypes { get; private set; }

        public void DispatchOdxElement(VOdxElement element)
        {
            walker.Walk(element, kind);
        }
    }

    /// <summary>
    /// Walks PARAMs and what they reference: DOPs (DOP-REF/DOP-SNREF), the PARAMs of STRUCTUREs and ENV-DATAs, the
    /// structures of FIELDs, MUX cases and ENV-DATA-DESCs, and the TABLE-ROWs of the TABLE of a TABLE-KEY. Each
    /// DOP and TABLE is entered once.
    /// </summary>
    internal class PduWalker
    {
        internal enum PduKind
        {
            Unknown,
            Request,
            PosResponse,
            NegResponse
        }

        /// <summary>Where a PARAM is: in which kind of PDU, below its top level or not, and in which TABLE-ROW.</summary>
        internal class Position
        {
            internal Position(PduKind kind, bool nested, VTableRow row)
            {
                Kind = kind;
                Nested = nested;
                Row = row;
            }

            internal PduKind Kind { get; private set; }

            internal bool Nested { get; private set; }

            internal VTableRow Row { get; private set; }
        }

        private readonly VDiagLayer layer;
        private readonly HashSet<VOdxElement> entered = new HashSet<VOdxElement>();

        internal PduWalker(VDiagLayer layer)
        {
            this.layer = layer;
        }

        internal Action<VParam, Position> ParamVisited { get; set; }

        /// <summary>A PARAM's DOP-REF/DOP-SNREF that resolved, with its target.</summary>
        internal Action<VParam, VDopBase, Position> ReferenceVisited { get; set; }

        /// <summary>Every DOP reached (by PARAMs, TABLE KEY-DOPs and TABLE-ROWs), once.</summary>
        internal Action<VDopBase, Position> DopVisited { get; set; }

        internal static PduKind KindOf(VOdxElement element)
        {
            if (element is VRequest)
            {
                return PduKind.Request;
            }
            if (element is VPosResponse)
            {
                return PduKind.PosResponse;
            }
            return element is VNegResponse || element is VGlobalNegResponse ? PduKind.NegResponse : PduKind.Unknown;
        }

        /// <summary>MATCHING-REQUEST-PARAM and DYNAMIC only in responses, NRC-CONST only in negative responses.</summary>
        internal static bool ParamTypeIsAllowed(VOdxTagEnum paramType, PduKind kind)
        {
            switch (paramType)
            {
                case VOdxTagEnum.MATCHING_REQUEST_PARAM:
                case VOdxTagEnum.DYNAMIC:
                    return kind != PduKind.Request;
                case VOdxTagEnum.NRC_CONST:
                    return kind != PduKind.Request && kind != PduKind.PosResponse;
                default:
                    return true;
            }
        }

        /// <summary>The TABLE a TABLE-KEY references through TABLE-REF or TABLE-SNREF, or null.</summary>
        internal static VTable TableOf(VParam tableKey, VDiagLayer layer)
        {
            return ModelNavigation.Resolve<VTable>(ModelNavigation.ChildLink(tableKey, "TABLE-REF", "TABLE-SNREF"), layer);
        }

        /// <summary>The TABLE-ROW a TABLE-KEY references through TABLE-ROW-REF or TABLE-ROW-SNREF, or null.</summary>
        internal static VTableRow TableRowOf(VParam tableKey, VDiagLayer layer)
        {
            return ModelNavigation.Resolve<VTableRow>(ModelNavigation.ChildLink(tableKey, "TABLE-ROW-REF", "TABLE-ROW-SNREF"), layer);
        }

        /// <summary>Walks a PDU's PARAMs, one PARAM, a DOP or a TABLE.</summary>
        internal void Walk(VOdxElement element, PduKind kind)
        {
            if (element == null)
            {
                return;
            }
            VParam param = element as VParam;
            if (param != null)
            {
                WalkParam(param, new Position(kind, false, null));
            }
            else if (element is VDopBase)
            {
                WalkDop((VDopBase)element, new Position(kind, false, null), false);
            }
            else if (element is VTable)
            {
                WalkTable((VTable)element, new Position(kind, false, null));
            }
            else
            {
                WalkParams(element, new Position(kind, false, null));
            }
        }

        private void WalkParams(VOdxElement owner, Position position)
        {
            foreach (VParam param in ModelNavigation.Params(owner))
            {
                WalkParam(param, position);
            }
        }

        private void WalkParam(VParam param, Position position)
        {
            if (ParamVisited != null)
            {
                ParamVisited(param, position);
            }
            VDopBase dop = ModelNavigation.Resolve<VDopBase>(param.DopLink(), layer);
            if (dop != null)
            {
                if (ReferenceVisited != null)
                {
                    ReferenceVisited(param, dop, position);
                }
                WalkDop(dop, position, true);
            }
            if (param is VTableKey)
            {
                VTable table = TableOf(param, layer);
                if (table != null)
                {
                    WalkTable(table, position);
                }
                WalkRow(TableRowOf(param, layer), position);
            }
        }

        /// <summary>Enters a DOP; its PARAMs lie one level below the PARAM that references it (nested).</summary>
        private void WalkDop(VDopBase dop, Position position, bool nested)
        {
            if (!entered.Add(dop))
            {
                return;
            }
            if (DopVisited != null)
            {
                DopVisited(dop, position);
            }
            Position inner = new Position(position.Kind, position.Nested || nested, position.Row);
            if (dop is VBasicStructure)
            {
                WalkParams(dop, new Position(position.Kind, true, position.Row));
            }
            else if (dop is VEnvDataDesc)
            {
                VEnvDataProxyCollection envDatas = ((VEnvDataDesc)dop).EnvDataProxyCollection();
                foreach (VEnvData envData in envDatas.OfType<VEnvData>())
                {
                    WalkTarget(envData, inner);
                }
                foreach (VEnvDataLink envDataRef in envDatas.OfType<VEnvDataLink>())
                {
                    WalkTarget(ModelNavigation.Resolve<VDopBase>(envDataRef, layer), inner);
                }
            }
            else if (dop is VComplexDop)
            {
                foreach (VDopBase target in ((VComplexDop)dop).InnerDops())
                {
                    WalkTarget(target, inner);
                }
            }
        }

        private void WalkTarget(VDopBase target, Position position)
        {
            if (target != null)
            {
                WalkDop(target, position, true);
            }
        }

        private void WalkTable(VTable table, Position position)
        {
            if (!entered.Add(table))
            {
                return;
            }
            WalkTarget(ModelNavigation.Resolve<VDopBase>(table.GetKeyDopRef(), layer), position);
            IEnumerable<IRowWrapper> rows = table.RowWrapperCollection();
            foreach (VTableRow row in rows.OfType<VTableRow>())
            {
                WalkRow(row, position);
            }
            foreach (VTableRowLink rowRef in rows.OfType<VTableRowLink>())
            {
                WalkRow(ModelNavigation.Resolve<VTableRow>(rowRef, layer), position);
            }
        }

        /// <summary>The STRUCTURE (or DOP) of a TABLE-ROW; its PARAMs are reported with the row.</summary>
        private void WalkRow(VTableRow row, Position position)
        {
            if (row == null)
            {
                return;
            }
            VDopBase target = ModelNavigation.Resolve<VDopBase>(ModelNavigation.ChildLink(row, "STRUCTURE-REF", "DATA-OBJECT-PROP-REF"), layer);
            if (target != null)
            {
                WalkDop(target, new Position(position.Kind, true, row), true);
            }
        }
    }
}
