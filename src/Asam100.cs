/*
 * Checks that a MATCHING-PARAMETER's DIAG-COMM SNREF points to a DIAG-COMM whose DIAGNOSTIC-CLASS
 * is VARIANTIDENTIFICATION. Apply resolves the short-name reference within the diag layer of the
 * element context. It publishes one issue when the class differs.
 */
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    internal class Asam100 : Rule
    {
        internal Asam100()
            : base("Asam100", IssueLevel.STANDARD, "Invalid DIAG-COMM referenced by MATCHING-PARAMETER", "The DIAGNOSTIC-CLASS of a DIAG-COMM referenced by MATCHING-PARAMETER must be 'VARIANTIDENTIFICATION'.", "DIAG-COMM referenced by MATCHING-PARAMETER cannot be evaluated properly", "Correct referenced DIAG-COMM respective the DIAG-COMM's DIAGNOSTIC-CLASS")
        {
        }

        public override void Apply(Context context)
        {
            context.Publisher.OnRule(this);

            VOdxElement focus = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(Id + " @" + focus.GetXPath(VXPathType.XPATH_STATE_DEPENDENT));

            VMatchingParameter matchingParameter = context.FocusOdxNode as VMatchingParameter;
            if (matchingParameter == null)
            {
                return; // nothing to do
            }

            // A missing SNREF, a missing diag layer or an SNREF that does not resolve in that
            // layer each end the check without an issue, since only a resolved DIAG-COMM can be
            // judged.
            if (!matchingParameter.HasDiagCommSnref())
            {
                return;
            }

            VDiagLayer diagLayer = context.ElementContext.DiagLayer;
            if (diagLayer == null)
            {
                return;
            }

            // The reference is resolved against the current diag layer, and GetDiagComm is called
            // only after this test succeeds.
            if (!matchingParameter.GetDiagCommSnref().HasDiagComm(diagLayer))
            {
                return;
            }

            VDiagComm diagComm = matchingParameter.GetDiagCommSnref().GetDiagComm();
            VDiagComm.VDiagClassType diagClassType = diagComm.GetDiagnosticClass();
            // At most one issue is possible per MATCHING-PARAMETER.
            if (!diagClassType.Equals(VDiagComm.VDiagClassType.VARIANTIDENTIFICATION))
            {
                // The message shows the actual class, in VEnumMapper's string form, next to the
                // required value.
                string currentOn = string.Format("DIAGNOSTIC-CLASS of referenced DIAG-COMM '{0}' is '{1}' instead of 'VARIANTIDENTIFICATION'", diagComm.GetShortName(), VEnumMapper.Instance().GetDiagClassTypeStr(diagComm.GetDiagnosticClass()));
                var issue = new Issue(IssueLevel.STANDARD, Id, Message, Description, Implications, CorrectiveAction,
                                      currentOn, focus.OdxFileInfo.FileName, focus.GetXPath(VXPathType.XPATH_STATE_DEPENDENT),
                                      focus, context.ElementContext);
                context.Publisher.OnIssue(issue);
            }
        }

        public override void RegisterInConfiguration(Configuration configuration)
        {
            configuration.Rules[VOdxTagEnum.MATCHING_PARAMETER].Add(this);
        }
    }
}
