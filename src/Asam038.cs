/*
 * Checks that a DTC-DOP which has a PHYSICAL-TYPE uses A_UINT32 as its BASE-DATA-TYPE, and
 * publishes an error issue otherwise. It is registered only for the DTC-DOP tag; Apply announces
 * the rule and writes a debug line before it inspects the focus element.
 */
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    internal class Asam038 : Rule
    {
        internal Asam038()
            : base("Asam038", IssueLevel.Error, "DTC-DOP: The BASE-DATA-TYPE of PHYSICAL-TYPE shall be set to A_UINT32.", "The BASE-DATA-TYPE of PHYSICAL-TYPE shall be set to A_UINT32.", "", "Change BASE-DATA-TYPE of PHYSICAL-TYPE to A_UINT32 for any DTC-DOP")
        {
        }

        public override void Apply(Context context)
        {
            context.Publisher.OnRule(this);
            VOdxElement focusOdxNode = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(Id + " @" + focusOdxNode.GetXPath(VXPathType.ExternalDataAccessCpp));

            // A focus element that is not a VDtcDop is skipped.
            VDtcDop dtcDop = context.FocusOdxNode as VDtcDop;
            if (dtcDop == null)
            {
                return;
            }

            // A DTC-DOP without a PHYSICAL-TYPE produces no issue here.
            if (dtcDop.HasPhysicalType())
            {
                var physicalType = dtcDop.GetPhysicalType();
                var baseDataType = physicalType.GetBaseDataType();
                if (baseDataType != VPhysicalType.VPhysicalDataType.A_UINT32)
                {
                    string tmp = "DTC-DOP/PHYSICAL-TYPE/@BASE-DATA-TYPE is " + baseDataType.ToString();

                    // The issue is located at the PHYSICAL-TYPE child rather than at the DTC-DOP.
                    // With A_INT32, for example, the detail text reads
                    // "DTC-DOP/PHYSICAL-TYPE/@BASE-DATA-TYPE is A_INT32".
                    Issue issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction,
                        tmp, physicalType.OdxFileInfo.FileName, physicalType.GetXPath(VXPathType.ExternalDataAccessCpp),
                        physicalType, context.ElementContext);
                    context.Publisher.OnIssue(issue);
                }
            }
        }

        public override void RegisterInConfiguration(Configuration configuration)
        {
            configuration.Rules[VOdxTagEnum.DtcDopTag].Add(this);
        }
    }
}
