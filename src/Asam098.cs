/*
 * Checks that, in a MUX whose SWITCH-KEY has the physical base data type A_UNICODE2STRING, every
 * CASE with both limits has identical lower and upper limit content. It uses the same guard chain
 * from the MUX to the switch key's DATA-OBJECT-PROP as the limit data-type check. It returns early
 * for any other data type.
 */
using Vector.ODX201Access;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    internal class Asam098 : Rule
    {
        internal Asam098()
            : base("Asam098", IssueLevel.STANDARD, "Invalid CONTENT of a CASE's LIMIT", "If the CONTENT of LOWER- and UPPER-LIMIT contains a value of data type A_UNICODE2STRING in context of MUX/CASE both values must be identical.", "CASE's LIMIT cannot be evaluated properly", "Correct content of the LIMIT due to required datatype")
        {
        }

        public override void Apply(Context context)
        {
            context.Publisher.OnRule(this);

            VOdxElement focus = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(Id + " @" + focus.GetXPath(VXPathType.XPATH_STATE_DEPENDENT));

            // Any other node type is skipped without output.
            VMux mux = context.FocusOdxNode as VMux;
            if (mux == null)
            {
                return; // nothing to do
            }

            if (!mux.HasCaseCollection())
            {
                return; // nothing to do
            }

            if (!mux.HasSwitchKey())
            {
                return; // nothing to do
            }

            if (!mux.GetSwitchKey().HasDataObjectPropRef())
            {
                return; // nothing to do
            }

            if (!mux.GetSwitchKey().GetDataObjectPropRef().HasDataObjectProp())
            {
                return; // nothing to do
            }

            VDataObjectProp dataObjectProp = mux.GetSwitchKey().GetDataObjectPropRef().GetDataObjectProp();
            VPhysicalType.VPhysicalDataType physicalDataType = dataObjectProp.GetPhysicalType().GetBaseDataType();
            // Every other type, including UNDEFINED, ends the check here, so only MUXes with a
            // string switch key are examined.
            if (!physicalDataType.Equals(VPhysicalType.VPhysicalDataType.A_UNICODE2STRING))
            {
                return; // nothing to do
            }

            // Each CASE yields at most one issue.
            foreach (VCase dopCase in mux.CaseCollection())
            {
                // A CASE with only one limit is not reported; both limits must be present and
                // their base members unequal by Equals. Example: lower 'A' and upper 'B' give one
                // issue, while lower and upper both 'A' give none.
                if (dopCase.HasLowerLimit() && dopCase.HasUpperLimit() && !(dopCase.GetLowerLimit().GetBaseMember().Equals(dopCase.GetUpperLimit().GetBaseMember())))
                {
                    // The message names the CASE and the data type but not the differing contents.
                    string currentOn = string.Format("CONTENT of CASE's '{0}' LOWER-LIMIT and UPPER-LIMIT must be identical for {1} datatype", dopCase.GetShortName(), VEnumMapper.Instance().GetPhysicalDataTypeStr(physicalDataType));
                    
                    var issue = new Issue(IssueLevel.STANDARD, Id, Message, Description, Implications, CorrectiveAction,
                                          currentOn, focus.OdxFileInfo.FileName, focus.GetXPath(VXPathType.XPATH_STATE_DEPENDENT),
                                          focus, context.ElementContext);
                    context.Publisher.OnIssue(issue);
                }
            }
        }

        public override void RegisterInConfiguration(Configuration configuration)
        {
            configuration.Rules[VOdxTagEnum.MUX].Add(this);
        }
    }
}
