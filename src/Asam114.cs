using Vector.ODX201Access;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    /// <summary>
    /// Asam114: Check a LEADING-LENGTH-INFO-TYPE and a MIN-MAX-LENGTH-TYPE
    /// </summary>
    internal class Asam114 : Rule
    {

		#region Constructor
		/// -----------------------------------------------------------------------------
		/// <summary>
		/// Standard constructor
		/// </summary>
		/// -----------------------------------------------------------------------------
		internal Asam114()
			: base("Asam114",
				   IssueLevel.Error,
				   "Invalid LENGTH-TYPE for numeric DIAG-CODED-TYPE's BASE-DATA-TYPE", // Text of the rule violation
				   "For DIAG-CODED-TYPE with BASE-DATA-TYPE is numeric {A_INT32, A_UINT32, A_FLOAT32, A_FLOAT64} only STANDARD-LENGTH-TYPE and " +
				   "PARAM-LENGTH-INFO-TYPE can be used.",
				   "DOP cannot be evaluated properly",
				   "Correct LENGTH-TYPE respective DIAG-CODED-TYPE's BASE-DATA-TYPE.")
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

						// Registered only for MIN-MAX-LENGTH-TYPE and LEADING-LENGTH-INFO-TYPE, so
						// reaching here means the length type itself is one the rule forbids for
						// numeric data.
						VDiagCodedType lDiagCodedType = context.FocusOdxNode as VDiagCodedType;
						if (lDiagCodedType == null) { return; }

						// A numeric base data type is the violation; non-numeric ones may use
						// these length types.
						if (DataTypeHelper.DataTypeIsNumeric(lDiagCodedType.GetBaseDataType()))
						{
							// The tag name of the focus node is reported as the offending
							// LENGTH-TYPE.
							string lDiagCodedTypeName = VOdxTagEnumMapper.EnumToChar(lDiagCodedType.GetOdxTag());
							string lIssueMessage = string.Format("Invalid LENGTH-TYPE '{0}' for numeric DIAG-CODED-TYPE's BASE-DATA-TYPE", lDiagCodedTypeName);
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
            configuration.Rules[VOdxTagEnum.MIN_MAX_LENGTH_TYPE].Add(this);
			configuration.Rules[VOdxTagEnum.LEADING_LENGTH_INFO_TYPE].Add(this);
		}
        #endregion Public methods
    }
}
