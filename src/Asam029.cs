/*
 * Reports an error for a LAYER-REF whose resolved target is neither a BASE-VARIANT nor an
 * ECU-VARIANT. Apply accepts the two allowed variant types by returning early. For any other
 * target it builds a message naming the target and, when one encloses the link, the
 * ECU-MEM-CONNECTOR. RegisterInConfiguration binds the rule to LAYER-REF tags.
 */
using System;
using Vector.ODXToolset.ODX201Model;
using Vector.ODX201Access;
using Vector.EffectiveODXChecker;
using Vector.ODX201Rules;

namespace Vector.ODX201AsamRuleSet
{
    class Asam029 : Rule
    {
        internal Asam029()
            : base("Asam029",
                   IssueLevel.Error,
                   "Invalid LAYER-REF within ECU-MEM-CONNECTOR",
                   "Only ECU-VARIANT and BASE-VARIANT are valid types for reference by the LAYER-REF attribute "
                    + "of ECU-MEM-CONNECTOR. Check that the list of LAYERs refered to only contain these types.",
                   "LAYER-REF cannot be evaluated properly",
                   "Reference only BASE-VARIANTs respective ECU-VARIANTs via LAYER-REF within ECU-MEM-CONNECTOR.")
        { }

        public override void Apply(Context context)
        {
            // As in the other rules, the rule and the debug XPath are published before the type
            // filter runs.
            context.Publisher.OnRule(this);

            VOdxElement odxElement = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(Id + " @" + odxElement.GetXPath(VXPathType.AsamPath));

            // Descend
            VHierarchyElementLink hierarchyElementLink = context.FocusOdxNode as VHierarchyElementLink;
            if (hierarchyElementLink == null)
            {
                return;
            }

            // A LAYER-REF whose target does not resolve produces no issue here; only resolved
            // targets are type-checked.
            if (hierarchyElementLink.HasHierarchyElement())
            {
                VHierarchyElement hierarchyElement = hierarchyElementLink.GetHierarchyElement();

                // Each allowed type is tested with an as-cast, so subclasses of VBaseVariant or
                // VEcuVariant also pass.
                VBaseVariant baseVariant = hierarchyElement as VBaseVariant;
                if (baseVariant != null)
                {
                    return;
                }

                VEcuVariant ecuVariant = hierarchyElement as VEcuVariant;
                if (ecuVariant != null)
                {
                    return;
                }

                VEcuMemConnector connector = ModelHelpers.GetParentElement(hierarchyElementLink, VOdxTagEnum.ePDX_TAG_ECU_MEM_CONNECTOR)
                                                                as VEcuMemConnector;
                // With no enclosing ECU-MEM-CONNECTOR the issue is still published, and the
                // message shows the connector name as ''.
                String ecuMemConnectorName = connector != null ? connector.GetShortName() : String.Empty;

                String description = String.Format(
                    "Hierarchy element '{0}' referenced via LAYER-REF within ECU-MEM-Connector '{1}' is neither of "
                    + "type BASE-VARIANT nor of type ECU-VARIANT", hierarchyElement.GetShortName(), ecuMemConnectorName);

                Issue issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, description,
                                        odxElement.OdxFileInfo.FileName, odxElement.GetXPath(VXPathType.AsamPath),
                                        odxElement, context.ElementContext);
                context.Publisher.OnIssue(issue);
            }
        }

        public override void RegisterInConfiguration(Configuration configuration)
        {
            configuration.Rules[VOdxTagEnum.ePDX_TAG_LAYER_REF].Add(this);
        }
    }

}
