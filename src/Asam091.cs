/*
 * Checks a DIAG-COMM for referenced FUNCT-CLASSes that share a SHORT-NAME, and publishes one issue
 * per repeated name. Apply casts the focus node and walks its FUNCT-CLASS links, collecting names
 * into two sets, then reports from the duplicates set. RegisterInConfiguration binds the rule to
 * the DIAG-SERVICE and SINGLE-ECU-JOB tags, and both are handled through the common VDiagComm
 * type.
 */
using System.Collections.Generic;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    internal class Asam091 : Rule
    {
        internal Asam091()
            : base("Asam091", IssueLevel.STANDARD, "Duplicate SHORT-NAMEs of the FUNCT-CLASSes referenced by one DIAG-COMM", "A DIAG-COMM is able to refer to FUNCT-CLASSes defined in different Diag-Layers. The SHORT-NAMEs of the FUNCT-CLASSes referenced by one DIAG-COMM must be unique.", "DIAG-COMM cannot be assigned to FUNCT-CLASSes properly", "Reference only FUNCT-CLASSes with disjunct SHORT-NAMEs")
        {
        }

        public override void Apply(Context context)
        {
            // Announces the rule to the publisher before any early return, so the rule is recorded
            // as run even for nodes it then skips.
            context.Publisher.OnRule(this);

            VOdxElement focus = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(Id + " @" + focus.GetXPath(VXPathType.XPATH_STATE_DEPENDENT));

            // A focus node that is not a VDiagComm is skipped without output rather than reported.
            var diagComm = context.FocusOdxNode as VDiagComm;
            if (diagComm == null)
            {
                return; // nothing to do
            }

            if (diagComm.FunctClassLinkCollection() == null)
            {
                return; // nothing to do
            }

            HashSet<string> names = new HashSet<string>();
            HashSet<string> duplicates = new HashSet<string>();

            foreach (var link in diagComm.FunctClassLinkCollection())
            {
                // Links whose FUNCT-CLASS does not resolve are skipped, so dangling references
                // never count toward duplicates.
                if (link.HasFunctClass())
                {
                    var funcClass = link.GetFunctClass();
                    var name = funcClass.GetShortName();

                    // names holds every SHORT-NAME seen so far, and a second or later sighting
                    // goes into duplicates, which as a set keeps it only once. Example: names A,
                    // B, A, A give duplicates {A} and exactly one issue.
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
                string currentOn = string.Format("Multiple FUNCT-CLASSes with same SHORT-NAME '{0}' are referenced from DIAG-COMM '{1}'.", duplicate, diagComm.GetShortName());
                var issue = new Issue(IssueLevel.STANDARD, Id, Message, Description, Implications, CorrectiveAction,
                                      currentOn, focus.OdxFileInfo.FileName, focus.GetXPath(VXPathType.XPATH_STATE_DEPENDENT),
                                      focus, context.ElementContext);
                context.Publisher.OnIssue(issue);
            }
        }

        public override void RegisterInConfiguration(Configuration configuration)
        {
            configuration.Rules[VOdxTagEnum.DIAG_SERVICE].Add(this);
            configuration.Rules[VOdxTagEnum.SINGLE_ECU_JOB].Add(this);
        }
    }
}
