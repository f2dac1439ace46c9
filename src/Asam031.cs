/*
 * Reports an error when an odx-link's resolved target lies in a diagnostic layer that is neither
 * the current layer nor part of that layer's data pool. Apply resolves the link, takes the current
 * layer from the element context and the target's owning layer from the model, and only then
 * consults a cached data-pool view. Each missing piece (unresolved link, no current layer, no
 * target layer, no view) ends the check without an issue.
 */
using System;
using Vector.EffectiveODXChecker;
using Vector.ODX201Access;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    class Asam031 : Rule
    {
        internal Asam031()
            : base("Asam031",
                   IssueLevel.Error,
                   "Referenced (odx-link) element is not in the data pool of the current layer",
                   "Targets of odx-links must be contained in the data pool of the current layer. " +
                   "The data pool contains all the instances of the parent layer hierarchy and the imported layers " +
                   "and in case of an ECU-VARIANT all other ECU-VARIANTS belonging to the same BASE-VARIANT.",
                   "The data with the odx-link cannot be evaluated properly" ,
                   "Only reference elements via odx-link from the data pool of the current layer")
        { }

        public override void Apply(Context context)
        {
            context.Publisher.OnRule(this);

            VOdxElement odxElement = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(Id + " @" + odxElement.GetXPath(VXPathType.AsamPath));

            // Descend
            VOdxlink odxLink = context.FocusOdxNode as VOdxlink;
            if (odxLink == null)
            {
                return;
            }

            // An unresolvable link produces no issue here; Asam033, registered for these same
            // three tags, reports such links.
            if (!odxLink.Resolve())
            {
                return;
            }

            VDiagLayer layer = context.ElementContext.DiagLayer;
            if (layer == null)
            {
                return;
            }

            VOdxElement matchingElement = odxLink.GetReferencable().GetOdxElement();
            VDiagLayer matchingElementParentLayer = VOdxLinkUtil.GetLayer(matchingElement);
            if (matchingElementParentLayer == null)
            {
                return;
            }

            // A target in the current layer itself is accepted directly, and the data-pool lookup
            // is skipped.
            if (matchingElementParentLayer.Equals(layer))
            {
                return;
            }

            // The view comes from a shared cache reached through Instance() and is keyed by the
            // current layer; it is queried with the target's layer, not with the target element.
            IdrefDiagLayerDataPoolView dataPoolView = IdrefDiagLayerDataPoolViewCache.Instance().GetIdrefDiagLayerDataPoolView(layer);
            if (dataPoolView == null)
            {
                return;
            }

            if (!dataPoolView.Contains(matchingElementParentLayer))
            {
                String description =
                    string.Format("Target of odx-link '{0}' is not contained in the data pool of the current layer "
                                + "'{1}'",
                                                StringFormatter.GetOdxlink(odxLink),
                                                layer.GetShortName());
                // The level is passed directly as IssueLevel.Error, which is the same level given
                // to the base constructor.
                Issue issue = new Issue(IssueLevel.Error, Id, Message, Description, Implications,
                                        CorrectiveAction, description,
                                        odxElement.OdxFileInfo.FileName, odxElement.GetXPath(VXPathType.AsamPath),
                                        odxElement, context.ElementContext);
                context.Publisher.OnIssue(issue);
            }
        }

        public override void RegisterInConfiguration(Configuration configuration)
        {
            configuration.Rules[VOdxTagEnum.ePDX_TAG_VENDOR_SPECIFIC_COMM_DATA].Add(this);
            configuration.Rules[VOdxTagEnum.ePDX_TAG_COM_PARAM_REF].Add(this);
            configuration.Rules[VOdxTagEnum.ePDX_TAG_COMPARAM_SPEC_SNREF].Add(this);
        }
    }
}
