/*
 * Checks that a UNIT holding any of PHYSICAL-DIMENSION-REF, FACTOR-SI-TO-UNIT and
 * OFFSET-SI-TO-UNIT holds all three. Apply runs three blocks, one per element. Each block that
 * finds its element present lists the other two that are absent, joins them with " and ", appends
 * " is missing", publishes one Issue with that text as detail and returns. So a UNIT yields at
 * most one issue, from the first block that finds something missing, and a UNIT with none or all
 * three elements yields none.
 */
using System;
using Vector.ODXToolset.ODX201Model;
using Vector.ODX201Rules;

namespace Vector.ODX201AsamRuleSet
{
    class Asam054:Rule
    {
        #region Methods
        internal Asam054() : base(
             "Asam054",
             IssueLevel.HighPriority,
            "Not all three elements are defines simultaneously. At least one of the elements is missing: PHYSICAL-DIMENSION-REF, FACTOR-SI-TO-UNIT, OFFSET-SI-TO-UNIT",
             "PHYSICAL-DIMENSION-REF, FACTOR-SI-TO-UNIT, OFFSET-SI-TO-UNIT: If one of these elements exists within the UNIT, the both remaining elements must also exist within the UNIT.",
            "The UNIT cannot be evaluated properly",
            "Please add the missing elements."
                 )
        { }
        /// <see cref="Vector.ODX201Rules.Rule"/>
        public override void Apply(Context context)
        {
            // These are published before the type test, so nodes that are not UNITs still get the
            // rule and debug notices.
            context.Publisher.OnRule(this);
            VOdxElement currItem = context.FocusOdxNode;

            context.Publisher.OnDebugInfo(String.Format("{0} @{1}", base.Id, currItem.GetXPath(VXPathType.LogicalLink)));

            VUnit unit = context.FocusOdxNode as VUnit;
            if (unit != null)
            {
                // Example: a UNIT with only PHYSICAL-DIMENSION-REF fails both tests below, so the
                // detail becomes "FACTOR-SI-TO-UNIT and OFFSET-SI-TO-UNIT is missing".
                if (unit.HasPhysicalDimensionRef())
                {
                    string missingElements = "";
                    if (!unit.HasFactorSiToUnit())
                    {
                        missingElements += "FACTOR-SI-TO-UNIT";
                    }
                    if (!unit.HasOffsetSiToUnit())
                    {
                        // The separator is added only when a name is already in the text, so a
                        // single missing element reads, for example, "OFFSET-SI-TO-UNIT is
                        // missing".
                        if (string.IsNullOrEmpty(missingElements) != true)
                        {
                            missingElements += " and ";
                        }
                        missingElements += "OFFSET-SI-TO-UNIT";
                    }
                    if (string.IsNullOrEmpty(missingElements) != true)
                    {
                        missingElements += " is missing";
                        Issue newIssue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, missingElements, currItem.OdxFileInfo.FileName, currItem.GetXPath(VXPathType.LogicalLink), currItem, context.ElementContext);
                        context.Publisher.OnIssue(newIssue);
                        return;
                    }                    
                }
                // If PHYSICAL-DIMENSION-REF is present, this block is reached only when both other
                // elements exist, so it can report only for a UNIT without the reference. Example:
                // FACTOR-SI-TO-UNIT alone gives "PHYSICAL-DIMENSION-REF and OFFSET-SI-TO-UNIT is
                // missing".
                if (unit.HasFactorSiToUnit())
                {
                    string missingElements = "";
                    if (!unit.HasPhysicalDimensionRef())
                    {
                        missingElements += "PHYSICAL-DIMENSION-REF";
                    }
                    if (!unit.HasOffsetSiToUnit())
                    {
                        if (string.IsNullOrEmpty(missingElements) != true)
                        {
                            missingElements += " and ";
                        }
                        missingElements += "OFFSET-SI-TO-UNIT";
                    }
                    if (string.IsNullOrEmpty(missingElements) != true)
                    {
                        missingElements += " is missing";
                        Issue newIssue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, missingElements, currItem.OdxFileInfo.FileName, currItem.GetXPath(VXPathType.LogicalLink), currItem, context.ElementContext);
                        context.Publisher.OnIssue(newIssue);
                        return;
                    }
                }
                // This runs only when neither earlier block reported, so it reports only for a
                // UNIT with OFFSET-SI-TO-UNIT alone, giving "PHYSICAL-DIMENSION-REF and
                // FACTOR-SI-TO-UNIT is missing".
                if (unit.HasOffsetSiToUnit())
                {
                    string missingElements = "";
                    if (!unit.HasPhysicalDimensionRef())
                    {
                        missingElements += "PHYSICAL-DIMENSION-REF";
                    }
                    if (!unit.HasFactorSiToUnit())
                    {
                        if (string.IsNullOrEmpty(missingElements) != true)
                        {
                            missingElements += " and ";
                        }
                        missingElements += "FACTOR-SI-TO-UNIT";
                    }
                    if (string.IsNullOrEmpty(missingElements) != true)
                    {
                        missingElements += " is missing";
                        Issue newIssue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, missingElements, currItem.OdxFileInfo.FileName, currItem.GetXPath(VXPathType.LogicalLink), currItem, context.ElementContext);
                        context.Publisher.OnIssue(newIssue);
                        return;
                    }
                }
            }
       }

        /// <see cref="Vector.ODX201Rules.Rule.RegisterInConfiguration"/>
       public override void RegisterInConfiguration(Configuration configuration)
       {
           // Files the rule under the UNIT tag in the configuration's per-tag rule lists.
           configuration.Rules[VOdxTagEnum.UNIT].Add(this);
       }

        #endregion
    }
}
