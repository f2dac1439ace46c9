/*
 * Checks that a MATCHING-PARAMETER's OUT-PARAM-IF SNREF names an existing parameter of the
 * DIAG-COMM it references. For a DIAG-SERVICE, a fresh traverser searches each resolvable positive
 * response by short name, and every response that lacks the name gives its own Warning. For a
 * SINGLE-ECU-JOB, the SNREF must resolve in the current layer to an output parameter. Missing
 * layer, missing SNREFs, an unresolvable DIAG-COMM and any other DIAG-COMM kind all end the check
 * silently.
 */
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    class Asam023 : Rule
    {
        #region Construction

        internal Asam023()
            : base("Asam023",
                IssueLevel.Warning,
                "Invalid MATCHING-PARAMETER",
                "MATCHING-PARAMETER references a DIAG-COMM and a OUT-PARAM-IF via SNREF. The SHORT-NAME of the OUT-PARAM-IF-SNREF must exist in all positive responses in the case of DIAG-SERVICE.",
                "MATCHING-PARAMETER cannot be evaluated properly",
                "Correct referenced DIAG-SERVICE.")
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
			VMatchingParameter matchingParameter = context.FocusOdxNode as VMatchingParameter;
			if (matchingParameter == null)
			{
				return;
			}
			// Both the DIAG-COMM SNREF and the traverser are resolved against this layer, so
			// nothing can be checked without it.
			VDiagLayer diagLayer = context.ElementContext.DiagLayer;
			if (diagLayer == null)
			{
				return;
			}
			if (!matchingParameter.HasOutParamIfSnref())
			{
				return;
			}
			VOutParamIfLink outParamIfLink = matchingParameter.GetOutParamIfSnref();
			if (!outParamIfLink.IsOutParamIfSnref())
			{
				return;
			}
			// The name is read from the SNREF text itself, so messages can quote it even when it
			// resolves nowhere.
			string shortname = outParamIfLink.GetAsOutParamIfSnref().GetLink().GetAsSnref().GetShortName();
			// An unresolvable DIAG-COMM SNREF produces no issue.
			if (matchingParameter.HasDiagCommSnref() && matchingParameter.GetDiagCommSnref().HasDiagComm(diagLayer))
			{
				VDiagComm diagComm = matchingParameter.GetDiagCommSnref().GetDiagComm();
				VDiagService diagService = diagComm as VDiagService;
				if (diagService != null)
				{

					// A service with no positive responses, or only unresolvable response links,
					// yields no issue.
					foreach (VPosResponseLink link in diagService.PosResponseLinkCollection())
					{
						if (link.HasPosResponse())
						{
							VPosResponse posResponse = link.GetPosResponse();
							// A new traverser per response keeps a hit in one response from hiding
							// a miss in the next.
							var traverser = new Vector.ODX201Access.FindParamShortnameTraverser(shortname, diagLayer);
							traverser.DispatchOdxElement(posResponse);
							if (!traverser.Found)
							{
								string message = string.Format("Referenced parameter '{0}' does not exist in the positive response '{1}'", shortname, posResponse.GetShortName());
								var issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, message, element.OdxFileInfo.FileName, element.GetXPath(), element, context.ElementContext);
								context.Publisher.OnIssue(issue);
							}
						}

					}
					// Returning here keeps a service from also reaching the SINGLE-ECU-JOB test.
					return;
				}
				VSingleEcuJob singleEcuJob = diagComm as VSingleEcuJob;
				if (singleEcuJob != null)
				{
					IOutParamIf outParamIf = null;
					if (outParamIfLink.HasOutparamif(diagLayer, diagComm))
					{
						outParamIf = outParamIfLink.GetOutparamif();
					}
					// The check fails both when the SNREF does not resolve and when it resolves to
					// something that is not an output parameter. An input parameter with the same
					// short name is one example.
					if (outParamIf == null || !outParamIf.IsOutputParam())
					{
						string message = string.Format("Referenced parameter '{0}' does not exist at the SINGLE-ECU-JOB '{1}'", shortname, singleEcuJob.GetShortName());
						var issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, message, element.OdxFileInfo.FileName, element.GetXPath(), element, context.ElementContext);
						context.Publisher.OnIssue(issue);
					}

				}
			}

		}



		/// <summary>
		/// Only MATCHING-PARAMETER nodes trigger this rule.
		/// </summary>
		public override void RegisterInConfiguration(Configuration configuration)
		{
			configuration.Rules[VOdxTagEnum.MATCHING_PARAMETER].Add(this);
		}

		#endregion IRule
	}
}
