using System;

using Vector.ODX201Access;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;
using Vector.ODXToolset.ODX201Tools;

namespace Vector.ODX201AsamRuleSet
{
	/// <summary>
	/// asam124
	/// </summary>
	internal class Asam124 : Rule
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Asam124"/> class.
		/// </summary>
		internal Asam124()
			: base("Asam124", IssueLevel.Error, "Invalid PHYSICAL-DEFAULT-VALUE",
					"The value of PHYSICAL-DEFAULT-VALUE must be within the range of the referenced DATA-OBJECT-PROP/INTERNAL-CONSTR",
					"PHYSICAL-DEFAULT-VALUE cannot be evaluated properly",
					"Change PHYSICAL-DEFAULT-VALUE")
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

			// valid if no PHYSICAL-DEFAULT-VALUE present
			VValue valueElement = context.FocusOdxNode as VValue;
			// Nodes that are not VALUE elements are ignored.
			if (valueElement == null)
			{
				return;
			}
			string physicalDefaultValue = valueElement.GetPhysicalDefaultValue();
			// A missing PHYSICAL-DEFAULT-VALUE counts as valid.
			if (physicalDefaultValue == null)
			{
				return;
			}
			// An unresolved DOP link stops the check without raising an issue.
			VDopBase dopBase = LinkResolveHelper.GetDopBaseFromLink(valueElement.GetDopBaseLink(), context.ElementContext.DiagLayer);
			if (dopBase == null)
			{
				return;
			}

			// physical default value not within the valid range
			ValueValidationHelper.ValidityResult validityResult;
			string codedValue;
			// The same conversion is used as in Asam123, but this rule keeps only the range
			// result.
			if (!ValueValidationHelper.GetCodedFromPhysicalValue(physicalDefaultValue, dopBase,
																 context.ElementContext.DiagLayer, out codedValue, out validityResult))
			{
				// Only LimitCannotBeEvaluated is reported here, while type failures are left to
				// Asam123.
				if (validityResult.Equals(ValueValidationHelper.ValidityResult.LimitCannotBeEvaluated))
				{
					string description =
						string.Format("Invalid VALUE's '{0}' PHYSICAL-DEFAULT-VALUE '{1}' corresponding internal value is not valid due to DATA-OBJECT-PROP's '{2}' INTERNAL-CONSTR/SCALE-CONSTR",
									  valueElement.GetShortName(), physicalDefaultValue, dopBase.GetShortName());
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
			// Runs only for VALUE nodes, the same trigger as Asam123.
			configuration.Rules[VOdxTagEnum.TAG_VALUE].Add(this);
		}
	}
}
