/*
 * Reports a MIN-MAX-LENGTH-TYPE whose MAX-LENGTH is smaller than its MIN-LENGTH. Apply runs on
 * MIN-MAX-LENGTH-TYPE elements and compares the two lengths only when a MAX-LENGTH is present. It
 * then publishes one issue on the element, with both values in the message.
 */
using Vector.ODX201Access;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    /// <summary>
    /// Rule "Asam012"
    /// </summary>
    class Asam012 : Rule
    {
        /// <summary>
        /// Invalid LENGTH specification in DIAG-CODED-TYPE
        /// </summary>
        internal Asam012()
            : base("Asam012",
            IssueLevel.ERROR,
            "DIAG-CODED-TYPE/MAX-LENGTH is lower than DIAG-CODED-TYPE/MIN-LENGTH.",
            "DIAG-CODED-TYPE/MIN-LENGTH must be lower or equal than DIAG-CODED-TYPE/MAX-LENGTH.",
            "DATA-OBJECT-PROP cannot be evaluated properly",
            "Ensure that DIAG-CODED-TYPE/MAX-LENGTH is equal or greater than DIAG-CODED-TYPE/MIN-LENGTH.")
        // keep always an empty line above
        {
        }

        /// <see cref="Rule.Apply(Context)"/>
        public override void Apply(Context context)
        {
            context.Publisher.OnRule(this);
            VOdxElement odxElem = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(this.Id + " @" + odxElem.GetXPath());

            // Any other focus node fails this cast and ends the check without an issue.
            VMinMaxLengthType minMaxLengthTypeElem = context.FocusOdxNode as VMinMaxLengthType;

            if (minMaxLengthTypeElem == null)
            {
                return;
            }

            // MAX-LENGTH is optional, and when it is absent there is no upper bound to compare, so
            // nothing is reported.
            if (minMaxLengthTypeElem.HasMaxLength())
            {
                // Equal lengths are accepted: MIN 4 with MAX 4 passes, while MIN 4 with MAX 3 is
                // reported.
                if (minMaxLengthTypeElem.GetMaxLength() < minMaxLengthTypeElem.GetMinLength())
                {
                    string message = string.Format("DIAG-CODED-TYPE/MAX-LENGTH '{0}' is lower than DIAG-CODED-TYPE/MIN-LENGTH '{1}'",
                                                    minMaxLengthTypeElem.GetMaxLength(),
                                                    minMaxLengthTypeElem.GetMinLength());

                    // The issue is placed on the length type element itself, not on any DOP that
                    // uses it.
                    Issue issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, message, minMaxLengthTypeElem.OdxFileInfo.FileName, minMaxLengthTypeElem.GetXPath(), minMaxLengthTypeElem, context.ElementContext);
                    context.Publisher.OnIssue(issue);
                }
            }
        }

        /// <see cref="Rule.RegisterInConfiguration(Configuration)"/>
        public override void RegisterInConfiguration(Configuration configuration)
        {
            configuration.Rules[VOdxTagEnum.MIN_MAX_LENGTH_TYPE].Add(this);
        }
    }
}
