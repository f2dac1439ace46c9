/*
 * Reports a DATA-OBJECT-PROP whose unit carries a factor or offset for SI conversion while its
 * PHYSICAL-TYPE base data type is not A_INT32, A_UINT32, A_FLOAT32 or A_FLOAT64. Apply walks a
 * chain of presence checks: unit ref, resolved unit, factor or offset, and physical type. It stops
 * silently at the first check that fails, so a DOP without a physical type raises nothing here. At
 * most one issue is published per DOP, and the DOP is identified by its ID rather than its short
 * name.
 */
using Vector.ODX201Access;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    /// <summary>
    /// Asam112: Check a DATA-OBJECT-PROP
    /// </summary>
    internal class Asam112 : Rule
    {
        #region Constructor
        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Standard constructor
        /// </summary>
        /// -----------------------------------------------------------------------------
        internal Asam112()
            : base("Asam112",
                   IssueLevel.Error,
                   "DATA-OBJECT-PROP with UNIT-REF and the UNIT references a FACTOR-SI-TO-UNIT or OFFSET-SI-TO-UNIT, BASE-DATA-TYPE shall be numeric.", // Text of the rule violation
                   "In case DATA-OBJECT-PROP has a UNIT-REF to a UNIT and UNIT references a FACTOR-SI-TO-UNIT of OFFSET-SI-TO-UNIT, " +
				   "then DATA-OBJECT-PROP/PHYSICAL-TYPE/BASE-DATA-TYPE shall be numeric (A_INT32, A_UNIT32, A_FLOAT32 or" +
				   "A_FLOAT64).",
				   "",
				   "Refer a Unit with BASE-DATA-TYPE numeric.")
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

			VDataObjectProp lDataObjectProp = context.FocusOdxNode as VDataObjectProp;
			if (lDataObjectProp == null) { return; }

			// Each nested check guards the getter that follows it, so an unresolved UNIT-REF ends
			// the check without an issue.
			if (lDataObjectProp.HasUnitRef())
			{
				VUnitLink lUnitLink = lDataObjectProp.GetUnitRef();
				if (lUnitLink != null && lUnitLink.HasUnit())
				{
					VUnit lUnit = lUnitLink.GetUnit();
					// Either conversion value alone is enough to require a numeric type. A unit
					// with neither is accepted whatever the data type.
					if (lUnit.HasFactorSiToUnit() || lUnit.HasOffsetSiToUnit())
					{
						if (lDataObjectProp.HasPhysicalType())
						{
							VPhysicalType lPhysicalType = lDataObjectProp.GetPhysicalType();
							var lBaseDataType = lPhysicalType.GetBaseDataType();

							// The test is a whitelist: every base data type other than these four
							// fails. Accepting another numeric type means adding one more
							// comparison here.
							if(
								(lBaseDataType != VPhysicalType.VPhysicalDataType.A_INT32)&&
								(lBaseDataType != VPhysicalType.VPhysicalDataType.A_UINT32)&&
								(lBaseDataType != VPhysicalType.VPhysicalDataType.A_FLOAT32)&&
								(lBaseDataType != VPhysicalType.VPhysicalDataType.A_FLOAT64)
							)
							{
								// The message names the DOP by GetId(), while the issue location
								// comes from the focus node's file name and XPath.
								string lIssueMessage = string.Format("The BASE-DATA-TYPE of the DATA-OBJECT-PROP '{0}' is not numeric.", lDataObjectProp.GetId());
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
        /// The configuration object calls this method when registering all rules to which
        /// rule set.
        /// Rule implementations must register for all applicable tag IDs.
        /// </summary>
        /// <param name="configuration">The current configuration object</param>
        /// -----------------------------------------------------------------------------
        public override void RegisterInConfiguration(Configuration configuration)
        {
            // Only DATA-OBJECT-PROP nodes are dispatched to this rule, so the cast in Apply acts
            // only as a guard.
            configuration.Rules[VOdxTagEnum.DATA_OBJECT_PROP].Add(this);
        }
        #endregion Public methods
    }
}
