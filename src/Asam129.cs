/*
 * Flags each STRUCTURE that a MUX reaches through its DEFAULT-CASE or one of its CASEs while that
 * STRUCTURE reports itself visible. Apply announces the rule and the node's XPath to the
 * publisher, casts the focus node to a MUX, then walks the default case first and the regular
 * cases after it. Each offending reference yields its own Issue, built from the rule's fixed texts
 * plus a message naming the STRUCTURE, the case and the MUX. Every issue is located at the MUX
 * element, not at the STRUCTURE.
 */
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    //! function:  The STRUCTUREs referenced by the CASEs must have IS-VISIBLE=false
    //! message:   Referenced STRUCTUREs IS-VISIBLE is not false
    internal class Asam129
        : Rule
    {
        internal Asam129()
            : base("Asam129", IssueLevel.Error, "Referenced STRUCTUREs IS-VISIBLE is not false", "The STRUCTUREs referenced by the CASEs must have IS-VISIBLE=false", "STRUCTURE cannot be evaluated properly", "Set referenced STRUCTUREs IS-VISIBLE to false") { }

        /// <summary>
        /// A node that is not a MUX returns without issues, but OnRule and the debug line have
        /// already been published for it by then.
        /// </summary>
        public override void Apply(Context context)
        {
            context.Publisher.OnRule(this);

            VOdxElement element = context.FocusOdxNode;

            context.Publisher.OnDebugInfo(Id + " @" + element.GetXPath(VXPathType.OdxXPathId));

            VMux mux = context.FocusOdxNode as VMux;

            if (mux == null)
            {
                return;
            }

            // Checking default muxCase
            if (mux.HasDefaultCase() && mux.GetDefaultCase().HasStructureRef() && mux.GetDefaultCase().GetStructureRef().HasStructure())
            {
                VStructure structureFromDefaultCase = mux.GetDefaultCase().GetStructureRef().GetStructure();

                if (structureFromDefaultCase.IsVisible())
                {
                    string specificMessage = string.Format(@"The referenced STRUCTUREs '{0}' in DEFAULT-CASE '{1}' of MUX '{2}' IS-VISIBLE attribute is not set to false",
                                                             structureFromDefaultCase.GetShortName(),
                                                             mux.GetDefaultCase().GetShortName(),
                                                             mux.GetShortName());
                    // File name and XPath are taken from the MUX element, so the STRUCTURE itself
                    // is identified only through the specific message.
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

            // Checking Cases of Mux
            if (mux.HasCaseCollection())
            {
                // A STRUCTURE referenced by several CASEs is reported once per reference; for
                // example, three CASEs pointing at one visible STRUCTURE give three issues, and a
                // fourth from the default case makes four.
                foreach (VCase vCase in mux.CaseCollection())
                {
                    if (vCase.HasStructureRef() && vCase.GetStructureRef().HasStructure())
                    {
                        VStructure structurePerCase = vCase.GetStructureRef().GetStructure();

                        if (structurePerCase.IsVisible())
                        {
                            string specificMessage = string.Format(@"The referenced STRUCTUREs '{0}' in CASE '{1}' of MUX '{2}' IS-VISIBLE attribute is not set to false",
                                                                     structurePerCase.GetShortName(),
                                                                     vCase.GetShortName(),
                                                                     mux.GetShortName());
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
            }
        }

        /// <summary>
        /// Binds the rule to ODX_MUX elements, which is why Apply expects a MUX as focus node while
        /// still guarding the cast.
        /// </summary>
        public override void RegisterInConfiguration(Configuration configuration)
        {
            configuration.Rules[VOdxTagEnum.ODX_MUX].Add(this);
        }
    }
}
