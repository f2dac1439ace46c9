/*
 * Checks that a RESERVED parameter specifies CODED-VALUE and DIAG-CODED-TYPE together, or neither
 * of them. Apply returns early in those two consistent cases. By the time the issue branches run,
 * exactly one of the two elements is present, so exactly one issue is published and it names the
 * missing element.
 */
using Vector.ODX201Access;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    /// <summary>
    /// Asam118: Check a RESERVED
    /// </summary>
    internal class Asam118 : Rule
    {
        #region Constructor
        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Standard constructor
        /// </summary>
        /// -----------------------------------------------------------------------------
        internal Asam118()
            : base("Asam118",
                   IssueLevel.Error,
                   "Specification CODED-VALUE or DIAG-CODED-TYPE is missing", // Text of the rule violation
                   "PARAM of type RESERVED may only specify CODED-VALUE if DIAG-CODED-TYPE is specified and vice versa " +
                   "(CODED-VALUE and DIAG-CODED-TYPE must only be specified together)",
				   "PARAM cannot be evaluated properly",
				   "Add missing CODED-VALUE or DIAG-CODED-TYPE")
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
			// The debug line is published before the type check, so it appears for every node
			// dispatched to this rule.
			context.Publisher.OnDebugInfo(Id + " @" + lFocusOdxNode.GetXPath());

			VReserved lReserved = context.FocusOdxNode as VReserved;
			if (lReserved == null) { return; }


			// Both elements absent is a consistent case and raises nothing.
			if (!lReserved.HasCodedValue() && !lReserved.HasDiagCodedType()) { return; }

			// Both present is the other consistent case. Past this line, exactly one of
			// HasCodedValue and HasDiagCodedType is true.
			if ((lReserved.HasCodedValue() && lReserved.HasDiagCodedType())) { return; }


			// This branch covers a DIAG-CODED-TYPE without a CODED-VALUE, and the next covers the
			// reverse. Given the returns above, the two conditions cannot both hold, so the order
			// of the branches does not change the result.
			if (!lReserved.HasCodedValue() && lReserved.HasDiagCodedType())
			{
				// Both messages identify the parameter by its short name.
				string lIssueMessage = string.Format("PARAM '{0}' of type RESERVED has specified DIAG-CODED-TYPE but no CODED-VALUE", lReserved.GetShortName());
				Issue lIssue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction,
							lIssueMessage,
							lFocusOdxNode.OdxFileInfo.FileName, lFocusOdxNode.GetXPath(),
							lFocusOdxNode, context.ElementContext);
				context.Publisher.OnIssue(lIssue);
			}
			// This branch is reached only when a CODED-VALUE stands alone, and its message names
			// the DIAG-CODED-TYPE as missing.
			if (!lReserved.HasDiagCodedType() && lReserved.HasCodedValue())
			{
				string lIssueMessage = string.Format("PARAM '{0}' of type RESERVED has specified CODED-VALUE but no DIAG-CODED-TYPE", lReserved.GetShortName());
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
            // RESERVED is the only tag this rule handles.
            configuration.Rules[VOdxTagEnum.RESERVED].Add(this);
        }
        #endregion Public methods
    }
}
