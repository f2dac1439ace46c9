using System;
using System.Collections.Generic;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
	/// <summary>
	/// Asam rule 107
	/// </summary>
	internal class Asam107 : Rule
	{
		// initialize
		internal Asam107()
			: base("Asam107", IssueLevel.Error, "SESSION references one DATABLOCK at least twice",
				"It is prohibited to reference one DATABLOCK more than once within the same SESSION.",
				"SESSION cannot be evaluated properly", "Ensure that all DATABLOCKs are only referenced once within a SESSION")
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

			VSession session = context.FocusOdxNode as VSession;
			if (session == null)
			{
				return; //Only handle session
			}

			VDatablockLinkCollection datablockLinks = session.DatablockLinkCollection();
			// With fewer than two links no block can repeat, so the set is never built.
			if (datablockLinks.Count() < 2)
			{
				return; // <= 1, no duplicates possible
			}

			HashSet<VDatablock> datablocks = new HashSet<VDatablock>();

			foreach (VDatablockLink datablockLink in datablockLinks)
			{
				// Unresolved links are skipped, so two links with the same unresolvable target are
				// not reported.
				if (!datablockLink.HasDatablock())
				{
					continue; //Do not care
				}

				VDatablock datablock = datablockLink.GetDatablock();
				// Each further repeat adds another issue, so a block linked three times gives two
				// issues.
				if (datablocks.Contains(datablock))
				{
					String specificMessage = "SESSION '" + session.GetShortName() +
						"' references DATABLOCK '" + datablock.GetShortName() + "' at least twice.";
					Issue issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, specificMessage,
						odxElement.OdxFileInfo.FileName, odxElement.GetXPath(VXPathType.FullPath), odxElement, context.ElementContext);
					context.Publisher.OnIssue(issue);
				}
				else
				{
					// The set tracks block objects rather than link ids, so two different links
					// that resolve to the same block are a duplicate.
					datablocks.Add(datablock);
				}
			}
		}

		/// <summary>
		/// Register this rule at a tag in a configuration
		/// </summary>
		/// <param name="configuration">The configuration to register this rule at</param>
		public override void RegisterInConfiguration(Configuration configuration)
		{
			configuration.Rules[VOdxTagEnum.SESSION].Add(this);
		}
	}
}
