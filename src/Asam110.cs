/*
 * Checks a MATCHING-PARAMETER by finding a base variant for the layer under check, resolving the
 * DIAG-COMM-SNREF against it, and handing the DIAG-COMM, the current layer and the
 * OUT-PARAM-IF-SNREF to OutParamIfValidator. Apply returns without an issue whenever one of these
 * pieces is missing. Violations are remembered in a static set keyed by parameter short name and
 * DIAG-COMM XPath, so each pair is reported once. The set is shared by all instances and is
 * cleared by the constructor and by RegisterInConfiguration, so registering the rule starts with
 * an empty set.
 */
using System;
using System.Collections.Generic;

using Vector.ODX201Access;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    /// <summary>
    /// Asam110: Check a MATCHING-PARAMETER
    /// </summary>
    internal class Asam110 : Rule
    {
        #region Constructor
        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Standard constructor
        /// </summary>
        /// -----------------------------------------------------------------------------
        internal Asam110()
            : base("Asam110",
                   IssueLevel.Error,
                   "Invalid MATCHING-PARAMETER", // Text of the rule violation
                   "Case 1: DIAG-COMM-SNREF refers to a DIAG-SERVICE: The parameter referenced by OUT-PARAM-IF-SNREF must exist in at least " +
                   "one of the DIAG-SERVICE's POS-RESPONSEs. Case 2: DIAG-COMM-SNREF refers to a SINGLE-ECU-JOB: The parameter referenced by " +
                   "OUT-PARAM-IF-SNREF must exist amongst the SINGLE-ECU-JOB's OUTPUT-PARAMs. (Remark: This rule is to be evaluated on the BASE-VARIANT.)",
                   "MATCHING-PARAMETER cannot be evaluated properly",
                   "Correct referenced DIAG-SERVICE respective SINGLE-ECU-JOB.")
        {
            // Because the field is static, constructing any instance clears the duplicate set for
            // all instances.
            mFoundViolations = null;
        }
        #endregion Constructor

        #region Attributes
        /// <summary>
        /// Holds keys already reported, built as short name, ' - ', DIAG-COMM XPath; it stays null
        /// until the first violation and is created in Apply.
        /// </summary>
        private static HashSet<string> mFoundViolations = null;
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

			VMatchingParameter lMatchingParameter = context.FocusOdxNode as VMatchingParameter;
			if (lMatchingParameter == null) { return; }

			// The DIAG-COMM-SNREF is resolved on a base variant. The layer itself is used when it
			// is one; otherwise a base variant is looked up through the ECU variant's parent refs.
			VBaseVariant lBaseVariant = context.ElementContext.DiagLayer as VBaseVariant;
			if (lBaseVariant == null)
			{
				if (context.ElementContext.DiagLayer is VEcuVariant && ((VEcuVariant)context.ElementContext.DiagLayer).HasParentRefCollection())
				{
					// Each BASE-VARIANT-REF with a resolvable target overwrites lBaseVariant, so
					// when several parent refs qualify, the last one in the collection is used.
					foreach (VParentRef lParentRef in ((VEcuVariant)context.ElementContext.DiagLayer).ParentRefCollection())
					{
						VBaseVariantRef lBaseVariantRef = lParentRef as VBaseVariantRef;
						if (lBaseVariantRef != null && lBaseVariantRef.HasBaseVariant()) { lBaseVariant = lBaseVariantRef.GetBaseVariant(); }
					}
				}
				// Layers that are neither a base variant nor an ECU variant with a usable base
				// variant ref are skipped without an issue.
				if (lBaseVariant == null) { return; }
			}

			if (!lMatchingParameter.HasDiagCommSnref()) { return; }
			if (!lMatchingParameter.GetDiagCommSnref().HasDiagComm(lBaseVariant)) { return; }
			VDiagComm lDiagComm = lMatchingParameter.GetDiagCommSnref().GetDiagComm();
			
			
			if (!lMatchingParameter.HasOutParamIfSnref()) { return; }
			VOutParamIfLink lOutParamIfLink = lMatchingParameter.GetOutParamIfSnref();

			// The validator receives the layer under check, not the base variant found above.
			OutParamIfValidator lOutParamIfValidator = new OutParamIfValidator(lDiagComm, context.ElementContext.DiagLayer, lOutParamIfLink, false);
			if (!lOutParamIfValidator.IsValid())
			{
				

				string lShortname = lOutParamIfValidator.GetShortname();

				// To report each violation once
				if (mFoundViolations == null) { mFoundViolations = new HashSet<string>(); }
				// For example, parameter 'Speed' on a DIAG-COMM with XPath '/a/b' gives the key
				// 'Speed - /a/b'; a later MATCHING-PARAMETER with the same pair returns at the
				// next line without a new issue.
				string lKey = lShortname + " - " + lDiagComm.GetXPath();
				if (mFoundViolations.Contains(lKey)) { return; }
				mFoundViolations.Add(lKey);


				string lIssueMessage;
				// Any DIAG-COMM that is not a DIAG-SERVICE gets the SINGLE-ECU-JOB wording.
				if (lDiagComm is VDiagService)
				{
					lIssueMessage = String.Format("Referenced parameter '{0}' does not exist in at least one of the DIAG-SERVICE's '{1}' POS-RESPONSEs", lShortname, lDiagComm.GetShortName());
				}
				else
				{
					lIssueMessage = String.Format("Referenced parameter '{0}' does not exist amongst the SINGLE-ECU-JOB's '{1}' OUTPUT-PARAMs", lShortname, lDiagComm.GetShortName());
				}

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
            configuration.Rules[VOdxTagEnum.MATCHING_PARAMETER].Add(this);

			mFoundViolations = null;
		}
        #endregion Public methods
    }
}
