/*
 * Checks that the DOP referenced by a LENGTH-KEY parameter has a PHYSICAL-TYPE whose base data
 * type is A_UINT32. Apply resolves the DOP link through LinkResolveHelper in the current layer and
 * returns without an issue when the link yields no DOP. Otherwise it publishes at most one of two
 * issues: one for a wrong base data type, or one for a missing PHYSICAL-TYPE.
 */
using System;

using Vector.ODX201Access;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    /// <summary>
    /// Asam116: Check a LENGTH-KEY
    /// </summary>
    internal class Asam116 : Rule
    {
		#region Constructor
		/// -----------------------------------------------------------------------------
		/// <summary>
		/// Standard constructor
		/// </summary>
		/// -----------------------------------------------------------------------------
		internal Asam116()
			: base("Asam116",
				   IssueLevel.Error,
				   "PARAM of Type LENGTH-KEY allowed only simple DOPs with PHYSICAL-TYPE/BASE-DATA-TYPE = A_UNIT32.", // Text of the rule violation
				   "Within PARAM of type LENGTH-KEY only simple DOPs with PHYSICAL-TYPE/BASE-DATA-TYPE = A_UNIT32 are allowed.",
				   "PARAM cannot be evaluated properly",
				   "Make sure that the PARAM of Type LENGTH-KEY referenced DOP a simple DOP with PHYSICAL-TYPE/BASE-DATA-TYPE = A_UNIT32.")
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

						// The cast guards against other node types; a focus node that is not a
						// LENGTH-KEY returns at once.
						VLengthKey lLengthKey = context.FocusOdxNode as VLengthKey;
						if (lLengthKey == null) { return; }

						// The link is resolved against the current layer. A null result ends the
						// check without an issue, so a DOP that cannot be found is not reported by
						// this rule.
						VDataObjectProp lDataObjectProp = LinkResolveHelper.GetDataObjectPropFromLink(lLengthKey.GetDataObjectPropLink(), context.ElementContext.DiagLayer);
						if (lDataObjectProp == null) { return; }

						if (lDataObjectProp.HasPhysicalType())
						{
							VPhysicalType lPhysicalType = lDataObjectProp.GetPhysicalType();
							var lBaseDataType = lPhysicalType.GetBaseDataType();

							// Only A_UINT32 passes. A_INT32 or any floating-point type is reported
							// in the same way as any other type.
							if (lBaseDataType != VPhysicalType.VPhysicalDataType.A_UINT32)
							{
								// Both messages name the parameter by its short name.
								string lIssueMessage = string.Format("The PARAM '{0}' of Type LENGTH-KEY refer not a DOP with a PHYSICAL-TYPE/BASE-DATA-TYPE = A_UNIT32.",
									lLengthKey.GetShortName());
								Issue lIssue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction,
											lIssueMessage,
											lFocusOdxNode.OdxFileInfo.FileName, lFocusOdxNode.GetXPath(),
											lFocusOdxNode, context.ElementContext);
								context.Publisher.OnIssue(lIssue);
							}
						}
						else
						{
							// A DOP without a PHYSICAL-TYPE counts as a violation here, unlike
							// Asam112, which skips such a DOP.
							string lIssueMessage = string.Format("The PARAM '{0}' of Type LENGTH-KEY refer not a DOP with a PHYSICAL-TYPE.", lLengthKey.GetShortName());
							Issue lIssue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction,
										lIssueMessage,
										lFocusOdxNode.OdxFileInfo.FileName, lFocusOdxNode.GetXPath(),
										lFocusOdxNode, context.ElementContext);
							context.Publisher.OnIssue(lIssue);
						}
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
			// Only LENGTH-KEY nodes dispatch to this rule, so the type test in Apply acts only as
			// a guard.
			configuration.Rules[VOdxTagEnum.LENGTH_KEY].Add(this);
		}
        #endregion Public methods
    }
}
