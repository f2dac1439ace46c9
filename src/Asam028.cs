/*
 * Checks each IDENT-DESC that sits inside an ECU-MEM-CONNECTOR and references both a DIAG-COMM and
 * an OUT-PARAM-IF by short name. Apply resolves the DIAG-COMM within the connector, then the layer
 * owning it, then the OUT-PARAM-IF within that layer and DIAG-COMM. For a DIAG-SERVICE it searches
 * each resolvable positive response for a VALUE parameter with the OUT-PARAM-IF short name and
 * publishes one warning for each response that lacks it. For a SINGLE-ECU-JOB it requires the
 * OUT-PARAM-IF to be an output parameter listed among the job's output params. A missing link
 * earlier in this chain makes Apply return without an issue.
 */
using System;
using Vector.ODXToolset.ODX201Model;
using Vector.ODX201Access;
using Vector.EffectiveODXChecker;
using Vector.ODX201Rules;

namespace Vector.ODX201AsamRuleSet
{
    class Asam028 : Rule
    {
        /// <summary>
        /// Passes identifier, warning level, message, description, implications and corrective
        /// action to Rule; Apply reuses these members when it builds each Issue.
        /// </summary>
        internal Asam028()
            : base("Asam028",
                   IssueLevel.Warning,
                   "Invalid IDENT-DESC",
                   "IDENT-DESC references a DIAG-COMM and a OUT-PARAM-IF via shortname"
                   + " reference. In case of a DIAG-SERVICE is referenced: The referenced parameter"
                   + " must exist in all positive responses of the DIAG-SERVICE. In case of a"
                   + " SINGLE-ECU-JOB is referenced: The OUT-PARAM must exist at the SINGLE-ECU-JOB.",
                   "IDENT-DESC cannot be evaluated properly",
                   "Correct referenced DIAG-SERVICE respective SINGLE-ECU-JOB.")
        { }

