/*
 * Publishes a warning for a DIAG-CODED-TYPE registered under four length-type tags, but only when
 * its category is a MULTIPLE-ECU-JOB-SPEC and IsHighlowByteOrder() returns false. Coded types in
 * other categories return before the byte-order check.
 */
using System;
using Vector.ODXToolset.ODX201Model;
using Vector.ODX201Access;
using Vector.EffectiveODXChecker;
using Vector.ODX201Rules;

namespace Vector.ODX201AsamRuleSet
{
    class Asam030 : Rule
    {
        internal Asam030()
            : base("Asam030",
                   IssueLevel.Warning,
                   "IS-HIGHLOW-BYTE-ORDER attribute is set",
                   "Iterate through the list of DOP-BASE objects in the associated DIAG-DATA-DICTIONARY-SPEC. "
                   + "Check that in all cases the IS-HIGHLOW-BYTE-ORDER attribute is not set.",
                   "",
                   "Make sure that IS-HIGHLOW-BYTE-ORDER is not set")
        { }
                   

        public override void Apply(Context context)
        {
            context.Publisher.OnRule(this);

            VOdxElement odxElement = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(Id + " @" + odxElement.GetXPath(VXPathType.AsamPath));

            // Descend
            VDiagCodedType diagCodedType = context.FocusOdxNode as VDiagCodedType;
            if (diagCodedType == null)
            {
                return;
            }

            // Coded types whose category does not cast to VMultipleEcuJobSpec, including those
            // with no category, are left unchecked.
            VMultipleEcuJobSpec multipleEcuJobSpec = VOdxLinkUtil.GetCategory(diagCodedType) as VMultipleEcuJobSpec;
            if (multipleEcuJobSpec == null)
            {
                return;
            }

            if (!diagCodedType.IsHighlowByteOrder())
            {
                // The format string has no placeholders, so the text is used as concatenated;
                // inside this branch the call returns false, giving 'IS-HIGHLOW-BYTE-ORDER is set
                // to False'.
                String description = String.Format("IS-HIGHLOW-BYTE-ORDER is set to " + diagCodedType.IsHighlowByteOrder());
                Issue issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, description,
                                        odxElement.OdxFileInfo.FileName, odxElement.GetXPath(VXPathType.AsamPath),
                                        odxElement, context.ElementContext);
                context.Publisher.OnIssue(issue);
            }
        }

        public override void RegisterInConfiguration(Configuration configuration)
        {
            // Four length-type tags are registered, and Apply handles them all alike through the
            // single VDiagCodedType cast.
            configuration.Rules[VOdxTagEnum.ePDX_TAG_STANDARD_LENGTH_TYPE].Add(this);
            configuration.Rules[VOdxTagEnum.ePDX_TAG_MIN_MAX_LENGTH_TYPE].Add(this);
            configuration.Rules[VOdxTagEnum.ePDX_TAG_PARAM_LENGTH_INFO_TYPE].Add(this);
            configuration.Rules[VOdxTagEnum.ePDX_TAG_LEADING_LENGTH_INFO_TYPE].Add(this);
        }
    }

}
