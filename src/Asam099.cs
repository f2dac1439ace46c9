/*
 * Reports TABLE-ROW KEYs that occur more than once in a TABLE, counting both rows defined inline
 * and rows reached through TABLE-ROW-REFs. Keys go into one set of seen keys and one set of
 * duplicates. One issue is published per duplicated key after the walk.
 */
using System.Collections.Generic;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    internal class Asam099 : Rule
    {
        internal Asam099()
            : base("Asam099", IssueLevel.STANDARD, "Invalid TABLE-ROWs in TABLE", "The value of TABLE-ROW/KEY must be unique inside a TABLE. (including referenced TABLE-ROWs).", "TABLE cannot be evaluated properly", "Make sure that the TABLE-ROW/KEY is unique inside the TABLE.")
        {
        }

        public override void Apply(Context context)
        {
            context.Publisher.OnRule(this);

            VOdxElement focus = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(Id + " @" + focus.GetXPath(VXPathType.XPATH_STATE_DEPENDENT));

            VTable table = context.FocusOdxNode as VTable;
            if (table == null)
            {
                return; // nothing to do
            }

            HashSet<string> keys = new HashSet<string>();
            HashSet<string> duplicates = new HashSet<string>();

            // Inline and referenced rows share one key set, so an inline row and a referenced row
            // with the same KEY count as a duplicate.
            foreach (IRowWrapper tabRow in table.RowWrapperCollection())
            {
                string key;
                if (tabRow.IsTableRow())
                {
                    key = tabRow.GetAsTableRow().GetKey();
                }
                else if (tabRow.IsTableRowRef() && tabRow.GetAsTableRowRef().HasTableRow())
                {
                    key = tabRow.GetAsTableRowRef().GetTableRow().GetKey();
                }
                else
                {
                    // A wrapper that is neither kind, or a reference that does not resolve to a
                    // row, contributes no key and is skipped.
                    continue;
                }

                // Example: keys 1, 2, 1 from a row, a ref and a row give duplicates {1}; a key
                // seen three times is still reported only once.
                if (!keys.Contains(key))
                {
                    keys.Add(key);
                }
                else
                {
                    duplicates.Add(key);
                }
            }

            foreach (string duplicate in duplicates)
            {
                string currentOn = string.Format("Multiple TABLE-ROWs with same KEY '{0}' exist respective are referenced in TABLE '{1}'.", duplicate, table.GetShortName());
                // Uses the rule's IssueLevel property, which the constructor sets to STANDARD.
                var issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction,
                                      currentOn, focus.OdxFileInfo.FileName, focus.GetXPath(VXPathType.XPATH_STATE_DEPENDENT),
                                      focus, context.ElementContext);
                context.Publisher.OnIssue(issue);
            }
        }

        public override void RegisterInConfiguration(Configuration configuration)
        {
            configuration.Rules[VOdxTagEnum.TABLE].Add(this);
        }
    }
}
