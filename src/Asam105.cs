using System;
using System.Collections.Generic;
using System.Linq;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;
using Vector.ODXToolset.ODX201Tools;

namespace Vector.ODX201AsamRuleSet
{
	/// <summary>
	/// Asam rule 105
	/// </summary>
	internal class Asam105 : Rule
	{
		// initialize
		internal Asam105()
			: base("Asam105", IssueLevel.Warning, "Multiple DIAG-COMMs within one DIAG-LAYER with with SEMANTIC = DEFAULT-FAULT-READ",
				"Within one DIAG-LAYER only one DIAG-COMM with SEMANTIC = DEFAULT-FAULT-READ " +
				"may exist, regardless of whether it is inhertied, imported or locally defined.",
				"DIAG-COMM with SEMANTIC = DEFAULT-FAULT-READ cannot be determined uniquely",
				"Correct DIAG-COMM's SEMANTIC")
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

			// HashSet removes duplicates by reference, so one DIAG-COMM reached by two paths
			// counts once.
			HashSet<VDiagComm> defaultFaultReadList = new HashSet<VDiagComm>();

			// It uses the same collection sources as Asam104, covering the view plus
			// ECU-SHARED-DATA links.
			VDiagCommView dicView = Vector.ODX201Access.DiagCommViewCache.Instance().GetDiagCommView(diagLayer);

			//Basically find all diagnostic service and sungle ecu jobs in this diag layer
			foreach (KeyValuePair<string, VDiagComm> kvp in dicView)
			{
				AddDiagCommToList(kvp.Value, defaultFaultReadList);
			}

			//Get all diag comms from ECU-SHARED-DATA
			VHierarchyElement hierarchyElement = diagLayer as VHierarchyElement;
			if (hierarchyElement != null && hierarchyElement.HasEcuSharedDataLinkCollection())
			{
				foreach (VEcuSharedDataLink ecuSharedDataLink in hierarchyElement.EcuSharedDataLinkCollection())
				{
					if (ecuSharedDataLink.HasEcuSharedData())
					{
						foreach (IDiagCommProxy diagCommProxy in ecuSharedDataLink.GetEcuSharedData().DiagCommProxyCollection())
						{
							VDiagComm diagComm = (VDiagComm)diagCommProxy.GetAsDiagService() ?? diagCommProxy.GetAsSingleEcuJob();
							AddDiagCommToList(diagComm, defaultFaultReadList);
						}
					}
				}
			}

			// This is reported at Warning level, unlike the start/stop check in Asam104.
			if (defaultFaultReadList.Count > 1)
			{
				string nameList = string.Empty;
				foreach (VDiagComm diagComm in defaultFaultReadList)
				{
					if (!string.IsNullOrEmpty(nameList))
					{
						nameList += ", ";
					}
					nameList += "'" + diagComm.GetShortName() + "'";
				}
				String specificMessage = String.Format("Multiple DIAG-COMMs {0} have SEMANTIC = DEFAULT-FAULT-READ within DIAG-LAYER '{1}'",
					nameList, diagLayer.GetShortName());
				Issue issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, specificMessage,
					odxElement.OdxFileInfo.FileName, odxElement.GetXPath(VXPathType.FullPath), odxElement, context.ElementContext);
				context.Publisher.OnIssue(issue);
			}
		}

		/// <summary>
		/// Adds a diag comm to the list depending on its diag class
		/// </summary>
		/// <param name="defaultFaultReadList">The list to add to</param>
		/// <param name="diagComm">The diagnostic service or single ecu job to add</param>
		private static void AddDiagCommToList(VDiagComm diagComm, HashSet<VDiagComm> defaultFaultReadList)
		{
			if (diagComm == null)
			{
				return; //Does not exist
			}

			if (!diagComm.HasSemantic())
			{
				return; //Optional and not provided
			}

			// The comparison is exact and case-sensitive against the SEMANTIC text.
			if (diagComm.GetSemantic().Equals("DEFAULT-FAULT-READ"))
			{
				defaultFaultReadList.Add(diagComm);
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
