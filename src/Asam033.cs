/*
 * Reports an error for an odx-link that has no target or whose target is not a type allowed for
 * that link. Apply resolves the link only when no target is known yet.
 * LinkAndReferencableAreCompatible delegates the type check to a ReferencableValidator that is
 * kept in a field and re-initialised on each call. Because that validator holds state from one
 * check to the next, the compatibility check depends on Reinit running before any dispatch.
 */
using System;
using Vector.EffectiveODXChecker;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;
using Vector.ODX201Access;

namespace Vector.ODX201AsamRuleSet
{
    class Asam033 : Rule
    {
        /// <summary>
        /// One validator instance serves every Apply call on this rule object; its results mean
        /// something only right after Reinit and the dispatches in
        /// LinkAndReferencableAreCompatible.
        /// </summary>
        private readonly ReferencableValidator mReferencableValidator;

        internal Asam033()
            : base("Asam033",
                   IssueLevel.Error,
                   "Reference (odx-link) is not resolvable",
                   "All references may only reference the target as specified by the ODX UML model.",
                   "The data with the odx-linkcannot be evaluated properly since the target cannot be found",
                   "Set odx-link an existing compatible target")
        {
            mReferencableValidator = new ReferencableValidator();
        }

        public override void Apply(Context context)
        {
            context.Publisher.OnRule(this);

            VOdxElement odxElement = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(Id + " @" + odxElement.GetXPath(VXPathType.AsamPath));

            // Descend
            VOdxlink odxLink = context.FocusOdxNode as VOdxlink;
            if (odxLink != null)
            {
                IReferencable referencable = odxLink.GetReferencable();

                // Resolve is attempted only when no target is available yet; its return value is
                // ignored, and the target is read again instead.
                if (referencable == null)
                {
                    odxLink.Resolve();
                    referencable = odxLink.GetReferencable();
                }

                if (referencable == null)
                {
                    // Unresolved links get this issue and skip the compatibility check, which
                    // needs a target.
                    String description = "odx-link: " + StringFormatter.GetOdxlink(odxLink) + "' references no target";
                    Issue issue = new Issue(IssueLevel.Error, Id, Message, Description, Implications,
                                            CorrectiveAction, description,
                                            odxElement.OdxFileInfo.FileName, odxElement.GetXPath(VXPathType.AsamPath),
                                            odxElement, context.ElementContext);
                    context.Publisher.OnIssue(issue);
                }
                else
                {
                    if (!LinkAndReferencableAreCompatible(odxLink, referencable))
                    {
                        // The target's own tag name goes into the message to show which element
                        // type was actually found.
                        String odxTagText = VOdxTagEnumMapper.EnumToChar(referencable.GetOdxElement().GetOdxTag());
                        String description = "odx-link: " + StringFormatter.GetOdxlink(odxLink) + 
                                "' references a " + odxTagText + ". But this is not a compatible target.";
                        Issue issue = new Issue(IssueLevel.Error, Id, Message, Description, Implications,
                                                CorrectiveAction, description,
                                                odxElement.OdxFileInfo.FileName, odxElement.GetXPath(VXPathType.AsamPath),
                                                odxElement, context.ElementContext);
                        context.Publisher.OnIssue(issue);
                    }
                }
            }
        }

        public override void RegisterInConfiguration(Configuration configuration)
        {
            // Three of these tags are also registered by Asam031, which returns without an issue
            // for unresolved links, so such links are reported here.
            configuration.Rules[VOdxTagEnum.ePDX_TAG_BASE_VARIANT_PATTERN].Add(this);
            configuration.Rules[VOdxTagEnum.ePDX_TAG_DIAG_SERVICE_REF].Add(this);
            configuration.Rules[VOdxTagEnum.ePDX_TAG_VENDOR_SPECIFIC_COMM_DATA].Add(this);
            configuration.Rules[VOdxTagEnum.ePDX_TAG_COM_PARAM_REF].Add(this);
            configuration.Rules[VOdxTagEnum.ePDX_TAG_BASIC_BASE_VARIANT_PATTERN].Add(this);
            configuration.Rules[VOdxTagEnum.ePDX_TAG_ENV_DATA_REF].Add(this);
            configuration.Rules[VOdxTagEnum.ePDX_TAG_ENV_DATA_SNREF].Add(this);
            configuration.Rules[VOdxTagEnum.ePDX_TAG_REL_ITEM_DOP_SNREF].Add(this);
            configuration.Rules[VOdxTagEnum.ePDX_TAG_COMPARAM_SPEC_SNREF].Add(this);
        }

        private Boolean LinkAndReferencableAreCompatible(VOdxlink odxlink, IReferencable referencable)
        {
            // Let the validator compare the given elements
            mReferencableValidator.Reinit(referencable);
            // The link is dispatched first; if HasOdxlinkBaseClass is still false afterwards, the
            // link's parent is dispatched as well against the same target set by Reinit.
            // ReferencableIsValid is read only after both steps.
            mReferencableValidator.DispatchOdxElement(odxlink);
            if (!mReferencableValidator.HasOdxlinkBaseClass)
            {
                mReferencableValidator.DispatchOdxElement(odxlink.GetParent());
            }

            return mReferencableValidator.ReferencableIsValid;
        }
    }

}
