using System;
using System.Collections.Generic;
using System.Linq;

using Vector.ODX201Access;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;
using Vector.ODXToolset.ODX201Tools;

namespace Vector.ODX201AsamRuleSet
{
	/// <summary>
	/// asam128
	/// </summary>
	internal class Asam128 : Rule
	{
		/// <summary>
		/// The predefined SYSPARAM values.
		/// </summary>
		private static HashSet<string> sysParamList;

		/// <summary>
		/// Initializes a new instance of the <see cref="Asam128"/> class.
		/// </summary>
		internal Asam128()
			: base("Asam128", IssueLevel.Warning, "Invalid value of SYSPARAM",
					"Value of SYSPARAM must match one of the values in the predefined value set.",
					"SYSPARAM cannot be evaluated properly",
					"Change value of SYSPARAM")
		{
			// The constructor rebuilds the shared set each time, so creating several instances
			// refills the same static set.
			FillSysparamList();
		}

		/// <summary>
		/// Fills the sysparam list.
		/// </summary>
		private static void FillSysparamList()
		{
			// The set is static and created lazily on first construction, so Apply depends on at
			// least one instance having been constructed.
			if (sysParamList == null)
			{
				sysParamList = new HashSet<string>();
			}

			// The set is cleared before refilling so that repeated construction always ends with
			// exactly these eleven names.
			sysParamList.Clear();
			// The match is case-sensitive because HashSet uses the default string comparer, so
			// "year" is reported as invalid.
			sysParamList.Add("TIMEZONE");
			sysParamList.Add("YEAR");
			sysParamList.Add("MONTH");
			sysParamList.Add("DAY");
			sysParamList.Add("HOUR");
			sysParamList.Add("MINUTE");
			sysParamList.Add("SECOND");
			sysParamList.Add("TESTERID");
			sysParamList.Add("USERID");
			sysParamList.Add("CENTURY");
			sysParamList.Add("WEEK");
		}

		/// <summary>
		/// Apply the rule.
		/// </summary>
		/// <param name="context">The rule context.</param>
		public override void Apply(Context context)
		{
			context.Publisher.OnRule(this);
			VOdxElement odxElement = context.FocusOdxNode;
			context.Publisher.OnDebugInfo(Id + " @" + odxElement.GetXPath(VXPathType.OdxId));

			// valid if no SYSPARAM present
			VSystem systemElement = context.FocusOdxNode as VSystem;
			// Only SYSTEM elements are checked.
			if (systemElement == null)
			{
				return;
			}

			// not SYSPARAM of predefined set
			string sysparam = systemElement.GetSysparam();
			// HashSet.Contains(null) returns false, so a SYSTEM with no SYSPARAM value gets
			// reported with an empty name in the message.
			if (!sysParamList.Contains(sysparam))
			{
				string description =
					string.Format("Invalid SYSPARAM's '{0}' value '{1}' not matching one of the values in the predefined value set",
								  systemElement.GetShortName(), sysparam);
				Issue issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, description,
										odxElement.OdxFileInfo.FileName, odxElement.GetXPath(VXPathType.OdxId), odxElement, context.ElementContext);
				context.Publisher.OnIssue(issue);
			}
		}

		/// <summary>
		/// Register this rule in the given configuration.
		/// </summary>
		/// <param name="configuration">The configuration to register with.</param>
		public override void RegisterInConfiguration(Configuration configuration)
		{
			// Runs only for SYSTEM nodes.
			configuration.Rules[VOdxTagEnum.TAG_SYSTEM].Add(this);
		}
	}
}
