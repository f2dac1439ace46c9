/*
 * Warns when a PROG-CODE whose SYNTAX is none of empty, JAVA or CLASS lacks a usable ENTRYPOINT.
 * Apply first filters on SYNTAX, then tells an absent ENTRYPOINT from an empty one. It publishes
 * an issue only when one of those two detail texts was set.
 */
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    class Asam006 : ODX201Rules.Rule
    {
        internal Asam006() : base("Asam006", IssueLevel.WARNING, "PROG-CODE/ENTRYPOINT is missing or empty while the PROG-CODE/SYNTAX does neither match 'JAVA' nor 'CLASS'",
            "For every PROG-CODE element the value of the SYNTAX sub-element is matched " +
            "against the strings 'JAVA' and 'CLASS'. If the value does not match one of " +
            "these strings then it will be checked if the ENTRYPOINT within the same PROG-CODE " +
            "exists.",
            "Possibly the PROG-CODE cannot be executed at runtime", "Specify PROG-CODE/ENTRYPOINT or set PROG-CODE/SYNTAX to 'JAVA' or 'CLASS'")
        {
        }

        /// <summary>
        /// Implementation of ASAM rule "entry point":
        /// </summary>
        public override void Apply(Context context)
        {
            context.Publisher.OnRule(this);

            VOdxElement odxElement = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(this.Id + " @" + odxElement.GetXPath(VXPathType.FILE_XPATH));

            VProgCode progCode = context.FocusOdxNode as VProgCode;

            if (null == progCode)
                return;

            string syntax = progCode.GetSyntax();

            // An empty SYNTAX is exempt, and JAR or any other value needs an entrypoint. For
            // example, SYNTAX 'JAR' with no ENTRYPOINT gives the "does not exist" issue, while
            // 'JAVA' is never checked.
            if ((syntax != string.Empty) && 
                (syntax != "JAVA") && 
                (syntax != "CLASS"))
            {
                // An empty detail text means "no problem", so a present, non-empty ENTRYPOINT
                // leaves it empty and nothing is published.
                string issueDetails = string.Empty;
                if (progCode.HasEntrypoint())
                {
                    string entrypoint = progCode.GetEntrypoint();
                    // Only a zero-length value counts as empty, so an entrypoint made of
                    // whitespace passes.
                    if (entrypoint.Length == 0)
                    {
                        issueDetails = "PROG-CODE/ENTRYPOINT is empty";
                    }
                }
                else
                {
                    issueDetails = "PROG-CODE/ENTRYPOINT does not exist";
                }

                if (issueDetails != string.Empty)
                {
                    Issue issue = new Issue(this.IssueLevel, this.Id, this.Message, this.Description, this.Implications, this.CorrectiveAction, issueDetails,
                        odxElement.OdxFileInfo.FileName, odxElement.GetXPath(VXPathType.FILE_XPATH), odxElement, context.ElementContext);

                    context.Publisher.OnIssue(issue);
                }
            }
        }

        public override void RegisterInConfiguration(Configuration configuration)
        {
            configuration.Rules[VOdxTagEnum.ODX_PROG_CODE].Add(this);
        }
    }
}
