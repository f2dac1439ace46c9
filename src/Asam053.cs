/*
 * Checks COMPU-METHODs of category COMPU_CODE: when their COMPU-INTERNAL-TO-PHYS holds a
 * scales-or-prog-code choice, that choice must be PROG-CODE, and a PROG-CODE must not come with a
 * COMPU-DEFAULT-VALUE. The constructor hands the rule id, level, message, description,
 * implications and corrective action to the base Rule, and Apply copies those properties into each
 * Issue it publishes. The two checks sit in exclusive branches, so one COMPU-METHOD yields at most
 * one issue.
 */
using System;
using Vector.ODXToolset.ODX201Model;
using Vector.ODX201Rules;

namespace Vector.ODX201AsamRuleSet
{
    class Asam053 : Rule
    {
        #region Methods
        internal Asam053()
            : base(
                 "Asam053",
                 IssueLevel.HighPriority,
                 "Invalid COMPU-METHOD/COMPU-INTERNAL-TO-PHYS",
                 "The sub-element COMPU-INTERNAL-TO-PHYS must at most have the subelement PROG-CODE",
                 "Value cannot be evaluated properly",
                 "Add PROG-CODE to COMPU-METHOD/COMPU-INTERNAL-TO-PHYS"
                 )
        { }

        /// <see cref="Vector.ODX201Rules.Rule"/>
        public override void Apply(Context context)
        {
            // This is announced before the type test, so every node handed to this rule is
            // reported to the publisher, even one that is not a COMPU-METHOD.
            context.Publisher.OnRule(this);
            VOdxElement currItem = context.FocusOdxNode;

            context.Publisher.OnDebugInfo(String.Format("{0} @{1}", Id, currItem.GetXPath(VXPathType.LogicalLink)));

            VCompuMethod compuMethod = context.FocusOdxNode as VCompuMethod;
            if (compuMethod == null)
            {
                return;
            }

            // Only the COMPU_CODE category is checked. A COMPU-METHOD of any other category, or
            // one without COMPU-INTERNAL-TO-PHYS, passes without an issue.
            VCompuMethod.VCompuCategory category = compuMethod.GetCategory();
            // COMPU-INTERNAL-TO-PHYS:
            if (category == VCompuMethod.VCompuCategory.COMPU_CODE && compuMethod.HasCompuInternalToPhys())
            {
                VCompuInternalToPhys compuInternalToPhys = compuMethod.GetCompuInternalToPhys();
                // Without a scales-or-prog-code choice nothing is checked, so an empty
                // COMPU-INTERNAL-TO-PHYS raises no issue.
                if (compuInternalToPhys.HasCompuScalesProgCodeChoice())
                {
                    ICompuScalesProgCodeChoice progCodeChoice = compuInternalToPhys.GetCompuScalesProgCodeChoice();
                    // A choice that is not PROG-CODE is reported and the method returns, so the
                    // default-value check below runs only for PROG-CODE.
                    if (!progCodeChoice.IsProgCode())
                    {
                        string internalDetail = "Invalid COMPU-METHOD/COMPU-INTERNAL-TO-PHYS";
                        Issue newIssue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, internalDetail, currItem.OdxFileInfo.FileName, currItem.GetXPath(VXPathType.LogicalLink), currItem, context.ElementContext);
                        context.Publisher.OnIssue(newIssue);
                        return;
                    }
                    else
                    {
                        // This is reached only when the choice is PROG-CODE. A COMPU-DEFAULT-VALUE
                        // beside it is reported with its own detail text.
                        if (compuInternalToPhys.HasCompuDefaultValue())
                        {
                            string internalDetail = @"COMPU-DEFAULT-VALUE is not allowed for PROG-CODE";
                            Issue newIssue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, internalDetail, currItem.OdxFileInfo.FileName, currItem.GetXPath(VXPathType.LogicalLink), currItem, context.ElementContext);
                            context.Publisher.OnIssue(newIssue);
                        }
                    }
                }
            }
        }

        /// <see cref="Vector.ODX201Rules.Rule.RegisterInConfiguration"/>
        public override void RegisterInConfiguration(Configuration configuration)
        {
            // Files the rule under the COMPU_METHOD tag in the configuration's per-tag rule lists.
            configuration.Rules[VOdxTagEnum.COMPU_METHOD].Add(this);
        }
        #endregion
    }
}
