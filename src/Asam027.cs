/*
 * Checks that a LOGICAL-LINK whose BASE-VARIANT has more than one FUNCTIONAL-GROUP or PROTOCOL
 * parent also references one of those parents. Apply collects the inherited layers of the base
 * variant into functional-group and protocol lists. It accepts the link if its functional-group
 * reference matches a collected group or its protocol reference matches a collected protocol.
 * Otherwise it publishes one Error issue. The rule is also registered for ECU-VARIANT and
 * BASE-VARIANT nodes, but Apply returns right after the debug output for any focus node that is
 * not a VLogicalLink.
 */
using System.Collections.Generic;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    class Asam027 : Rule
    {
        #region Construction

        internal Asam027()
            : base("Asam027",
            IssueLevel.Error,
            "Invalid LOGICAL-LINK",
            "In case a BASE-VARIANT inherits from multiple parent DIAG-LAYERs (either FUNCTIONAL-GROUP or PROTOCOL or both), a LOGICAL-LINK for this BASE-VARIANT must also refer to its parent DIAG-LAYER through an ODXLINK to make the LOGICAL-LINK unambiguous.",
            "LOGICAL-LINK cannot be evaluated properly",
            "Correct referenced DIAG-LAYERS to a valid combination.")
		{ }

		#endregion

		#region IRule

		/// <summary>
		/// Performs check, if Check to be performed.
		/// </summary>
		public override void Apply(Context context)
		{
			context.Publisher.OnRule(this);
			VOdxElement element = context.FocusOdxNode;
			context.Publisher.OnDebugInfo(this.Id + " @" + element.GetXPath());
			VLogicalLink logicalLink = context.FocusOdxNode as VLogicalLink;
			if (logicalLink == null)
			{
				return;
			}
			// Without a resolvable BASE-VARIANT there is no parent set to compare against, so no
			// issue is raised.
			if (!logicalLink.HasBaseVariantRef())
			{
				return;
			}
			if (!logicalLink.GetBaseVariantRef().HasBaseVariant())
			{
				return;
			}
			VBaseVariant baseVariant = logicalLink.GetBaseVariantRef().GetBaseVariant();
			if (baseVariant == null)
			{
				return;
			}

			var view = new Vector.ODX201Access.InheritedDiagLayerView(baseVariant);
			List<VFunctionalGroup> parentfgs = new List<VFunctionalGroup>();
			List<VProtocol> parentprots = new List<VProtocol>();
			// Layers of any other kind are ignored and count toward neither list.
			foreach (VDiagLayer layer in view.GetInheritedLayers())
			{
				VFunctionalGroup fg = layer as VFunctionalGroup;
				VProtocol prot = layer as VProtocol;
				if (fg != null)
				{
					parentfgs.Add(fg);
				}
				if (prot != null)
				{
					parentprots.Add(prot);
				}
			}

			// One group plus one protocol gives 2 and the check goes on. A single protocol parent,
			// or none, gives at most 1 and the link is accepted.
			if (parentfgs.Count + parentprots.Count <= 1)
			{
				return;
			}


			VFunctionalGroup groupRef = null;
			if (logicalLink.HasFunctionalGroupRef())
			{
				groupRef = logicalLink.GetFunctionalGroupRef().HasFunctionalGroup() ? logicalLink.GetFunctionalGroupRef().GetFunctionalGroup() : null;
			}
			// A matching functional group is enough, and the protocol reference is then not
			// examined.
			if (groupRef != null)
			{
				foreach (VFunctionalGroup parent in parentfgs)
				{
					if (groupRef.Equals(parent))
					{
						return;
					}
				}
			}

			// This is reached when the group reference is absent, does not resolve or is not a
			// parent. For example, a link naming a non-parent group but a parent protocol still
			// passes.
			VProtocol protocolRef = null;
			if (logicalLink.HasProtocolRef())
			{
				protocolRef = logicalLink.GetProtocolRef().HasProtocol() ? logicalLink.GetProtocolRef().GetProtocol() : null;
			}
			if (protocolRef != null)
			{
				foreach (VProtocol parent in parentprots)
				{
					if (protocolRef.Equals(parent))
					{
						return;
					}
				}
			}


			// One issue is published per LOGICAL-LINK, however many parents the base variant has.
			string message = string.Format("LOGICAL-LINK '{0}' references a BASE-VARIANT '{1}' inheriting from multiple parent DIAG-LAYERs, but none of these is referenced by the LOGICAL-LINK", logicalLink.GetShortName(), baseVariant.GetShortName());
			var issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, message, element.OdxFileInfo.FileName, element.GetXPath(), element, context.ElementContext);
			context.Publisher.OnIssue(issue);

		}

		/// <summary>
		/// Register the rule in the given Configuration
		/// </summary>
		public override void RegisterInConfiguration(Configuration configuration)
		{
			configuration.Rules[VOdxTagEnum.LOGICAL_LINK].Add(this);
			// For these two tags the focus node is a variant, which fails the LOGICAL-LINK cast in
			// Apply.
			configuration.Rules[VOdxTagEnum.ECU_VARIANT].Add(this);
			configuration.Rules[VOdxTagEnum.BASE_VARIANT].Add(this);
		}
		#endregion IRule
	}
}
