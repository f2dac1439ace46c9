using System;
using System.Collections.Generic;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;
using Vector.ODXToolset.ODX201Tools;

namespace Vector.ODX201AsamRuleSet
{
	/// <summary>
	/// Asam rule 104
	/// </summary>
	internal class Asam104 : Rule
	{
		private const string STOPCOMM = "STOPCOMM";
		private const string STARTCOMM = "STARTCOMM";

		// initialize
		internal Asam104()
			: base("Asam104", IssueLevel.Error, "Multiple DIAG-COMMs within one DIAG-LAYER with DIAGNOSTIC-CLASS STARTCOMM or STOPCOMM",
				"Within one DIAG-LAYER DIAG-COMM with the values STARTCOMM or STOPCOMM " +
				"as DIAGNOSTIC-CLASS may only exist once, regardless of whether they are " +
				"inherited, imported or locally defined.",
				"DIAG-COMM with DIAGNOSTIC-CLASS STARTCOMM or STOPCOMM cannot be determined uniquely",
				"Correct DIAG-COMM's DIAGNOSTIC-CLASS")
		{
			// noop
		}

		/// <summary>
		/// Apply this rule
		/// </summary>
		/// <param name="context">The context to apply this rule on</param>
		public override void Apply(Context context)
		{
			context.Publisher.OnRule(this);

			VOdxElement odxElement = context.FocusOdxNode;
			context.Publisher.OnDebugInfo(Id + " @" + odxElement.GetXPath(VXPathType.FullPath));

			VDiagLayer diagLayer = context.FocusOdxNode as VDiagLayer;
			if (diagLayer == null)
			{
				return; //Only handle diag layers
			}

			// Both keys are added up front because AddDiagCommToList and the count checks index
			// the dictionary directly and would throw on a missing key.
			Dictionary<String, HashSet<VDiagComm>> diagClassDict = new Dictionary<String, HashSet<VDiagComm>>();
			diagClassDict.Add(STARTCOMM, new HashSet<VDiagComm>());
			diagClassDict.Add(STOPCOMM, new HashSet<VDiagComm>());

			// The cached view covers the layer's DIAG-COMMs, which the rule description says
			// include inherited and imported ones.
			VDiagCommView dicView = Vector.ODX201Access.DiagCommViewCache.Instance().GetDiagCommView(diagLayer);

			//Basically find all diagnostic service and sungle ecu jobs in this diag layer
			foreach (KeyValuePair<string, VDiagComm> kvp in dicView)
			{
				AddDiagCommToList(kvp.Value, diagClassDict);
			}

			//Get all diag comms from ECU-SHARED-DATA
			VHierarchyElement hierarchyElement = diagLayer as VHierarchyElement;
			// ECU-SHARED-DATA links are gathered separately so that their DIAG-COMMs count toward
			// the same limit.
			if (hierarchyElement != null && hierarchyElement.HasEcuSharedDataLinkCollection())
			{
				foreach (VEcuSharedDataLink ecuSharedDataLink in hierarchyElement.EcuSharedDataLinkCollection())
				{
					if (ecuSharedDataLink.HasEcuSharedData())
					{
						foreach (IDiagCommProxy diagCommProxy in ecuSharedDataLink.GetEcuSharedData().DiagCommProxyCollection())
						{
							// A proxy gives either a service or a single ECU job; when it gives
							// neither, null is passed on and ignored.
							VDiagComm diagComm = (VDiagComm)diagCommProxy.GetAsDiagService() ?? diagCommProxy.GetAsSingleEcuJob();
							// HashSet keeps a DIAG-COMM that arrives through both the view and a
							// shared-data link from being counted twice.
							AddDiagCommToList(diagComm, diagClassDict);
						}
					}
				}
			}

			//Some issue was found?
			if (diagClassDict[STARTCOMM].Count > 1)
			{
				// This builds a list like 'A', 'B'; the order follows HashSet enumeration and is
				// not guaranteed.
				string nameList = string.Empty;
				foreach (VDiagComm diagComm in diagClassDict[STARTCOMM])
				{
					if (!string.IsNullOrEmpty(nameList))
					{
						nameList += ", ";
					}
					nameList += "'" + diagComm.GetShortName() + "'";
				}
				string specificMessage = string.Format("Multiple DIAG-COMMs {0} have DIAGNOSTIC-CLASS STARTCOMM within DIAG-LAYER '{1}'",
					nameList, diagLayer.GetShortName());
				Issue issue = new Issue(IssueLevel.Error, Id, Message, Description, Implications, CorrectiveAction, specificMessage,
					odxElement.OdxFileInfo.FileName, odxElement.GetXPath(VXPathType.FullPath), odxElement, context.ElementContext);
				context.Publisher.OnIssue(issue);
			}

			// This is checked independently, so one layer can report both a STARTCOMM issue and a
			// STOPCOMM issue.
			if (diagClassDict[STOPCOMM].Count > 1)
			{
				string nameList = string.Empty;
				foreach (VDiagComm diagComm in diagClassDict[STOPCOMM])
				{
					if (!string.IsNullOrEmpty(nameList))
					{
						nameList += ", ";
					}
					nameList += "'" + diagComm.GetShortName() + "'";
				}
				string specificMessage = string.Format("Multiple DIAG-COMMs {0} have DIAGNOSTIC-CLASS STOPCOMM within DIAG-LAYER '{1}'",
					nameList, diagLayer.GetShortName());
				Issue issue = new Issue(IssueLevel.Error, Id, Message, Description, Implications, CorrectiveAction, specificMessage,
					odxElement.OdxFileInfo.FileName, odxElement.GetXPath(VXPathType.FullPath), odxElement, context.ElementContext);
				context.Publisher.OnIssue(issue);
			}
		}

		/// <summary>
		/// Adds a diag comm to the list depending on its diag class
		/// </summary>
		/// <param name="diagClassDict">The dictionary containing the lists</param>
		/// <param name="diagComm">The diagnostic service or single ecu job to add</param>
		private static void AddDiagCommToList(VDiagComm diagComm, Dictionary<string, HashSet<VDiagComm>> diagClassDict)
		{
			if (diagComm == null)
			{
				return; //Does not exist
			}

			// GetDiagnosticClass is called only after this presence check.
			if (!diagComm.HasDiagnosticClass())
			{
				return; //Optional and not used all time
			}

			// STARTCOMM and STOPCOMM are exclusive, so the return skips the second comparison.
			if (diagComm.GetDiagnosticClass().Equals(VDiagComm.VDiagClassType.STARTCOMM))
			{
				diagClassDict[STARTCOMM].Add(diagComm);
				return;
			}

			if (diagComm.GetDiagnosticClass().Equals(VDiagComm.VDiagClassType.STOPCOMM))
			{
				diagClassDict[STOPCOMM].Add(diagComm);
			}
		}

		/// <summary>
		/// Register this rule at a tag in a configuration
		/// </summary>
		/// <param name="configuration">The configuration to register this rule at</param>
		public override void RegisterInConfiguration(Configuration configuration)
		{
			configuration.Rules[VOdxTagEnum.ECU_VARIANT].Add(this);
			configuration.Rules[VOdxTagEnum.PROTOCOL].Add(this);
			configuration.Rules[VOdxTagEnum.BASE_VARIANT].Add(this);
			configuration.Rules[VOdxTagEnum.ECU_SHARED_DATA].Add(this);
			configuration.Rules[VOdxTagEnum.FUNCTIONAL_GROUP].Add(this);
		}
	}
}
