/*
 * Checks that each COMPARAM-REF of a DIAG-COMM points to a COMPARAM whose COMPARAM-SPEC is
 * referenced by one of the PROTOCOLs the DIAG-COMM supports. Apply takes the DIAG-COMM either
 * straight from the focus node or, for a DIAG-COMM-REF, through GetDiagCommFromDiagCommRef, and
 * then walks its COMPARAM-REFs. For each resolved COMPARAM it picks the candidate protocols: the
 * PROTOCOL-SNREF targets when any exist (CheckSnrefToProtocol), otherwise the PROTOCOL layers in
 * the layer's data pool view (CheckLayerHierarchy). Both paths compare specs through
 * IsProtocolReferencingComparamSpec and publish one issue for each failing COMPARAM-REF.
 */
using System;
using System.Collections.Generic;

using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    class Asam004 : ODX201Rules.Rule
    {
        internal Asam004() : base("Asam004", IssueLevel.ERROR, "Invalid COMPARAM-REF element",
            "The PROTOCOLS that are supported by the DIAG-COMM are determined as follows:" +
            " If at least one PROTOCOL-SNREF exists then the referenced PROTOCOLS are supported." +
            " If no PROTOCOL-SNREF exists then all PROTOCOLS within the layer hierarchy of the" +
            " layer that contains the DIAG-COMM are supported. Every COMPARAM-REF at the DIAG-COMM" +
            " must refer to at least one of the COMPARAMS in the COMPARAM-SPECS that are referenced by the supported PROTOCOLS. ",
            "DIAG-COMM's COMPARAM-REF cannot be evaluated properly", 
            "Correct DIAG-COMM's COMPARAM-REF or change supported PROTOCOL")
        {
        }

        /// <summary>
        /// Implementation of ASAM rule "dc1":
        /// </summary>
        public override void Apply(Context context)
        {
            context.Publisher.OnRule(this);

            VOdxElement odxElement = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(this.Id + " @" + odxElement.GetXPath(VXPathType.FILE_XPATH));

            // The containing layer comes from the element context. Without a layer, no protocol
            // set can be worked out, so the element is skipped with no issue.
            VDiagLayer parentLayer = context.ElementContext.DiagLayer;

            if (null == parentLayer)
                return;

            // The two casts match the registered tags: a node that is itself a DIAG-COMM, or a
            // link that points to one.
            VDiagCommLink diagCommLink =  context.FocusOdxNode as VDiagCommLink;
            VDiagComm diagComm = context.FocusOdxNode as VDiagComm;
            if (null != diagComm)
            {
                // DIAG-COMMs defined inside ECU-SHARED-DATA are not checked where they are
                // defined. They are reached only through a DIAG-COMM-REF from a layer that links
                // their ECU-SHARED-DATA, as handled below.
                if (null != (parentLayer as VEcuSharedData))
                    return;
            }
            else if (null != diagCommLink)
            {
                VEcuSharedDataLink matchingEcuSharedDataLink;
                // A referenced DIAG-COMM is checked against the referencing layer's protocols, and
                // only when it lies in an ECU-SHARED-DATA that this layer links. References to
                // DIAG-COMMs anywhere else end here.
                GetDiagCommFromDiagCommRef(parentLayer, diagCommLink, out diagComm, out matchingEcuSharedDataLink);

                if ((null == diagComm) || (null == matchingEcuSharedDataLink))
                    return;
            }

            if (null == diagComm)
                return;

            if (false == diagComm.HasComparamRefCollection())
                return;

            foreach (VComparamRef comparamRef in diagComm.ComparamRefCollection())
            {
                // COMPARAM-REFs whose target cannot be resolved are skipped without an issue.
                if (false == comparamRef.HasComparam())
                    continue;

                VComparam comparam = comparamRef.GetComparam();

                // Only COMPARAMs whose category resolves to a COMPARAM-SPEC are compared; any
                // other result skips this reference.
                VComparamSpec comparamSpec = VOdxLinkUtil.GetCategory(comparam) as VComparamSpec;
                if (null == comparamSpec)
                    continue;

                bool ruleFulfilled = false;

                // Any PROTOCOL-SNREF limits the supported protocols to those it references. With
                // none, every protocol visible from the layer counts.
                if (diagComm.HasProtocolLinkCollection())
                {
                    CheckSnrefToProtocol(diagComm, ruleFulfilled, comparamSpec, comparam, context);
                }
                else
                {
                    CheckLayerHierarchy(parentLayer, ruleFulfilled, comparam, comparamSpec, diagComm, context);
                }
            }
        }

        private void CheckSnrefToProtocol(VDiagComm diagComm, bool ruleFulfilled, VComparamSpec comparamSpec, VComparam comparam, Context context)
        {
            foreach (VProtocolLink protocolLink in diagComm.ProtocolLinkCollection())
            {
                // Links whose protocol cannot be resolved from the document root are skipped and
                // count as not matching. If no link resolves, the issue below is raised.
                if (false == protocolLink.HasProtocol(protocolLink.GetRootElement()))
                    continue;

                VProtocol protocol = protocolLink.GetProtocol();

                // ruleFulfilled is a by-value parameter. Its result stays local to this method,
                // and the caller's variable stays false.
                ruleFulfilled = IsProtocolReferencingComparamSpec(protocol, comparamSpec);
                if (ruleFulfilled)
                    break;
            }

            // Still false here when no link matched, which includes an empty link collection.
            if (false == ruleFulfilled)
            {
                string issueDetails = String.Format("COMPARAM-REF references a COMPARAM '{0}' lying in a COMPARAM-SPEC '{1}' that is not referenced by the supported PROTOCOL(s).", comparam.GetShortName(), comparamSpec.GetShortName());
                Issue issue = new Issue(this.IssueLevel, this.Id, this.Message, this.Description, this.Implications, this.CorrectiveAction, issueDetails, diagComm.OdxFileInfo.FileName, diagComm.GetXPath(VXPathType.FILE_XPATH), diagComm, context.ElementContext);

                context.Publisher.OnIssue(issue);
            }
        }

        /// <summary>
        /// Returns true only when the protocol has a COMPARAM-SPEC-REF that resolves and the
        /// resolved spec Equals the given one. A protocol with no ref, or with a ref that does not
        /// resolve, counts as not supporting the spec.
        /// </summary>
        private static bool IsProtocolReferencingComparamSpec(VProtocol protocol, VComparamSpec comparamSpec)
        {
            if (false == protocol.HasComparamSpecRef())
                return false;

            if (false == protocol.GetComparamSpecRef().HasComparamSpec())
                return false;

            if (protocol.GetComparamSpecRef().GetComparamSpec().Equals(comparamSpec))
                return true;

            return false;
        }

        /// <summary>
        /// Both out values start as null and stay null on every early exit, so the caller treats
        /// null as "not applicable". The DIAG-COMM is set as soon as the reference resolves. The
        /// shared-data link is found only when that DIAG-COMM lies in an ECU-SHARED-DATA and the
        /// given layer is a hierarchy element that links that same container.
        /// </summary>
        private static void GetDiagCommFromDiagCommRef(VDiagLayer diagLayer, VDiagCommLink diagCommLink, out VDiagComm diagComm, out VEcuSharedDataLink matchingEcuSharedDataLink)
        {
            diagComm = null;
            matchingEcuSharedDataLink = null;

            if (false == diagCommLink.HasDiagComm())
                return;

            diagComm = diagCommLink.GetDiagComm();
            if (null == diagComm)
                    return;

            var odxFamilyOrBaseVariantEcusharedData = VOdxLinkUtil.GetLayer(diagComm) as VEcuSharedData;
            if (null == odxFamilyOrBaseVariantEcusharedData)
                return;

            var lHierarchyElement = diagLayer as VHierarchyElement;
            if (null == lHierarchyElement)
                return;

            // The delegate accepts only links that resolve to the ECU-SHARED-DATA containing the
            // referenced DIAG-COMM.
            matchingEcuSharedDataLink = lHierarchyElement.EcuSharedDataLinkCollection().Find
                (
                    delegate(VEcuSharedDataLink lEcuSharedDataLink)
                    {
                        return lEcuSharedDataLink.HasEcuSharedData()
                            && lEcuSharedDataLink.GetEcuSharedData().Equals(odxFamilyOrBaseVariantEcusharedData);
                    }
                );
        }

        private void CheckLayerHierarchy(VDiagLayer diagLayer, bool ruleFulfilled, VComparam comparam, VComparamSpec comparamSpec, VDiagComm diagComm, Context context)
        {
            // The view comes from a shared cache keyed by the layer. A null view ends the check
            // without publishing an issue.
            ODX201Access.IdrefDiagLayerDataPoolView dataPoolView = ODX201Access.IdrefDiagLayerDataPoolViewCache.Instance().GetIdrefDiagLayerDataPoolView(diagLayer);
            if (null == dataPoolView)
                return;

            // Entries map strings to layers. Only entries that are PROTOCOL layers are compared;
            // all other layers are skipped.
            foreach (KeyValuePair<string, VDiagLayer> kvp in dataPoolView)
            {
                VProtocol protocol = kvp.Value as VProtocol;
                if (null == protocol)
                    continue;

                ruleFulfilled = IsProtocolReferencingComparamSpec(protocol, comparamSpec);
                if (ruleFulfilled)
                    break;
            }

            if (false == ruleFulfilled)
            {
                string issueDetails = String.Format("COMPARAM-REF references a COMPARAM '{0}' lying in a COMPARAM-SPEC '{1}' that is not referenced by the supported PROTOCOL(s).", comparam.GetShortName(), comparamSpec.GetShortName());
                Issue issue = new Issue(this.IssueLevel, this.Id, this.Message, this.Description, this.Implications, this.CorrectiveAction, issueDetails, diagComm.OdxFileInfo.FileName, diagComm.GetXPath(VXPathType.FILE_XPATH), diagComm, context.ElementContext);

                context.Publisher.OnIssue(issue);
            }
        }

        public override void RegisterInConfiguration(Configuration configuration)
        {
            // Diag services and single ECU jobs are checked as DIAG-COMMs directly; DIAG-COMM-REF
            // nodes go through the reference path in Apply.
            configuration.Rules[VOdxTagEnum.ODX_DIAG_SERVICE].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_DIAG_COMM_REF].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_SINGLE_ECU_JOB].Add(this);
        }
    }
}
