/*
 * Checks that a REQUEST or POS-RESPONSE holds at most one PARAM whose SEMANTIC is SERVICE-ID, and
 * publishes one error issue when it holds more. Apply gets the parameter collection of the focus
 * element from ModelHelpers and counts matching PARAMs in collection order.
 */
using Vector.ODX201Access;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    // ReSharper disable once InconsistentNaming
    internal class Asam041 : Rule
    {
        internal Asam041()
            : base("Asam041", IssueLevel.Error, "DIAG-SERVICE: There may exist at most one PARAM with the SEMANTIC=SERVICE-ID in each request respective pos-response.", "A PARAM with SEMANTIC=SERVICE-ID shall occur at most once within a REQUEST or POS-RESPONSE, respectively.", "", "If more than one PARAM exist with the SEMANTIC=SERVICE-ID delete the superfluous PARAM.")
        {
        }

        public override void Apply(Context context)
        {
            context.Publisher.OnRule(this);
            VOdxElement focusOdxNode = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(Id + " @" + focusOdxNode.GetXPath(VXPathType.ExternalDataAccessCpp));

            // A null collection leaves nothing to count, so no issue is raised.
            VParamCollection collection = ModelHelpers.GetParamCollection(focusOdxNode);
            if (collection != null)
            {
                int count = 0;
                foreach (VParam param in collection)
                {
                    // The comparison is an exact, case-sensitive string match on the SEMANTIC
                    // value.
                    if (param.GetSemantic() == "SERVICE-ID")
                    {
                        count++;
                        // The issue fires on the second match and the loop then breaks. Three
                        // SERVICE-ID params therefore still yield one issue, and the params after
                        // the second match are not inspected.
                        if (count > 1)
                        {
                            // The focus element's tag is turned into a name through
                            // VOdxTagEnumMapper and placed in the detail text.
                            string name = VOdxTagEnumMapper.EnumToChar(context.FocusOdxNode.GetOdxTag());
                            string tmp = "More than one PARAM with the SEMANTIC=SERVICE-ID available in the " + name + ".";
                            Issue issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction,
                                tmp, focusOdxNode.OdxFileInfo.FileName, focusOdxNode.GetXPath(VXPathType.ExternalDataAccessCpp),
                                focusOdxNode, context.ElementContext);
                            context.Publisher.OnIssue(issue);
                            break;
                        }
                    }
                }
            }
        }

        public override void RegisterInConfiguration(Configuration configuration)
        {
            configuration.Rules[VOdxTagEnum.RequestTag].Add(this);
            configuration.Rules[VOdxTagEnum.PosResponseTag].Add(this);
        }
    }
}
