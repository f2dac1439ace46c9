/*
 * Reports a SIZEDEF-FILTER whose FILTER-SIZE is not greater than zero; the rule is registered for
 * that tag only and publishes at most one Issue per filter.
 */
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    class Asam079 : Rule
    {
        internal Asam079() : base("Asam079",
                                  IssueLevel.Sev1Issue,
                                  "Invalid SIZEDEF-FILTER's FILTER-SIZE value",
                                  "SIZEDEF-FILTER's FILTER-SIZE must contain a value greater than zero.",
                                  "SIZEDEF-FILTER cannot be evaluated properly",
                                  "Correct FILTER-SIZE value")
        {
        }

        /// <summary>
        /// Applies the rule.
        /// </summary>
        /// <param name="context">The context.</param>
        public override void Apply(Context context)
        {
            context.Publisher.OnRule(this);

            VOdxElement odxNode = context.FocusOdxNode;

            // ODX Checker Debug Info
            context.Publisher.OnDebugInfo(Id + " @" + odxNode.GetXPath(VXPathType.AnyPathShort));

            VSizedefFilter sizedefFilter = context.FocusOdxNode as VSizedefFilter;
            if (sizedefFilter == null)
            {
                return;
            }

            // The less-or-equal test covers zero and, if the size getter is signed, negative
            // values. A size of 0 gives the description "FILTER-SIZE '0' within SIZEDEF-FILTER is
            // not greater than zero".
            if (sizedefFilter.GetFilterSize() <= 0)
            {
                string description = System.String.Format("FILTER-SIZE '{0}' within SIZEDEF-FILTER is not greater than zero", sizedefFilter.GetFilterSize());

                // The issue is located at the filter itself, which is the same node as the focus
                // element once the cast has succeeded.
                Issue issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction,
                                        description, sizedefFilter.OdxFileInfo.FileName, sizedefFilter.GetXPath(VXPathType.AnyPathShort),
                                        sizedefFilter, context.ElementContext);

                context.Publisher.OnIssue(issue);
            }
        }

        /// <summary>
        /// Registers in configuration.
        /// Outsourced from constructor for performance reasons.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        public override void RegisterInConfiguration(Configuration configuration)
        {
            configuration.Rules[VOdxTagEnum.SIZEDEF_FILTER].Add(this);
        }
    }
}
