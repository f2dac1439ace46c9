/*
 * Checks a SESSION-DESC for referenced FLASH-CLASSes with repeated SHORT-NAMEs, using a two-set
 * scheme. The first sighting of a name goes into names and any later sighting into duplicates. One
 * issue is published per duplicated name.
 */
using System.Collections.Generic;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    internal class Asam092 : Rule
    {
        internal Asam092()
            : base("Asam092", IssueLevel.STANDARD, "Invalid SESSION-DESC", "The SHORT-NAMEs of all FLASH-CLASSes referenced by one SESSION-DESC must be unique.", "SESSION-DESC cannot be evaluated properly", "Reference only FLASH-CLASSes with disjunct SHORT-NAMEs.")
        {
        }

        public override void Apply(Context context)
        {
            context.Publisher.OnRule(this);

            VOdxElement focus = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(Id + " @" + focus.GetXPath(VXPathType.XPATH_STATE_DEPENDENT));

            // Only SESSION-DESC is registered, but the cast still returns early for any other node
            // type.
            var sessionDesc = context.FocusOdxNode as VSessionDesc;
            if (sessionDesc == null)
            {
                return; // nothing to do
            }

            HashSet<string> names = new HashSet<string>();
            HashSet<string> duplicates = new HashSet<string>();

            foreach (var link in sessionDesc.FlashClassLinkCollection())
            {
                // Unresolved FLASH-CLASS links are ignored, so they can neither cause nor hide a
                // duplicate.
                if (link.HasFlashClass())
                {
                    var flashClass = link.GetFlashClass();
                    var name = flashClass.GetShortName();

                    // Example: links to X, Y, X give names {X, Y} and duplicates {X}; a name seen
                    // three times is still reported only once.
                    if (!names.Contains(name))
                    {
                        names.Add(name);
                    }
                    else
                    {
                        duplicates.Add(name);
                    }
                }
            }

            foreach (var duplicate in duplicates)
            {
                string currentOn = string.Format("Multiple FLASH-CLASSes with same SHORT-NAME '{0}' are referenced from SESSION-DESC '{1}'.", duplicate, sessionDesc.GetShortName());
                // Uses the rule's own IssueLevel property, which the constructor sets to STANDARD.
                var issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction,
                                      currentOn, focus.OdxFileInfo.FileName, focus.GetXPath(VXPathType.XPATH_STATE_DEPENDENT),
                                      focus, context.ElementContext);
                context.Publisher.OnIssue(issue);
            }
        }

        public override void RegisterInConfiguration(Configuration configuration)
        {
            configuration.Rules[VOdxTagEnum.SESSION_DESC].Add(this);
        }
    }
}
