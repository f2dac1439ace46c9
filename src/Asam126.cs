using System;

using Vector.ODX201Access;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;
using Vector.ODXToolset.ODX201Tools;

namespace Vector.ODX201AsamRuleSet
{
	/// <summary>
	/// asam126
	/// </summary>
	internal class Asam126 : Rule
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Asam126"/> class.
		/// </summary>
		internal Asam126()
			: base("Asam126", IssueLevel.Error, "Invalid PHYS-CONSTANT-VALUE",
					"The value of PHYS-CONSTANT-VALUE must be within the range of the referenced DATA-OBJECT-PROP/INTERNAL-CONSTR",
					"PHYS-CONSTANT-VALUE cannot be evaluated properly",
					"Change PHYS-CONSTANT-VALUE")
		{
		}

		/// <summary>
		/// Apply the rule.
		/// </summary>
		/// <param name="context">The rule context.</param>
		public override void Apply(Context context)
		{
			context.Publisher.OnRule(this);
			VOdxElement odxElement = context.FocusOdxNode;
			context.Publisher.OnDebugInfo(Id + " @" + odxElement.GetXPath(VXPathType.OdxId));

			// valid if no PHYS-CONSTANT-VALUE present
			VPhysConst physConstElement = context.FocusOdxNode as VPhysConst;
			// Nodes that are not PHYS-CONST elements are ignored.
			if (physConstElement == null)
			{
				return;
			}
			string physConstantValue = physConstElement.GetPhysConstantValue();
			// A missing PHYS-CONSTANT-VALUE counts as valid.
			if (physConstantValue == null)
			{
				return;
			}
			// An unresolved DATA-OBJECT-PROP link stops the check without raising an issue.
			VDataObjectProp dataObjectProp = LinkResolveHelper.GetDataObjectPropFromLink(physConstElement.GetDataObjectPropLink(), context.ElementContext.DiagLayer);
			if (dataObjectProp == null)
			{
				return;
			}

			// physical constant value not within the valid range
			ValueValidationHelper.ValidityResult validityResult;
			string codedValue;
			// This is the same conversion as in Asam125, but here only the range result matters.
			if (!ValueValidationHelper.GetCodedFromPhysicalValue(physConstantValue, dataObjectProp,
																 context.ElementContext.DiagLayer, out codedValue, out validityResult))
			{
				// Only LimitCannotBeEvaluated is reported, and type mismatches are left to
				// Asam125.
				if (validityResult.Equals(ValueValidationHelper.ValidityResult.LimitCannotBeEvaluated))
				{
					string description =
						string.Format("Invalid PHYS-CONSTANT-VALUE's '{0}' value '{1}' corresponding internal value is not valid due to DATA-OBJECT-PROP's '{2}' INTERNAL-CONSTR/SCALE-CONSTR",
									  physConstElement.GetShortName(), physConstantValue, dataObjectProp.GetShortName());
					Issue issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, description,
											odxElement.OdxFileInfo.FileName, odxElement.GetXPath(VXPathType.OdxId), odxElement, context.ElementContext);
					context.Publisher.OnIssue(issue);
				}

			}
		}

		/// <summary>
		/// Register this rule in the given configuration.
		/// </summary>
		/// <param name="configuration">The configuration to register with.</param>
		public override void RegisterInConfiguration(Configuration configuration)
		{
			// Runs only for PHYS-CONST nodes, the same trigger as Asam125.
			configuration.Rules[VOdxTagEnum.TAG_PHYS_CONST].Add(this);
		}
	}
}
