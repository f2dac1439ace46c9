/*
 * Checks DIAG-CODED-TYPE elements under the STANDARD-LENGTH-TYPE, MIN-MAX-LENGTH-TYPE and
 * MIN-LENGTH tags whose BASE-DATA-TYPE is A_BYTEFIELD, A_ASCIISTRING or A_UTF8STRING. For these
 * three types, Apply publishes an error issue when IsHighlowByteOrder returns false. Other base
 * types and other element kinds pass without an issue, and the rule keeps no state between calls.
 */
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    // ReSharper disable once InconsistentNaming
    internal class Asam042 : Rule
    {
        internal Asam042()
            : base("Asam042", IssueLevel.Error, "IS-HIGHLOW-BYTE-ORDER is set for STANDARD-LENGTH-TYPE/MIN-MAX-LENGTH-TYPE with A_BYTEFIELD, A_ASCIISTRING or A_UTF8STRING",
            "If BASE-DATA-TYPE is A_BYTEFIELD, A_ASCIISTRING, A_UTF8STRING the IS-HIGHLOW-BYTE-ORDER must not be present except DIAG-CODED-TYPE is of type LEADING-LENGTH-INFO-TYPE.",
            "The data cannot be extracted properly since the byte order cannot be applied", "Remove the property IS-HIGHLOW-BYTE-ORDER")
        {
        }

        public override void Apply(Context context)
        {
            context.Publisher.OnRule(this);
            VOdxElement focusOdxNode = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(Id + " @" + focusOdxNode.GetXPath(VXPathType.ExternalDataAccessCpp));

            // A focus element that is not a VDiagCodedType is skipped without an issue.
            VDiagCodedType diagCodedType = context.FocusOdxNode as VDiagCodedType;
            if (diagCodedType != null)
            {
                VDiagCodedType.VDataType baseDataType = diagCodedType.GetBaseDataType();
                // Any other base type, e.g. A_UINT32, is not checked by this rule.
                if (baseDataType == VDiagCodedType.VDataType.A_BYTEFIELD ||
                    baseDataType == VDiagCodedType.VDataType.A_ASCIISTRING ||
                    baseDataType == VDiagCodedType.VDataType.A_UTF8STRING)
                {
                    // Only a false result raises the issue; when IsHighlowByteOrder returns true,
                    // nothing is reported.
                    if (!diagCodedType.IsHighlowByteOrder())
                    {
                        string tmp = "IS-HIGHLOW-BYTE-ORDER is set to false. This is not allowed for A_BYTEFIELD, A_ASCIISTRING or A_UTF8STRING with STANDARD-LENGTH-TYPE/MIN-MAX-LENGTH-TYPE";

                        // The issue is located at the coded type itself and carries the fixed
                        // detail text built just above.
                        Issue issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction,
                            tmp, focusOdxNode.OdxFileInfo.FileName, focusOdxNode.GetXPath(VXPathType.ExternalDataAccessCpp),
                            focusOdxNode, context.ElementContext);
                        context.Publisher.OnIssue(issue);
                    }
                }
            }
        }

        /// <summary>
        /// No LEADING-LENGTH-INFO-TYPE tag is registered, so coded types of that kind are never
        /// checked by this rule.
        /// </summary>
        public override void RegisterInConfiguration(Configuration configuration)
        {
            configuration.Rules[VOdxTagEnum.StandardLengthTypeTag].Add(this);
            configuration.Rules[VOdxTagEnum.MinMaxLengthTypeTag].Add(this);
            configuration.Rules[VOdxTagEnum.MinLengthTag].Add(this);
        }
    }
}
