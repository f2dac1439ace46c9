/*
 * Checks that a MATCHING-COMPONENT's OUT-PARAM-IF SNREF names an existing parameter of the
 * DIAG-COMM it references. Only the DIAG-COMM side of the reference choice is examined, so a
 * MULTIPLE-ECU-JOB reference produces nothing. The SNREF is resolved in the DIAG-COMM's own layer.
 * A DIAG-SERVICE must have a VValue parameter of that name at the top level of each positive
 * response. A SINGLE-ECU-JOB must resolve the SNREF to an output parameter that is among its own
 * OUTPUT-PARAMs. Every failure publishes a Warning placed on the component.
 */
using System;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    class Asam025 : Rule
    {
        #region Construction

        internal Asam025()
            : base("Asam025",
            IssueLevel.Warning,
            "Invalid MATCHING-COMPONENT",
            "MATCHING-COMPONENT references a DIAG-COMM or MULTIPLE-ECU-JOB via odx-link and a OUT-PARAM-IF via SNREF. The SHORT-NAME of the OUT-PARAM-IF-SNREF must exist in all positive responses in the case of DIAG-SERVICE or in one OUTPUT-PARAM in CASE of the SINGLE-ECU-JOB or MULTIPLE-ECU-JOB.",
                "MATCHING-PARAMETER cannot be evaluated properly",
                "Correct referenced DIAG-SERVICE respective SINGLE-ECU-JOB.")
		{ }

		#endregion

		#region IRule

		/// <summary>
		/// Performs check, if Check to be performed.
		/// </summary>
		public override void Apply(Context context)
		{
			context.Publisher.OnRule(this);
			VOdxElement element = context.FocusOdxNode;
			context.Publisher.OnDebugInfo(this.Id + " @" + element.GetXPath());
			VMatchingComponent matchingComponent = context.FocusOdxNode as VMatchingComponent;
			if (matchingComponent == null)
			{
				return;
			}
			// A component without the reference choice, or without an OUT-PARAM-IF SNREF, is left
			// unchecked.
			if (!matchingComponent.HasMultipleEcuJobRefDiagCommRefChoice())
			{
				return;
			}
			IMultipleEcuJobRefDiagCommRefChoice choice = matchingComponent.GetMultipleEcuJobRefDiagCommRefChoice();
			if (choice == null)
			{
				return;

			}
			if (!matchingComponent.HasOutParamIfSnref())
			{
				return;
			}
			VOutParamIfLink outParamIfLink = matchingComponent.GetOutParamIfSnref();
			if (!outParamIfLink.IsOutParamIfSnref())
			{
				return;
			}
			// The short name comes from the SNREF text so messages can quote it even when it does
			// not resolve.
			string shortname = outParamIfLink.GetAsOutParamIfSnref().GetLink().GetAsSnref().GetShortName();
			if (choice.IsDiagCommRef())
			{
				if (choice.GetAsDiagCommRef().HasDiagComm())
				{
					VDiagComm diagComm = choice.GetAsDiagCommRef().GetDiagComm();
					// The layer comes from the DIAG-COMM rather than the context. A DIAG-COMM
					// outside any layer ends the check without an issue.
					VDiagLayer layer = diagComm.GetLayer();
					if (layer == null)
					{
						return;
					}
					IOutParamIf outParamIf = null;
					// This resolution is done before the type switch but is used only by the
					// SINGLE-ECU-JOB branch.
					if (outParamIfLink.HasOutparamif(layer, diagComm))
					{
						outParamIf = outParamIfLink.GetOutparamif();
					}
					VDiagService diagService = diagComm as VDiagService;
					// Every positive response of a DIAG-SERVICE is checked, also when the SNREF
					// resolves in none of them.
					if (diagService != null)
					{

						foreach (VPosResponseLink link in diagService.PosResponseLinkCollection())
						{
							if (link.HasPosResponse())
							{
								VPosResponse posResponse = link.GetPosResponse();
								bool found = false;
								// Only the response's direct parameters are scanned, and only
								// VValue ones can match, with an exact, case-sensitive name
								// comparison. For example, with params A (a VValue) and B (another
								// kind) and SNREF B, the response is reported.
								foreach (VParam param in posResponse.ParamCollection())
								{
									if (param is VValue)
									{
										if (param.GetShortName().Equals(shortname))
										{
											found = true;
											break;
										}
									}
								}
								if (!found)
								{
									string message = string.Format("Referenced parameter '{0}' does not exist in the positive response '{1}'", shortname, posResponse.GetShortName());
									var issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, message, element.OdxFileInfo.FileName, element.GetXPath(), element, context.ElementContext);
									context.Publisher.OnIssue(issue);
								}
							}

						}
						return;
					}
					VSingleEcuJob singleEcuJob = diagComm as VSingleEcuJob;
					if (singleEcuJob != null)
					{
						// An unresolved SNREF or a non-output parameter is reported and Apply
						// returns, so the membership loop below never runs with a null parameter.
						if (outParamIf == null || !outParamIf.IsOutputParam())
						{
							string message = string.Format("Referenced parameter '{0}' does not exist at the SINGLE-ECU-JOB '{1}'", shortname, singleEcuJob.GetShortName());
							var issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, message, element.OdxFileInfo.FileName, element.GetXPath(), element, context.ElementContext);
							context.Publisher.OnIssue(issue);
							return;
						}
						VOutputParam outputParam = outParamIf.GetAsOutputParam();
						bool found = false;
						// Resolving is not enough here: the resolved output parameter must also be
						// one of this job's own OUTPUT-PARAMs, compared with Equals.
						foreach (VOutputParam param in singleEcuJob.OutputParamCollection())
						{
							if (param.Equals(outputParam.GetAsOutputParam()))
							{
								found = true;
								break;
							}
						}
						if (!found)
						{
							string message = string.Format("Referenced parameter '{0}' does not exist at the SINGLE-ECU-JOB '{1}'", shortname, singleEcuJob.GetShortName());
							var issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, message, element.OdxFileInfo.FileName, element.GetXPath(), element, context.ElementContext);
							context.Publisher.OnIssue(issue);
						}

					}
				}

			}
		}



		/// <summary>
		/// Only MATCHING-COMPONENT nodes trigger this rule.
		/// </summary>
		public override void RegisterInConfiguration(Configuration configuration)
		{
			configuration.Rules[VOdxTagEnum.MATCHING_COMPONENT].Add(this);
		}
		#endregion IRule
	}
}
