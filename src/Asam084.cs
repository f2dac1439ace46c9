/*
 * Warns when a DATAFILE that is not late-bound has a CONTENT value containing '*' or '?'. Apply
 * exits early for other node types and for late-bound datafiles. It then searches the CONTENT text
 * for either character and publishes at most one issue, anchored at the DATAFILE.
 */
namespace Vector.ODX201AsamRuleSet
{
	using Vector.ODX201Rules;
	using Vector.ODXToolset.ODX201Model;
    using Vector.ODX201Access;

    internal class Asam084 : Rule
    {
        internal Asam084()
			: base("Asam084", // id
			IssueLevel.Warning, // issue level
            "DATAFILE/CONTENT uses at least one of the wildcards '*' and '?', although LATEBOUND-DATAFILE=false", // message
            "The wildcards '*' and '?' can only be used in DATAFILE/CONTENT if attribute LATEBOUND-DATAFILE=true", // description
			"DATAFILE cannot be evaluated properly", // implications
            "Ensure that DATAFILE/CONTENT only uses the wildcards '*' and '?' if attribute LATEBOUND-DATAFILE=true") // correctiveAction
        {
        }

        public override void Apply(Vector.ODX201Rules.Context context)
        {
            context.Publisher.OnRule(this);
            var focusOdxNode = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(this.Id + " @" + focusOdxNode.GetXPath(VXPathType.OdxDb));

            var datafile = context.FocusOdxNode as VDatafile;
            if (datafile == null)
            {
                return;
            }

            // Wildcards are allowed when LATEBOUND-DATAFILE is true, so such a datafile needs no
            // further check.
            if(datafile.IsLateboundDatafile())
            {
                return;
            }

            string baseMember = datafile.GetBaseMember(); // CONTENT
            // One occurrence of either character is enough: "data_*.hex" or "file?.bin" would be
            // reported, while "data.hex" passes.
            if(baseMember.Contains("*") || baseMember.Contains("?"))
            {
                // The offending CONTENT is quoted in the additional info so the user sees the
                // exact text that triggered the warning.
                string additionalInfo = "CONTENT is '" + baseMember +"'";
                Issue iss = new Issue(
                    this.IssueLevel, // Issue level
                    this.Id, // Rule id
                    this.Message, // message
                    this.Description, // description
                    this.Implications, // implications
                    this.CorrectiveAction, // corrective action

                    // optional parameters ...
                    additionalInfo, // additionalInfo
                    focusOdxNode.OdxFileInfo.FileName, // odxFile
                    focusOdxNode.GetXPath(VXPathType.OdxDb), // odxdbRef
                    focusOdxNode, context.ElementContext
                    );
                context.Publisher.OnIssue(iss);
            }
        }

        public override void RegisterInConfiguration(Configuration configuration)
        {
            // Apply is reached through DATAFILE nodes only.
            configuration.Rules[VOdxTagEnum.Datafile].Add(this);
        }
    }
}
