using System;

using Vector.ODX201Access;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;
using Vector.ODXToolset.ODX201Tools;

namespace Vector.ODX201AsamRuleSet
{
	/// <summary>
	/// asam125
	/// </summary>
	internal class Asam125 : Rule
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Asam125"/> class.
		/// </summary>
		internal Asam125()
			: base("Asam125", IssueLevel.Error, "Invalid PHYS-CONSTANT-VALUE",
					"The value of PHYS-CONSTANT-VALUE must be interpretable with the type of the referenced DATA-OBJECT-PROP/PHYSICAL-DATA-TYPE/BASE-DATA-TYPE",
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
			// The rule is announced before filtering, as in the other rules.
			context.Publisher.OnRule(this);
			VOdxElement odxElement = context.FocusOdxNode;
			context.Publisher.OnDebugInfo(Id + " @" + odxElement.GetXPath(VXPathType.OdxId));

			// valid if no PHYS-CONSTANT-VALUE present
			VPhysConst physConstElement = context.FocusOdxNode as VPhysConst;
			// Only PHYS-CONST elements are checked.
			if (physConstElement == null)
			{
				return;
			}
			string physConstantValue = physConstElement.GetPhysConstantValue();
			// A missing PHYS-CONSTANT-VALUE counts as valid, and no issue is raised.
			if (physConstantValue == null)
			{
				return;
			}
			// Unlike the VALUE rules, this one resolves a DATA-OBJECT-PROP link rather than a
			// general DOP, and an unresolved link ends the check.
			VDataObjectProp dataObjectProp = LinkResolveHelper.GetDataObjectPropFromLink(physConstElement.GetDataObjectPropLink(), context.ElementContext.DiagLayer);
			if (dataObjectProp == null)
			{
				return;
			}

			// physical constant value corresponding to type is not valid
			ValueValidationHelper.ValidityResult validityResult;
			string codedValue;
			// The coded output is discarded; only the flag and the validity result decide the
			// outcome.
			if (!ValueValidationHelper.GetCodedFromPhysicalValue(physConstantValue, dataObjectProp,
																 context.ElementContext.DiagLayer, out codedValue, out validityResult))
			{
				// Only a type mismatch is reported, and range failures are left to Asam126.
				if (validityResult.Equals(ValueValidationHelper.ValidityResult.NotOfRequiredType))
				{
					string description =
						string.Format("Invalid PHYS-CONSTANT-VALUE's '{0}' value '{1}' is not of the required DATA-OBJECT-PROP's '{2}' PHYSICAL-DATA-TYPE/BASE-DATA-TYPE",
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
			// Runs only for PHYS-CONST nodes.
			configuration.Rules[VOdxTagEnum.TAG_PHYS_CONST].Add(this);
		}
	}
}
