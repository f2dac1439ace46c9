/*
 * Checks that every CASE limit in a MUX can be read as the base data type of the MUX's SWITCH-KEY.
 * Apply walks a chain of guards from the MUX to the switch key to its DATA-OBJECT-PROP, and ends
 * without output when any link is missing or unresolved. It then takes the physical base data type
 * and tests the content of each CASE's lower and upper limit against it through DataTypeHelper.
 * Each failing limit yields its own issue.
 */
using Vector.ODX201Access;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    internal class Asam097 : Rule
    {
        internal Asam097()
            : base("Asam097", IssueLevel.STANDARD, "Invalid CONTENT of a CASE's LIMIT", "The cases belonging to the same MUX have one defined type of SWITCH-KEY. The datatype of the SWITCH-KEY is determined by the PHYSICAL-DATA-TYPE of the DATA-OBJECT-PROP assigned to the SWITCH-KEY. The CONTENT of all CASEs LIMIT elements must correspond with this datatype of the SWITCH-KEY."
            + " For example: If the PHYSICAL-DATA-TYPE/BASE-DATA-TYPE of the SWITCH-KEY is A_INT32, then all CASE/LIMIT/CONTENT elements belonging to the same MUX as this SWITCH-KEY must be interpretable as an A_INT32 value.", "CASE's LIMIT cannot be evaluated properly", "Correct content of the LIMIT due to required datatype")
        {
        }

        public override void Apply(Context context)
        {
            context.Publisher.OnRule(this);

            VOdxElement focus = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(Id + " @" + focus.GetXPath(VXPathType.XPATH_STATE_DEPENDENT));

            VMux mux = context.FocusOdxNode as VMux;
            if (mux == null)
            {
                return; // nothing to do
            }

            // The guards run in this order because each later call reaches through an object that
            // an earlier test confirmed, e.g. GetSwitchKey is called only after HasSwitchKey.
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
            // The base data type of the physical type, not of any coded type, sets what the limits
            // must match.
            VPhysicalType.VPhysicalDataType physicalDataType = dataObjectProp.GetPhysicalType().GetBaseDataType();
            // UNDEFINED is treated as reserved and turns the check off for the whole MUX.
            if (physicalDataType.Equals(VPhysicalType.VPhysicalDataType.UNDEFINED))
            {
                return; // special state for reserved. In that case there is nothing to check
            }

            foreach (VCase dopCase in mux.CaseCollection())
            {
                // A missing limit is skipped rather than reported; only present limits whose
                // content the helper rejects for this type produce an issue.
                if (dopCase.HasLowerLimit() && !DataTypeHelper.StringIsDataTypeValid(dopCase.GetLowerLimit().GetBaseMember(), physicalDataType))
                {
                    // The message quotes the raw content and the type's string form from
                    // VEnumMapper.
                    string currentOn = string.Format("CONTENT '{0}' of CASE's '{1}' LOWER-LIMIT cannot be interpreted as an {2} value", dopCase.GetLowerLimit().GetBaseMember(), dopCase.GetShortName(), VEnumMapper.Instance().GetPhysicalDataTypeStr(physicalDataType));
                    var issue = new Issue(IssueLevel.STANDARD, Id, Message, Description, Implications, CorrectiveAction,
                                          currentOn, focus.OdxFileInfo.FileName, focus.GetXPath(VXPathType.XPATH_STATE_DEPENDENT),
                                          focus, context.ElementContext);
                    context.Publisher.OnIssue(issue);
                }

                // This is checked independently of the lower limit, so one CASE can produce two
                // issues. Example: against A_INT32, a CASE whose lower and upper contents are both
                // rejected yields two messages naming the same CASE.
                if (dopCase.HasUpperLimit() && !DataTypeHelper.StringIsDataTypeValid(dopCase.GetUpperLimit().GetBaseMember(), physicalDataType))
                {
                    string currentOn = string.Format("CONTENT '{0}' of CASE's '{1}' UPPER-LIMIT cannot be interpreted as an {2} value", dopCase.GetUpperLimit().GetBaseMember(), dopCase.GetShortName(), VEnumMapper.Instance().GetPhysicalDataTypeStr(physicalDataType));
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
