/*
 * Reports an error when a VALUE parameter carries a PHYSICAL-DEFAULT-VALUE but its DOP resolves to
 * something other than a DATA-OBJECT-PROP. The DOP link is resolved against the diagnostic layer
 * of the element context. Parameters without a default value, or whose DOP does not resolve,
 * produce no issue.
 */
using System;
using Vector.EffectiveODXChecker;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    class Asam035 : Rule
    {
        internal Asam035()
            : base("Asam035",
                   IssueLevel.Error,
                   "PARAM of Type VALUE has the optional PHYSICAL-DEFAULT-VALUE element if the DOP is a "
                   + "DATA-OBJECT-PROP.",
                   "PARAM of type value has an optional PHYSICAL-DEFAULT-VALUE element and a DOP-REF/DOP-SNREF which " +
                   "can reference both a COMPLEX-DOP or a DATA-OBJECT-PROP. The optional PHYSICAL-DEFAULT-VALUE can " +
                   "only exist if the referenced DOP is a DATA-OBJECT-PROP.",
                   "PARAM cannot be evaluated properly",
                   "Make sure that the PARAM of Type VALUE with a PHYSICAL-DEFAULT-VALUE reference a COMPLEX-DOP or "+
                   "a DATA-OBJECT-PROB.")
        { }

        public override void Apply(Context context)
        {
            context.Publisher.OnRule(this);

            VOdxElement odxElement = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(Id + " @" + odxElement.GetXPath(VXPathType.AsamPath));

            VValue valueParam = context.FocusOdxNode as VValue;
            if (valueParam == null)
            {
                return;
            }

            // Without a PHYSICAL-DEFAULT-VALUE the DOP type does not matter, so the lookup is
            // skipped.
            if (valueParam.HasPhysicalDefaultValue())
            {
                // The link is resolved in context.ElementContext.DiagLayer; if it does not resolve
                // there, the check ends without an issue.
                VDopBase referencedDop = Vector.ODX201Access.LinkResolveHelper.GetDopBaseFromLink(valueParam.GetDopBaseLink(), context.ElementContext.DiagLayer);
                if (referencedDop == null)
                {
                    return;
                }
                
                // This is an is-test, so subclasses of VDataObjectProp also pass; any other DOP,
                // for example a COMPLEX-DOP, falls through to the issue.
                if (referencedDop is VDataObjectProp)
                {
                    return;
                }

                String description =
                    string.Format("The PARAM '{0}' of Type VALUE has a PHYSICAL-DEFAULT-VALUE but referenced DOP is not "+
                    "a SimpleData.",
                                    valueParam.GetShortName());
                Issue issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, description,
                                        odxElement.OdxFileInfo.FileName, odxElement.GetXPath(VXPathType.AsamPath),
                                        odxElement, context.ElementContext);
                context.Publisher.OnIssue(issue);
            }
        }

        public override void RegisterInConfiguration(Configuration configuration)
        {
            // Registered only for VALUE parameter tags, which matches the VValue cast in Apply.
            configuration.Rules[VOdxTagEnum.ePDX_TAG_VALUE].Add(this);
        }
    }
}
