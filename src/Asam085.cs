/*
 * Warns when a TABLE's KEY-DOP-REF resolves to something other than a simple DATA-OBJECT-PROP.
 * Apply passes through a chain of guards and stops silently if the TABLE has no KEY-DOP-REF, if
 * the reference has no link, if the link is not an ODX link, or if the link cannot be resolved.
 * Only a successfully resolved target of another kind produces an issue.
 */
namespace Vector.ODX201AsamRuleSet
{
	using Vector.ODX201Rules;
	using Vector.ODXToolset.ODX201Model;
    using Vector.ODX201Access;

    internal class Asam085 : Rule
    {
        internal Asam085()
			: base("Asam085", // id
			IssueLevel.Warning, // issue level
            "TABLE If KEY-DOP is defined it must refer to a simple DATA-OBJECT-PROP.", // message
			"If KEY-DOP is defined it must refer to a simple DATA-OBJECT-PROP.", // description
			"TABLE cannot be evaluated properly", // implications
            "Refer a simple DATA-OBJECT-PROP.") // correctiveAction
        {
        }

        public override void Apply(Vector.ODX201Rules.Context context)
        {
            context.Publisher.OnRule(this);
            var focusOdxNode = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(this.Id + " @" + focusOdxNode.GetXPath(VXPathType.OdxDb));

            var table = context.FocusOdxNode as VTable;
            if (table == null)
            {
                return;
            }

            // A TABLE without a KEY-DOP is acceptable here, because the requirement applies only
            // when KEY-DOP is defined.
            if (!(table.HasKeyDopRef()))
            {
                return;
            }

            if (!(table.GetKeyDopRef().HasLink()))
            {
                return;
            }

            var ol = table.GetKeyDopRef().GetLink().GetAsOdxlink();
            if (ol == null)
            {
                return;
            }
            // Resolve must succeed before GetReferencable is read; if resolution fails, this rule
            // reports nothing.
            if (!ol.Resolve())
            {
                return;
            }
            // The as-cast yields null for any referenced element that is not a VDataObjectProp,
            // and every such case is reported with the TABLE's short name.
            var dop = ol.GetReferencable() as VDataObjectProp;
            if (dop == null)
            {
                string additionalInfo = string.Format("The KEY-DOP of the Table '{0}' doesn`t refer a simple DATA-OBJECT-PROP", table.GetShortName());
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
            configuration.Rules[VOdxTagEnum.Table].Add(this);
        }
    }
}
