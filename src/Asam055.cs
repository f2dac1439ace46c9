/*
 * Reports a DIAG-LAYER that imports, through an ECU-SHARED-DATA link, an ECU-SHARED-DATA that
 * already appears in its inherited view. Apply narrows the focus node to a VDiagLayer that is also
 * a VHierarchyElement with such links. It then builds an InheritedDiagLayerView of the layer and
 * looks up each link's target in it. The rule and debug notices are published for every node
 * before these type tests.
 */
using System;
using System.Linq;
using Vector.ODX201Access;
using Vector.ODXToolset.ODX201Model;
using Vector.ODX201Rules;

namespace Vector.ODX201AsamRuleSet
{
    class Asam055:Rule
    {
        #region Methods
        internal Asam055() : base(
             "Asam055",
             IssueLevel.HighPriority,
             "DIAG-LAYER import an already inherited ECU-SHARED-DATA",
             "Between a pair of DIAG-LAYER objects may exist either a transitive value inheritance relationship or an import relationship. The existence of both kinds of relationships for the same pair of objects is prohibited.",
            "DIAG-LAYER cannot be evaluated properly",
            "Remove IMPORT-REF or PARENT-REF"
                 )
        { }
        /// <see cref="Vector.ODX201Rules.Rule"/>
        public override void Apply(Context context)
        {
            context.Publisher.OnRule(this);
            VOdxElement currItem = context.FocusOdxNode;

            context.Publisher.OnDebugInfo(String.Format("{0} @{1}", base.Id, currItem.GetXPath(VXPathType.LogicalLink)));
            VDiagLayer diagLayer = context.FocusOdxNode as VDiagLayer;
            if (diagLayer != null)
            {
                // Only layers that are also hierarchy elements are searched for ECU-SHARED-DATA
                // links. Other layers pass without a check.
                VHierarchyElement hierarchyElement = diagLayer as VHierarchyElement;
                if (hierarchyElement != null)
                {
                    if (hierarchyElement.HasEcuSharedDataLinkCollection())
                    {
                        InheritedDiagLayerView inheritedDiagLayerView = new InheritedDiagLayerView(diagLayer);
                        // An empty inherited view cannot contain any target, so the link scan is
                        // skipped.
                        if (inheritedDiagLayerView.Count() != 0)
                        {                            
                            foreach (VEcuSharedDataLink ecuSharedDataLink in hierarchyElement.EcuSharedDataLinkCollection())
                            {                                
                                // Links without a resolved ECU-SHARED-DATA are skipped, since
                                // there is nothing to look up in the view.
                                if (ecuSharedDataLink.HasEcuSharedData() && (inheritedDiagLayerView.Contains(ecuSharedDataLink.GetEcuSharedData())))
                                {
                                    string internalDetail = string.Format("DIAG-LAYER '{0}' imports ECU-SHARED-DATA '{1}' although it's in its inheritance hierarchy", diagLayer.GetShortName(), ecuSharedDataLink.GetEcuSharedData().GetShortName());
                                    Issue newIssue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, internalDetail, currItem.OdxFileInfo.FileName, currItem.GetXPath(VXPathType.LogicalLink), currItem, context.ElementContext);
                                    context.Publisher.OnIssue(newIssue);
                                    // The scan stops at the first offending link, so a layer gets
                                    // at most one issue even when several imports overlap its
                                    // inheritance.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <see cref="Vector.ODX201Rules.Rule.RegisterInConfiguration"/>
        public override void RegisterInConfiguration(Configuration configuration)
        {
            // The same rule instance is filed under all four diagnostic layer tags: BASE-VARIANT,
            // ECU-VARIANT, ECU-SHARED-DATA and FUNCTIONAL-GROUP.
            configuration.Rules[VOdxTagEnum.BASE_VARIANT].Add(this);
            configuration.Rules[VOdxTagEnum.ECU_VARIANT].Add(this);
            configuration.Rules[VOdxTagEnum.ECU_SHARED_DATA].Add(this);
            configuration.Rules[VOdxTagEnum.FUNCTIONAL_GROUP].Add(this);            
        }

        #endregion
    }
}
