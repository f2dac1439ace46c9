/*
 * Verifies that the three service links of a DYN-ID-DEF-MODE-INFO point to services of the
 * matching DIAGNOSTIC-CLASS: the clear link to CLEAR-DYN-DEF-MESSAGE, the read link to
 * READ-DYN-DEFINED-MESSAGE and the define link to DYN-DEF-MESSAGE. Apply casts the focus node,
 * resolves each link through LinkResolveHelper within the diagnostic layer held by the element
 * context, and compares the class of the resolved service. The three checks run in sequence and
 * independently of one another, reusing one variable for the resolved service. A single node can
 * therefore yield up to three issues, all located at the DYN-ID-DEF-MODE-INFO element.
 */
using Vector.ODX201Access;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    //! function:  A DDLID-DEF-MODE-INFO must reference services of DIAGNOSTIC-CLASS CLEAR-DYN-DEF-MESSAGE via odx-link CLEAR-DYN-DEF-MESSAGE-REF, and services of DIAGNOSTIC-CLASS READ-DYN-DEFINED-MESSAGE via odx-link READ-DYN-DEFINED-MESSAGE-REF, and services of DIAGNOSTIC-CLASS DYN-DEF-MESSAGE via odx-link DYN-DEF-MESSAGE-REF.
    //! message:   Invalid DDLID-DEF-MODE-INFO respective DYN-ID-DEF-MODE-INFO
    internal class Asam131
        : Rule
    {
        internal Asam131()
            : base("Asam131", IssueLevel.Error, "Invalid DDLID-DEF-MODE-INFO respective DYN-ID-DEF-MODE-INFO", @"A DDLID-DEF-MODE-INFO must reference services of DIAGNOSTIC-CLASS CLEAR-DYN-DEF-MESSAGE via odx-link CLEAR-DYN-DEF-MESSAGE-REF, and services of DIAGNOSTIC-CLASS READ-DYN-DEFINED-MESSAGE via odx-link READ-DYN-DEFINED-MESSAGE-REF, and services of DIAGNOSTIC-CLASS DYN-DEF-MESSAGE via odx-link DYN-DEF-MESSAGE-REF.", "DDLID-DEF-MODE-INFO cannot be evaluated properly", "Change referenced services to required DIAGNOSTIC-CLASS") { }

        public override void Apply(Context context)
        {
            context.Publisher.OnRule(this);

            VOdxElement element = context.FocusOdxNode;

            context.Publisher.OnDebugInfo(Id + " @" + element.GetXPath(VXPathType.OdxXPathId));
            VDynIdDefModeInfo dynIdDefModeInfo = context.FocusOdxNode as VDynIdDefModeInfo;

            if (dynIdDefModeInfo == null)
            {
                return;
            }

            // Check CLEAR-DYN-DEF-MESSAGE-REF
            VDiagComm resolvedDiagComm = LinkResolveHelper.GetDiagCommFromLink(dynIdDefModeInfo.GetClearDynDefMessageRef(), context.ElementContext.DiagLayer);
            // When resolution yields no service, this check is skipped, so an unresolvable
            // reference is not reported by this rule; only services that resolve are
            // class-checked.
            if (resolvedDiagComm != null)
            {
                // A service with no DIAGNOSTIC-CLASS at all counts as a mismatch, because the
                // first operand of || already reports before Equals is reached. For example, on
                // the clear link, a resolved service without a class and one with class
                // READ-DYN-DEFINED-MESSAGE both produce the issue.
                if (!resolvedDiagComm.HasDiagnosticClass() || !resolvedDiagComm.GetDiagnosticClass().Equals(VDiagComm.VDiagClassType.ClearDynDefMessage))
                {
                    // The message identifies the mode info by its DEF-MODE value rather than by a
                    // short name, and it names the offending service by its short name.
                    string specificMessage = string.Format(@"DYN-ID-DEF-MODE-INFO '{0}' references via CLEAR-DYN-DEF-MESSAGE-REF a service '{1}' not having DIAGNOSTIC-CLASS CLEAR-DYN-DEF-MESSAGE", dynIdDefModeInfo.GetDefMode(), resolvedDiagComm.GetShortName());
                    Issue issue = new Issue(IssueLevel,
                                            Id,
                                            Message,
                                            Description,
                                            Implications,
                                            CorrectiveAction,
                                            specificMessage,
                                            element.OdxFileInfo.FileName,
                                            element.GetXPath(VXPathType.OdxXPathId),
                                            element,
                                            context.ElementContext);
                    context.Publisher.OnIssue(issue);
                }
            }

            // Check READ-DYN-DEFINED-MESSAGE-REF
            resolvedDiagComm = LinkResolveHelper.GetDiagCommFromLink(dynIdDefModeInfo.GetReadDynDefMessageRef(), context.ElementContext.DiagLayer);
            // resolvedDiagComm has just been overwritten, so the result of the clear-link check
            // does not carry over and each link is judged on its own.
            if (resolvedDiagComm != null)
            {
                if (!resolvedDiagComm.HasDiagnosticClass() || !resolvedDiagComm.GetDiagnosticClass().Equals(VDiagComm.VDiagClassType.ReadDynDefinedMessage))
                {
                    string specificMessage = string.Format(@"DYN-ID-DEF-MODE-INFO '{0}' references via READ-DYN-DEFINED-MESSAGE-REF a service '{1}' not having DIAGNOSTIC-CLASS READ-DYN-DEFINED-MESSAGE",
                                                           dynIdDefModeInfo.GetDefMode(),
                                                           resolvedDiagComm.GetShortName());
                    Issue issue = new Issue(IssueLevel,
                                            Id,
                                            Message,
                                            Description,
                                            Implications,
                                            CorrectiveAction,
                                            specificMessage,
                                            element.OdxFileInfo.FileName,
                                            element.GetXPath(VXPathType.OdxXPathId),
                                            element,
                                            context.ElementContext);
                    context.Publisher.OnIssue(issue);
                }
            }

            // Check DYN-DEF-MESSAGE-REF
            resolvedDiagComm = LinkResolveHelper.GetDiagCommFromLink(dynIdDefModeInfo.GetDynDefMessageRef(), context.ElementContext.DiagLayer);
            if (resolvedDiagComm != null)
            {
                if (!resolvedDiagComm.HasDiagnosticClass() || !resolvedDiagComm.GetDiagnosticClass().Equals(VDiagComm.VDiagClassType.DynDefMessage))
                {
                    string specificMessage = string.Format(@"DYN-ID-DEF-MODE-INFO '{0}' references via DYN-DEF-MESSAGE-REF a service '{1}' not having DIAGNOSTIC-CLASS DYN-DEF-MESSAGE", dynIdDefModeInfo.GetDefMode(), resolvedDiagComm.GetShortName());
                    Issue issue = new Issue(IssueLevel,
                                            Id,
                                            Message,
                                            Description,
                                            Implications,
                                            CorrectiveAction,
                                            specificMessage,
                                            element.OdxFileInfo.FileName,
                                            element.GetXPath(VXPathType.OdxXPathId),
                                            element,
                                            context.ElementContext);
                    context.Publisher.OnIssue(issue);
                }
            }
        }

        /// <summary>
        /// Registered for ODX_DYNIDDEFMODEINFO elements; the DiagLayer from the element context
        /// that Apply passes with each link is the scope in which the links are resolved.
        /// </summary>
        public override void RegisterInConfiguration(Configuration configuration)
        {
            configuration.Rules[VOdxTagEnum.ODX_DYNIDDEFMODEINFO].Add(this);
        }
    }
}
