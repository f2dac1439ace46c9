/*
 * Checks each MUX element and publishes one error issue when the MUX has no CASE and no
 * DEFAULT-CASE. The rule first announces itself and a debug line with the element's XPath to the
 * publisher, then casts the focus node and does nothing for any other node type.
 */
namespace Vector.ODX201AsamRuleSet
{
    using Vector.ODX201Rules;
    using Vector.ODXToolset.ODX201Model;

    /// <summary>
    /// A MUX must either have at least one CASE or a DEFAULT-CASE
    /// </summary>
    internal class Asam046 : Rule
    {
        internal Asam046()
            : base("Asam046", IssueLevel.Error, "A MUX must either have at least one CASE or a DEFAULT-CASE", "If a MUX element has no CASES sub-element then it must have a DEFAULT-CASE sub-element.", "The PARAM using the MUX cannot be extracted properly since the MUX contains no data", "Please add a at least one CASE or a DEFAULT-CASE")
        { }

        /// <summary>
        /// Implements rule: Asam046
        /// </summary>
        /// <param name="context">Checker context</param>
        public override void Apply(Context context)
        {
            context.Publisher.OnRule(this);

            VOdxElement element = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(Id + " @" + element.GetXPath());

            VMux mux = context.FocusOdxNode as VMux;
            if (mux != null)
            {
                // Both conditions must hold. A single CASE or a DEFAULT-CASE alone is enough to
                // pass, so a MUX with zero cases but a default case raises nothing.
                if ((mux.CaseCollection().Count() == 0) && (!mux.HasDefaultCase()))
                {
                    string debugInfo = "MUX has neither a CASE nor a DEFAULT-CASE.";
                    Issue issue = new Issue(IssueLevel.Error, Id, Message, Description, Implications, CorrectiveAction,
                                            debugInfo,
                                            element.OdxFileInfo.FileName,
                                            element.GetXPath(),
                                            element,
                                            context.ElementContext);
                    context.Publisher.OnIssue(issue);
                }
            }
        }

        /// <summary>
        /// Create and register rule according to rules file
        /// </summary>
        /// <param name="configuration">Check Configuration</param>
        public override void RegisterInConfiguration(Configuration configuration)
        {
            // Adds this rule to the MUX entry of the configuration's rule table, the only tag it
            // is listed under.
            configuration.Rules[VOdxTagEnum.MUX].Add(this);
        }
    }
}
