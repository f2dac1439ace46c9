/*
 * Warns about a SIZEDEF-PHYS-SEGMENT whose SIZE is zero or negative. Apply publishes the rule and
 * a debug path before it tests the node, then publishes at most one issue per segment.
 */
namespace Vector.ODX201AsamRuleSet
{
	using Vector.ODX201Rules;
	using Vector.ODXToolset.ODX201Model;
    using Vector.ODX201Access;

    internal class Asam082 : Rule
	{
		internal Asam082()
			: base("Asam082", // id
			IssueLevel.Warning, // issue level
			"Invalid SIZEDEF-PHYS-SEGMENT's SIZE value", // message
			"SIZEDEF-PHYS-SEGMENT's SIZE must contain a value greater than zero.", // description
			"SIZEDEF-PHYS-SEGMENT cannot be evaluated properly", // implications
			"Correct SIZE value") // correctiveAction
		{
		}

		public override void Apply(Vector.ODX201Rules.Context context)
		{
			context.Publisher.OnRule(this);
			var focusOdxNode = context.FocusOdxNode;
			context.Publisher.OnDebugInfo(this.Id + " @" + focusOdxNode.GetXPath(VXPathType.OdxDb));

            // The type test stops here for any other node, and such a node produces no issue.
            var sizedefPhysSegment = context.FocusOdxNode as VSizedefPhysSegment;
            if (sizedefPhysSegment == null)
            {
                return;
            }

            // Zero also counts as invalid, so a SIZE of 0 is reported as well as a negative SIZE,
            // while a SIZE of 1 passes.
            if (sizedefPhysSegment.GetSize() <= 0)
            {
                string additionalInfo = string.Format("SIZE '{0}' within SIZEDEF-PHYS-SEGMENT is not greater than zero", sizedefPhysSegment.GetSize());
                // The issue is anchored at the segment itself, with its file name and ODX-DB
                // XPath, so the report points to the element that has the bad SIZE.
                Issue iss = new Issue(
                    this.IssueLevel, // Issue level
                    this.Id, // Rule id
                    this.Message, // message
                    this.Description, // description
                    this.Implications, // implications
                    this.CorrectiveAction, // corrective action

                    // optional parameters ...
                    additionalInfo, // additionalInfo
                    sizedefPhysSegment.OdxFileInfo.FileName, // odxFile
                    sizedefPhysSegment.GetXPath(VXPathType.OdxDb), // odxdbRef
                    sizedefPhysSegment, context.ElementContext
                    );
                context.Publisher.OnIssue(iss);
            }
		}

		public override void RegisterInConfiguration(Configuration configuration)
		{
			// The rule is keyed by tag, so Apply is reached through SIZEDEF-PHYS-SEGMENT nodes.
			configuration.Rules[VOdxTagEnum.SizedefPhysSegment].Add(this);
		}
	}
}
