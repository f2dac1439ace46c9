/*
 * Warns when a PROG-CODE's SYNTAX is anything other than exactly JAVA, CLASS or JAR. The rule is
 * registered only for PROG-CODE tags and publishes at most one issue per element.
 */
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    class Asam005 : ODX201Rules.Rule
    {
        /// <summary>
        /// The corrective-action text for this rule is an empty string.
        /// </summary>
        internal Asam005() : base("Asam005", IssueLevel.WARNING, "PROG-CODE/SYNTAX does not match 'JAVA', 'CLASS' or 'JAR'",
            "For every PROG-CODE element the value of the SYNTAX sub-element is matched " +
            "against the strings \"JAVA\", \"CLASS\", and \"JAR\". ",
            "Possibly the PROG-CODE cannot be executed at runtime", "")
        {
        }

        /// <summary>
        /// Implementation of ASAM rule "syntax":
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

            // C# string inequality is ordinal and case-sensitive, so values such as 'java' or
            // 'Jar' are reported. An empty or null SYNTAX is reported too, unlike in Asam006.
            if ((syntax != "JAVA") &&
                (syntax != "CLASS") &&
                (syntax != "JAR"))
            {
                // The raw value is appended, so a null SYNTAX produces "PROG-CODE/SYNTAX is " with
                // nothing after it.
                string issueDetails = "PROG-CODE/SYNTAX is " + syntax;
                Issue issue = new Issue(this.IssueLevel, this.Id, this.Message, this.Description, this.Implications, this.CorrectiveAction, issueDetails,
                    progCode.OdxFileInfo.FileName, progCode.GetXPath(VXPathType.FILE_XPATH), progCode, context.ElementContext);

                context.Publisher.OnIssue(issue);
            }
        }

        public override void RegisterInConfiguration(Configuration configuration)
        {
            configuration.Rules[VOdxTagEnum.ODX_PROG_CODE].Add(this);
        }
    }
}
