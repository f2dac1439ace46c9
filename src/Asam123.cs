/*
 * Checks that a VALUE element's PHYSICAL-DEFAULT-VALUE can be converted into a coded value through
 * the DOP its link points to, and publishes an error when that fails. Apply stops without an issue
 * when the focus node is not a VValue, carries no default value, or the DOP link does not resolve
 * in the current diag layer. Of the conversion failures, only a type mismatch and a plain invalid
 * value are reported here. RegisterInConfiguration makes the rule run for VALUE tags.
 */
using System;

using Vector.ODX201Access;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;
using Vector.ODXToolset.ODX201Tools;

namespace Vector.ODX201AsamRuleSet
{
	/// <summary>
	/// asam123 
	/// </summary>
	internal class Asam123 : Rule
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Asam123"/> class.
		/// </summary>
		internal Asam123()
			: base("Asam123", IssueLevel.Error, "Invalid PHYSICAL-DEFAULT-VALUE",
					"The value of PHYSICAL-DEFAULT-VALUE must be interpretable with the type of the referenced DATA-OBJECT-PROP/PHYSICAL-DATA-TYPE/BASE-DATA-TYPE.",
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
			// Announces the rule before any check, so the debug line and any issue that follow are
			// attributed to it.
			context.Publisher.OnRule(this);
			VOdxElement odxElement = context.FocusOdxNode;
			context.Publisher.OnDebugInfo(Id + " @" + odxElement.GetXPath(VXPathType.OdxId));

			// valid if no PHYSICAL-DEFAULT-VALUE present
			VValue valueElement = context.FocusOdxNode as VValue;
			// Elements of other types produce no issue from this rule.
			if (valueElement == null)
			{
				return;
			}
			// A null result means the VALUE has no PHYSICAL-DEFAULT-VALUE; an empty string is not
			// null and still goes on to the conversion.
			string physicalDefaultValue = valueElement.GetPhysicalDefaultValue();
			if (physicalDefaultValue == null)
			{
				return;
			}
			// The link is resolved within the diag layer of the element context; an unresolved
			// link ends the check silently.
			VDopBase dopBase = LinkResolveHelper.GetDopBaseFromLink(valueElement.GetDopBaseLink(), context.ElementContext.DiagLayer);
			if (dopBase == null)
			{
				return;
			}

			// physical default value corresponding to type is not valid
			ValueValidationHelper.ValidityResult validityResult;
			string codedValue;
			// The converted codedValue is never used, since only the success flag and
			// validityResult decide the outcome; a successful conversion raises nothing.
			if (!ValueValidationHelper.GetCodedFromPhysicalValue(physicalDefaultValue, dopBase,
																 context.ElementContext.DiagLayer, out codedValue, out validityResult))
			{
				// Only NotOfRequiredType and NotValid are reported here, and any other failure
				// result passes through this rule without an issue.
				if (validityResult.Equals(ValueValidationHelper.ValidityResult.NotOfRequiredType))
				{
					string description =
						string.Format("Invalid VALUE's '{0}' PHYSICAL-DEFAULT-VALUE '{1}' is not of the required DATA-OBJECT-PROP's '{2}' PHYSICAL-DATA-TYPE/BASE-DATA-TYPE",
									  valueElement.GetShortName(), physicalDefaultValue, dopBase.GetShortName());
					Issue issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, description,
											odxElement.OdxFileInfo.FileName, odxElement.GetXPath(VXPathType.OdxId), odxElement, context.ElementContext);
					context.Publisher.OnIssue(issue);
				}
				// A value outside the DOP's constraints (LimitCannotBeEvaluated) is Asam124's finding.
				else if ( validityResult.Equals(ValueValidationHelper.ValidityResult.NotValid))
				{
					// NotValid covers a value that has the right type yet still cannot be
					// converted, so it gets a separate explanation text.
					string description =
						string.Format("Invalid VALUE's '{0}' PHYSICAL-DEFAULT-VALUE '{1}' is not valid although it's of the required DATA-OBJECT-PROP's '{2}' PHYSICAL-DATA-TYPE/BASE-DATA-TYPE",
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
			// Asam124 and Asam127 also register on TAG_VALUE, so one VALUE element is checked by
			// all three rules.
			configuration.Rules[VOdxTagEnum.TAG_VALUE].Add(this);
		}
	}
}