        public override void Apply(Context context)
        {
            // The rule and a debug line with the node's XPath are published before the type check,
            // so they appear for every node the rule is dispatched on, including ones it then
            // skips.
            context.Publisher.OnRule(this);

            VOdxElement odxElement = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(Id + " @" + odxElement.GetXPath(VXPathType.AsamPath));

            // Descend
            VIdentDesc identDesc = context.FocusOdxNode as VIdentDesc;
            if (identDesc == null)
            {
                return;
            }

            // The DIAG-COMM short name is resolved relative to this connector, so an IDENT-DESC
            // outside any ECU-MEM-CONNECTOR is not checked.
            VEcuMemConnector connector = ModelHelpers.GetParentElement(identDesc, VOdxTagEnum.ePDX_TAG_ECU_MEM_CONNECTOR) as VEcuMemConnector;
            if (connector == null)
            {
                return;
            }

            if (!identDesc.HasOutParamIfSnref())
            {
                return;
            }

            VOutParamIfLink opIfLink = identDesc.GetOutParamIfSnref();
            if (!opIfLink.IsOutParamIfSnref())
            {
                return;
            }
            // Only the short name text of the OUT-PARAM-IF reference is kept; the service branch
            // compares it against parameter short names, and every message prints it.
            String opIfWithShortName = opIfLink.GetAsOutParamIfSnref().GetLink().GetAsSnref().GetShortName();

            // If the DIAG-COMM reference is absent or does not resolve within the connector,
            // nothing is reported.
            if (identDesc.HasDiagCommSnref() && identDesc.GetDiagCommSnref().HasDiagComm(connector))
            {
                VDiagComm diagComm = identDesc.GetDiagCommSnref().GetDiagComm();
                VDiagLayer vDiagLayer = VOdxLinkUtil.GetLayer(diagComm);
                if (vDiagLayer == null)
                {
                    return;
                }

                IOutParamIf outParamIf = null;
                // Left null when the OUT-PARAM-IF cannot be resolved in the layer; the job branch
                // then reports it.
                if (opIfLink.HasOutparamif(vDiagLayer, diagComm))
                {
                    outParamIf = opIfLink.GetOutparamif();
                }

                // Check positive responses
                VDiagService diagService = diagComm as VDiagService;
                // Every positive response of a service is checked, also when the OUT-PARAM-IF
                // resolves in none of them.
                if (diagService != null)
                {
                    // Links whose positive response does not resolve are skipped without an issue.
                    // Example: a service with responses R1 holding VALUE 'Speed' and R2 without
                    // it, checked for 'Speed', yields one warning naming R2.
                    foreach (VPosResponseLink posResponseLink in diagService.PosResponseLinkCollection())
                    {
                        if (posResponseLink.HasPosResponse())
                        {
                            VPosResponse posResponse = posResponseLink.GetPosResponse();
                            bool found = false;
                            foreach (VParam param in posResponse.ParamCollection())
                            {
                                // Only VALUE parameters count, so a parameter of another kind with
                                // the same short name does not satisfy the check; String.Equals
                                // compares the names case-sensitively.
                                if ((param is VValue) && param.GetShortName().Equals(opIfWithShortName))
                                {
                                    found = true;
                                    break;
                                }
                            }
                            if (!found)
                            {
                                String description = String.Format(
                                    "Referenced parameter '{0}' does not exist in the positive response '{1}'",
                                    opIfWithShortName, posResponse.GetShortName());

                                Issue issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, description,
                                                        odxElement.OdxFileInfo.FileName, odxElement.GetXPath(VXPathType.AsamPath),
                                                        odxElement, context.ElementContext);
                                context.Publisher.OnIssue(issue);
                            }
                        }
                    }
                }
                else
                {
                    // A DIAG-COMM that is neither a service nor a single ECU job passes through
                    // this branch without any check.
                    VSingleEcuJob singleEcuJob = diagComm as VSingleEcuJob;
                    if (singleEcuJob != null)
                    {
                        // Covers both an OUT-PARAM-IF that did not resolve in the layer and one
                        // that resolved to something other than an output parameter; the early
                        // return keeps the membership scan below from using a null value.
                        if (outParamIf == null || !outParamIf.IsOutputParam())
                        {
                            String descriptionOpIf = String.Format(
                                            "Referenced parameter '{0}' does not exist at the SINGLE-ECU-JOB '{1}'",
                                            opIfWithShortName, singleEcuJob.GetShortName());

                            Issue issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, descriptionOpIf,
                                                    odxElement.OdxFileInfo.FileName, odxElement.GetXPath(VXPathType.AsamPath),
                                                    odxElement, context.ElementContext);
                            context.Publisher.OnIssue(issue);

                            return;
                        }
                        VOutputParam outputParam = outParamIf.GetAsOutputParam();
                        bool found = false;
                        // Membership is decided by Equals against each of the job's OUTPUT-PARAMs
                        // rather than by short name; a job with no output params always gets the
                        // issue.
                        foreach (VOutputParam singleEcuOutput in singleEcuJob.OutputParamCollection())
                        {
                            if (singleEcuOutput.Equals(outputParam.GetAsOutputParam()))
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            String description = String.Format(
                                "Referenced parameter '{0}' does not exist at the SINGLE-ECU-JOB '{1}'",
                                opIfWithShortName, singleEcuJob.GetShortName());

                            Issue issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, description,
                                                    odxElement.OdxFileInfo.FileName, odxElement.GetXPath(VXPathType.AsamPath),
                                                    odxElement, context.ElementContext);
                            context.Publisher.OnIssue(issue);
                        }
                    }
                }
            }
        }

        public override void RegisterInConfiguration(Configuration configuration)
        {
            // Registered only for IDENT-DESC tags, which matches the cast at the start of Apply.
            configuration.Rules[VOdxTagEnum.ePDX_TAG_IDENT_DESC].Add(this);
        }
    }

}
