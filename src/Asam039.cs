/*
 * Reports an error for a base or ECU variant whose inheritance hierarchy contains no PROTOCOL
 * layer. Apply builds an InheritedDiagLayerView over the focus VDiagLayer and walks the layers it
 * returns. The first VProtocol found ends the check with no issue. Only when the walk finishes
 * without finding one is a single issue published for the focus layer.
 */
using Vector.ODX201Access;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    /// <summary>
    /// Asam039
    /// </summary>
    internal class Asam039 : Rule
    {
        internal Asam039()
            : base("Asam039", IssueLevel.Error, "DIAG-LAYER without PROTOCOL in its inheritance hierarchy", "At least one potocol layer must exist in the inheritance hierarchy of DIAG-LAYERS.", "PROTOCOL layer is missing in inheritance hierarchy", "Add PROTOCOL via PARENT-REF in current DIAG-LAYER or in a DIAG-LAYER of its inheritance hierarchy")
        {
        }

        public override void Apply(Context context)
        {
            context.Publisher.OnRule(this);
            VOdxElement focusOdxNode = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(Id + " @" + focusOdxNode.GetXPath(VXPathType.ExternalDataAccessCpp));

            var diagLayer = context.FocusOdxNode as VDiagLayer;
            if (diagLayer == null)
            {
                return;
            }

            // The loop accepts a VProtocol at any position in the list; an empty list of inherited
            // layers leads straight to the issue.
            var containerView = new InheritedDiagLayerView(diagLayer);
            foreach (var layer in containerView.GetInheritedLayers())
            {
                if (layer is VProtocol) return;
            }

            // The detail text names the layer by its SHORT-NAME, e.g. "DIAG-LAYER 'X' has no
            // PROTOCOL in its inheritance hierarchy", and the issue is located at the focus layer.
            string tmp = string.Format("DIAG-LAYER '{0}' has no PROTOCOL in its inheritance hierarchy", diagLayer.GetShortName());
            var issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction,
                    tmp, focusOdxNode.OdxFileInfo.FileName, focusOdxNode.GetXPath(VXPathType.ExternalDataAccessCpp),
                    focusOdxNode, context.ElementContext);
            context.Publisher.OnIssue(issue);
        }

        /// <summary>
        /// Only the variants are registered: a PROTOCOL is itself the PROTOCOL of its hierarchy.
        /// </summary>
        public override void RegisterInConfiguration(Configuration configuration)
        {
            configuration.Rules[VOdxTagEnum.EcuVariantTag].Add(this);
            configuration.Rules[VOdxTagEnum.BaseVariantTag].Add(this);
        }
    }
}
