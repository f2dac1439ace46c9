/*
 * Checks that the DATA-OBJECT-PROP behind a MUX SWITCH-KEY has a DIAG-CODED-TYPE of kind
 * STANDARD-LENGTH-TYPE, and publishes an error issue for any other kind. MuxManager resolves the
 * switch key to its DATA-OBJECT-PROP. The runtime type of the coded type then decides both the
 * result and the wording of the detail text. The issue is located at the SWITCH-KEY, not at the
 * DOP.
 */
using Vector.ODX201Access;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    // ReSharper disable once InconsistentNaming
    internal class Asam044 : Rule
    {
        internal Asam044() : base("Asam044", IssueLevel.Error, "DIAG-CODED-TYPE in element SWITCH-KEY is not a STANDARD-LENGTH-TYPE", 
            "DIAG-CODED-TYPE in element SWITCH-KEY shall be of type STANDARD-LENGTH-TYPE",
            "The MUX data cannot be extracted properly since the SWITCH-KEY cannot be evaluated",
            "Use as SWITCH-KEY a DIAG-CODED-TYPE with STANDARD-LENGTH-TYPE")
        {
        }

        public override void Apply(Context context)
        {
            context.Publisher.OnRule(this);
            VOdxElement focusOdxNode = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(Id + " @" + focusOdxNode.GetXPath(VXPathType.ExternalDataAccessCpp));

            VSwitchKey switchKey = context.FocusOdxNode as VSwitchKey;
            if (switchKey != null)
            {
                // If no DOP is found, or the DOP has no DIAG-CODED-TYPE, the check ends without an
                // issue.
                VDataObjectProp dataObject = MuxManager.GetDataObjectPropFor(switchKey);
                if (dataObject != null && dataObject.HasDiagCodedType())
                {
                    var diagCodedType = dataObject.GetDiagCodedType();
                    // This is a type test, so an instance of any class derived from
                    // VStandardLengthType also passes.
                    if (!(diagCodedType is VStandardLengthType))
                    {
                        string tmp = "SWITCH-KEY of a DATA-OBJECT-PROP is ";
                        // The detail text names the actual kind, e.g. "SWITCH-KEY of a
                        // DATA-OBJECT-PROP is 'MIN-MAX-LENGTH-TYPE'". A kind outside these three
                        // leaves the text ending after "is ".
                        if (diagCodedType is VParamLengthInfoType)
                        {
                            tmp += "'PARAM-LENGTH-INFO-TYPE'";
                        }
                        else if (diagCodedType is VLeadingLengthInfoType)
                        {
                            tmp += "'LEADING-LENGTH-INFO-TYPE'";
                        }
                        else if (diagCodedType is VMinMaxLengthType)
                        {
                            tmp += "'MIN-MAX-LENGTH-TYPE'";
                        }
                        Issue issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction,
                            tmp, focusOdxNode.OdxFileInfo.FileName, focusOdxNode.GetXPath(VXPathType.ExternalDataAccessCpp),
                            focusOdxNode, context.ElementContext);
                        context.Publisher.OnIssue(issue);
                    }
                }
            }
        }

        public override void RegisterInConfiguration(Configuration configuration)
        {
            configuration.Rules[VOdxTagEnum.SwitchKeyTag].Add(this);
        }
    }
}
