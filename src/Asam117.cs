using System;

using Vector.ODX201Access;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
	/// <summary>
	/// Asam117: Check a COMPU-METHOD
	/// </summary>
	internal class Asam117 : Rule
	{
		#region Constructor
		/// -----------------------------------------------------------------------------
		/// <summary>
		/// Standard constructor
		/// </summary>
		/// -----------------------------------------------------------------------------
		internal Asam117()
			: base("Asam117",
				   IssueLevel.Error,
				   "Invalid COMPU-SCALE for DATA-OBJECT-PROP with DIAG-CODED-TYPE is string type", // Text of the rule violation
				   "If the DIAG-CODED-TYPE of a DATA-OBJECT-PROP is defined as a string type the definition of a range " +
				   "for COMPU-METHOD/CATEGORY[TEXTTABLE]/COMPU-SCALES/COMPU-SCALE is not allowed. In this case LOWER-LIMIT/CONTENT " +
				   "must be identical with UPPER-LIMIT/CONTENT.",
				   "COMPU-METHOD cannot be evaluated properly",
				   "Correct the equality of LOWER-LIMIT/CONTENT and UPPER-LIMIT/CONTENT")
		{
		}
		#endregion Constructor

		#region Attributes
		#endregion Attributes

		#region Public methods ****************************************************
		/// -----------------------------------------------------------------------------
		/// <summary>
		/// To verify the current FocusOdxNode, raise an Issue in case of a rule violation.
		/// </summary>
		/// <param name="context">Issue lists are raised in this object</param>
		/// -----------------------------------------------------------------------------
		public override void Apply(Context context)
		{
			context.Publisher.OnRule(this);
			VOdxElement lFocusOdxNode = context.FocusOdxNode;
			context.Publisher.OnDebugInfo(Id + " @" + lFocusOdxNode.GetXPath());

			VCompuMethod lCompuMethod = context.FocusOdxNode as VCompuMethod;
			if (lCompuMethod == null) { return; }

			// Only TEXTTABLE compu methods are checked.
			if (lCompuMethod.GetCategory().Equals(VCompuMethod.VCompuCategory.TEXTTABLE))
			{

				// Only string-typed data with a COMPU-INTERNAL-TO-PHYS section is checked.
				if (lCompuMethod.HasCompuInternalToPhys() && DataTypeHelper.DataTypeIsString(lCompuMethod, true, false))
				{
					VCompuScaleCollection lCompuScaleCollection = CompuMethodHelper.GetCompuScaleCollection(lCompuMethod, true);
					if (lCompuScaleCollection != null)
					{
						for (int lIndex = 0; lIndex < lCompuScaleCollection.Count(); lIndex++)
						{
							if (!IsValidCompuScale(lCompuScaleCollection[lIndex]))
							{
								// Scales are reported 1-based, so index 0 appears as "No. 1".
								string lIssueMessage = string.Format("Within COMPU-INTERNAL-TO-PHYS, COMPU-SCALE No. {0} has limits defining a range although the data type is of string type.", (lIndex + 1));
								Issue lIssue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction,
											lIssueMessage,
											lFocusOdxNode.OdxFileInfo.FileName, lFocusOdxNode.GetXPath(),
											lFocusOdxNode, context.ElementContext);
								context.Publisher.OnIssue(lIssue);
							}
						}
					}
				}
			}
		}

		/// -----------------------------------------------------------------------------
		/// <summary>
		/// Checks if the lower and upper limits are identical.
		/// </summary>
		/// <param name="compuScale">The compu scale to check</param>
		/// <returns>true if the upper and lower limit are not defined or if both are defined and identical</returns>
		/// -----------------------------------------------------------------------------
		private static Boolean IsValidCompuScale(VCompuScale compuScale)
		{
			// A null scale is not reported.
			if (compuScale == null)
				return true;

			// A scale with only one limit, or none, is accepted; only two differing limits form a
			// range.
			return
				!compuScale.HasLowerLimit() ||
				!compuScale.HasUpperLimit() ||
				compuScale.GetLowerLimit().GetBaseMember().Equals(compuScale.GetUpperLimit().GetBaseMember());
		}

		/// -----------------------------------------------------------------------------
		/// <summary>
		/// The configuration object calls this method when registering all rules to which
		/// rule set.
		/// Rule implementations must register for all applicable tag IDs.
		/// </summary>
		/// <param name="configuration">The current configuration object</param>
		/// -----------------------------------------------------------------------------
		public override void RegisterInConfiguration(Configuration configuration)
		{
			configuration.Rules[VOdxTagEnum.COMPU_METHOD].Add(this);
		}
		#endregion Public methods
	}
}
