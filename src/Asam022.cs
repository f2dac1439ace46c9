/*
 * Checks that each COMM-RELATION of a DIAG-VARIABLE names a parameter that really exists on the
 * DIAG-COMM it points to. Apply walks the variable's COMM-RELATIONs and resolves each DIAG-COMM
 * link against the current diag layer. It then passes the IN- or OUT-PARAM-IF SNREF to the
 * matching validator from the access library. Each failed validation publishes one Error issue
 * placed on the DIAG-VARIABLE. The message uses DIAG-SERVICE wording when the target is a service
 * and SINGLE-ECU-JOB wording for any other DIAG-COMM.
 */
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    class Asam022 : Rule
    {
        #region Construction

        internal Asam022()
            : base("Asam022",
            IssueLevel.Error,
            "Invalid DIAG-VARIABLE",
            "Case 1: COMM-RELATION refers to a DIAG-SERVICE: The parameter referenced by IN-PARAM-IF-SNREF must exist in the DIAG-SERVICE's request and the parameter referenced by OUT-PARAM-IF-SNREF must exist in at least one of the DIAG-SERVICE's POS-RESPONSEs." +
            "Case 2: COMM-RELATION refers to a SINGLE-ECU-JOB: The parameter referenced by IN-PARAM-IF-SNREF must exist amongst the SINGLE-ECU-JOB's INPUT-PARAMs and the parameter referenced by OUT-PARAM-IF-SNREF must exist amongst the SINGLE-ECU-JOB's OUTPUT-PARAMs.",
            "DIAG-VARIABLE cannot be evaluated properly",
            "Correct referenced DIAG-SERVICE respective SINGLE-ECU-JOB.")
		{ }

		#endregion

		#region IRule

		/// <summary>
		/// Performs check, if Check to be performed.
		/// </summary>
		public override void Apply(Context context)
		{
			// OnRule and the debug line are published before the type test, so they also appear
			// for a focus node that turns out not to be a DIAG-VARIABLE.
			context.Publisher.OnRule(this);
			VOdxElement element = context.FocusOdxNode;
			context.Publisher.OnDebugInfo(this.Id + " @" + element.GetXPath());
			VDiagVariable diagvariable = context.FocusOdxNode as VDiagVariable;
			if (diagvariable == null) {
				return;
			}
			VCommRelationCollection commrelations = diagvariable.CommRelationCollection();
			foreach (VCommRelation commrelation in commrelations)
			{
				// A COMM-RELATION without the IN/OUT SNREF choice has nothing to check; the later
				// COMM-RELATIONs of the same variable are still examined.
				if (!commrelation.HasInParamIfSnrefOutParamIfSnrefChoice())
				{
					continue;
				}
				// The link is resolved in the layer being checked. A link that does not resolve
				// gives null and skips the relation without any issue, so a broken DIAG-COMM link
				// is not reported here.
				VDiagComm diagComm = Vector.ODX201Access.LinkResolveHelper.GetDiagCommFromLink(commrelation.GetDiagCommLink(), context.ElementContext.DiagLayer);
				if (diagComm != null)
				{
					// The DIAG-COMM must sit in some layer to be checked. Both validators still
					// receive the context layer, not this one.
					VDiagLayer layer = diagComm.GetLayer();
					if (layer != null)
					{
						// The else branch tests IsOutParamIfSnref again, so a choice that is
						// neither kind leaves the link null and checks nothing.
						if (commrelation.GetInParamIfSnrefOutParamIfSnrefChoice().IsInParamIfSnref())
						{
							VInParamIfLink link = commrelation.GetInParamIfSnrefOutParamIfSnrefChoice().GetAsInParamIfSnref();
							if (link != null)
							{
								var validator = new Vector.ODX201Access.InParamIfValidator(diagComm, context.ElementContext.DiagLayer, link);
								if (!validator.IsValid())
								{
									string shortname = validator.GetShortname();
									string message;
									// Any DIAG-COMM that is not a VDiagService, not only a
									// SINGLE-ECU-JOB, gets the INPUT-PARAMs wording.
									if (diagComm is VDiagService)
									{
										message = string.Format("By IN-PARAM-IF referenced parameter '{0}' does not exist in the DIAG-SERVICE's '{1}' REQUEST", shortname, diagComm.GetShortName());

									}
									else
									{
										message = string.Format("By IN-PARAM-IF referenced parameter '{0}' does not exist amongst the SINGLE-ECU-JOB's '{1}' INPUT-PARAMs", shortname, diagComm.GetShortName());
									}
									// The issue points at the DIAG-VARIABLE, not the
									// COMM-RELATION. Two failing relations on one variable
									// therefore give two issues with the same XPath, told apart
									// only by their messages.
									var issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, message, element.OdxFileInfo.FileName, element.GetXPath(), element, context.ElementContext);
									context.Publisher.OnIssue(issue);

								}
							}

						}
						else
						{
							VOutParamIfLink link = null;
							if (commrelation.GetInParamIfSnrefOutParamIfSnrefChoice().IsOutParamIfSnref())
							{
								link = commrelation.GetInParamIfSnrefOutParamIfSnrefChoice().GetAsOutParamIfSnref();
							}

							if (link != null)
							{
								var validator = new Vector.ODX201Access.OutParamIfValidator(diagComm, context.ElementContext.DiagLayer, link, false);
								if (!validator.IsValid())
								{
									string shortname = validator.GetShortname();
									string message;
									if (diagComm is VDiagService)
									{
										message = string.Format("By OUT-PARAM-IF referenced parameter '{0}' does not exist in at least one of the DIAG-SERVICE's '{1}' POS-RESPONSEs", shortname, diagComm.GetShortName());
									}
									else
									{
										message = string.Format("By OUT-PARAM-IF referenced parameter '{0}' does not exist amongst the SINGLE-ECU-JOB's '{1}' OUTPUT-PARAMs", shortname, diagComm.GetShortName());
									}
									var issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, message, element.OdxFileInfo.FileName, element.GetXPath(), element, context.ElementContext);
									context.Publisher.OnIssue(issue);

								}
							}
						}
					}

				}
			}

		}


		/// <summary>
		/// Register the rule in the given Configuration
		/// </summary>
		public override void RegisterInConfiguration(Configuration configuration)
		{
			// Only DIAG-VARIABLE nodes trigger this rule, which is why Apply expects the focus
			// node to be one.
			configuration.Rules[VOdxTagEnum.DIAG_VARIABLE].Add(this);
		}

		#endregion IRule
	}
}
