/*
 * Reports DOPs used in a REQUEST, POS-RESPONSE, NEG-RESPONSE or GLOBAL-NEG-RESPONSE whose
 * PARAM-LENGTH-INFO-TYPE points to a LENGTH-KEY that the same message does not contain. A
 * LengthKeyDopAndParamTraverser built for the current layer is dispatched on the focus node and
 * fills two lists: DOPs to inspect and the LENGTH-KEYs it found. Apply then checks each DOP's
 * resolved LENGTH-KEY against the second list. It publishes one issue per DOP whose key is absent.
 */
using System;

using Vector.ODX201Access;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    /// <summary>
    /// Asam115: Check a REQUEST, a POS-RESPONSE, a NEG-RESPONSE, a GLOBAL-NEG-RESPONSE
    /// </summary>
    internal class Asam115 : Rule
    {
		#region Constructor
		/// -----------------------------------------------------------------------------
		/// <summary>
		/// Standard constructor
		/// </summary>
		/// -----------------------------------------------------------------------------
		internal Asam115()
			: base("Asam115",
				   IssueLevel.Error,
				   "LENGTH-KEY-REF references no PARAM of type LENGTH-KEY within the same PDU.", // Text of the rule violation
				   "LENGTH-KEY-REF is only allowed to reference PARAM of type LENGTH-KEY within the same PDU.",
				   "Length can not be computed at runtime",
				   "Refer a Param of type LENGTH-KEY within the same PDU.")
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

			// Without a diagnostic layer the traverser cannot be built, so the check ends here,
			// before the debug output.
			VDiagLayer lDiagLayer = context.ElementContext.DiagLayer;
			if (lDiagLayer == null) { return; }

			VOdxElement lFocusOdxNode = context.FocusOdxNode;
			context.Publisher.OnDebugInfo(Id + " @" + lFocusOdxNode.GetXPath());

			LengthKeyDopAndParamTraverser lLengthKeyDopAndParamTraverser = new LengthKeyDopAndParamTraverser(lDiagLayer);
			// The traverser's lists are read only after this dispatch has filled them.
			lLengthKeyDopAndParamTraverser.DispatchOdxElement(lFocusOdxNode);
			// A null or empty DOP list means no DOPs were collected, so nothing is reported.
			if (lLengthKeyDopAndParamTraverser.DopParamLengthInfoList == null) { return; }
			if (lLengthKeyDopAndParamTraverser.DopParamLengthInfoList.Count == 0) { return; }

			foreach (VDataObjectProp lDataObjectProp in lLengthKeyDopAndParamTraverser.DopParamLengthInfoList)
			{
				// Only DOPs whose DIAG-CODED-TYPE is a PARAM-LENGTH-INFO-TYPE are checked; DOPs
				// with other coded types are passed over.
				VParamLengthInfoType lParamLengthInfoType = lDataObjectProp.GetDiagCodedType() as VParamLengthInfoType;
				if (lParamLengthInfoType != null)
				{
					// A key that is not referenced or does not resolve becomes null and is
					// skipped, so an unresolved LENGTH-KEY-REF raises nothing here.
					VLengthKey lLengthKey =
						(lParamLengthInfoType.HasLengthKeyRef() && lParamLengthInfoType.GetLengthKeyRef().HasLengthKey()) ? lParamLengthInfoType.GetLengthKeyRef().GetLengthKey() : null;
					if (lLengthKey != null)
					{
						// A null LengthKeyList is treated as empty, so every resolved key is
						// reported. Membership is tested with Contains on the resolved object.
						if (lLengthKeyDopAndParamTraverser.LengthKeyList == null || !lLengthKeyDopAndParamTraverser.LengthKeyList.Contains(lLengthKey))
						{
							string lTag = VOdxTagEnumMapper.EnumToChar(lFocusOdxNode.GetOdxTag());
							// The focus node is cast to VQualified to get its short name for the
							// message.
							string lFocusNodeName = ((VQualified)lFocusOdxNode).GetShortName();
                            string lIssueMessage = string.Format("The {0}'s '{1}' DataObjectProp's '{2}' referenced LENGTH-KEY '{3}' is not within the same PDU.",
                           lTag, lFocusNodeName, lDataObjectProp.GetShortName(), lLengthKey.GetShortName());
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
            // All four message tags dispatch to this rule; Apply uses the tag only for the message
            // text.
            configuration.Rules[VOdxTagEnum.REQUEST].Add(this);
			configuration.Rules[VOdxTagEnum.POS_RESPONSE].Add(this);
			configuration.Rules[VOdxTagEnum.NEG_RESPONSE].Add(this);
			configuration.Rules[VOdxTagEnum.GLOBAL_NEG_RESPONSE].Add(this);
		}
        #endregion Public methods
    }
}
