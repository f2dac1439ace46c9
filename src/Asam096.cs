/*
 * Flags DIAG-SERVICEs and SINGLE-ECU-JOBs inside a PROTOCOL layer that carry PROTOCOL-SNREFs.
 * Apply acts on PROTOCOL nodes only and walks the layer's DIAG-COMM proxies. It unwraps each proxy
 * into its concrete type and publishes an issue for every one with a non-empty protocol link
 * collection.
 */
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    internal class Asam096 : Rule
    {
        /// <summary>
        /// The implications text is empty, so issues from this rule carry an empty implications
        /// field.
        /// </summary>
        internal Asam096()
            : base("Asam096", IssueLevel.STANDARD, "PROTOCOL: The PROTOCOL-SNREFS shall not exist at DIAG-COMMs within PROTOCOL-Layer.", "The PROTOCOL-SNREFS shall not exist at DIAG-COMMs within PROTOCOL-Layer ", "", "Delete the PROTOCOL-SNREFS at DIAG-COMMS.")
        {
        }

        public override void Apply(Context context)
        {
            context.Publisher.OnRule(this);

            VOdxElement focus = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(Id + " @" + focus.GetXPath(VXPathType.XPATH_STATE_DEPENDENT));

            // Focus nodes that are not protocols skip the whole block, and the method ends without
            // output.
            VProtocol protocol = context.FocusOdxNode as VProtocol;
            if (protocol != null)
            {
                foreach (IDiagCommProxy diagCommProxy in protocol.DiagCommProxyCollection())
                {
                    // A proxy that is neither a DIAG-SERVICE nor a SINGLE-ECU-JOB matches no
                    // branch and is not checked.
                    if (diagCommProxy.IsDiagService())
                    {
                        VDiagService diagService = diagCommProxy.GetAsDiagService();
                        // Both the presence test and a count above zero are required, so a
                        // collection that exists but is empty is not reported.
                        if (diagService.HasProtocolLinkCollection() && diagService.ProtocolLinkCollection().Count() > 0)
                        {                         
                            // The message names the PROTOCOL by its ID rather than the offending
                            // DIAG-COMM, so two offending services yield two issues with identical
                            // text.
                            string currentOn = string.Format("In the PROTOCOL '{0}' is a PROTOCOL-SNREF not allowed.", protocol.GetId());
                            var issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction,
                                                  currentOn, focus.OdxFileInfo.FileName, focus.GetXPath(VXPathType.XPATH_STATE_DEPENDENT),
                                                  focus, context.ElementContext);
                            context.Publisher.OnIssue(issue);
                        }
                    }
                    else if (diagCommProxy.IsSingleEcuJob())
                    {
                        VSingleEcuJob singleEcuJob = diagCommProxy.GetAsSingleEcuJob();
                        // This is the same test as for DIAG-SERVICEs, applied to the job's own
                        // protocol links.
                        if (singleEcuJob.HasProtocolLinkCollection() && singleEcuJob.ProtocolLinkCollection().Count() > 0)
                        {
                            string currentOn = string.Format("In the PROTOCOL '{0}' is a PROTOCOL-SNREF not allowed.", protocol.GetId());
                            var issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction,
                                                  currentOn, focus.OdxFileInfo.FileName, focus.GetXPath(VXPathType.XPATH_STATE_DEPENDENT),
                                                  focus, context.ElementContext);
                            context.Publisher.OnIssue(issue);
                        }
                    }
                }
            }
        }

        public override void RegisterInConfiguration(Configuration configuration)
        {
            configuration.Rules[VOdxTagEnum.PROTOCOL].Add(this);
        }
    }
}
