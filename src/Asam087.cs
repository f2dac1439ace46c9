/*
 * Reports TABLE-KEY parameters in a POS-RESPONSE, NEG-RESPONSE or GLOBAL-NEG-RESPONSE that do not
 * reference a TABLE. For each top-level parameter of the response, Apply runs a
 * FindTableKeyInParamTraverser built from the response and the diagnostic layer. It then publishes
 * one issue for every TABLE-KEY the traverser collected in InvalidTableKeys.
 */
namespace Vector.ODX201AsamRuleSet
{
    using Vector.ODX201Access;
	using Vector.ODX201Rules;
	using Vector.ODXToolset.ODX201Model;

    internal class Asam087 : Rule
	{
		internal Asam087() : base("Asam087", // id
			IssueLevel.Warning, // issue level
			"TABLE-KEY does not reference a TABLE", // message
			"TABLE-KEY in a response structure must reference a TABLE", // description
			"TABLE-KEY cannot be evaluated properly", // implications
			"Correct TABLE-KEY reference") // correctiveAction
		{
		}

		public override void Apply(Vector.ODX201Rules.Context context)
		{
			context.Publisher.OnRule(this);
			var focusOdxNode = context.FocusOdxNode;
			context.Publisher.OnDebugInfo(this.Id + " @" + focusOdxNode.GetXPath(VXPathType.OdxDb));

            var response = context.FocusOdxNode as VResponse;
			if (response == null)
			{
				return;
			}

			// The element's tag is mapped back to its XML name so the message can say which kind
			// of response holds the key.
			string responseType = VOdxTagEnumMapper.EnumToChar(response.GetOdxElement().GetOdxTag());
			var paramCollection = response.ParamCollection();

			foreach (var param in paramCollection)
			{
				// A new traverser is built for each parameter, so each set of InvalidTableKeys
				// reported below comes from that parameter alone.
				FindTableKeyInParamTraverser traverser = new FindTableKeyInParamTraverser(response, context.ElementContext.DiagLayer);
				traverser.DispatchOdxElement(param);

				foreach (var tableKey in traverser.InvalidTableKeys)
				{
					string additionalInfo = string.Format("TABLE-KEY '{0}' in {1} '{2}' does not reference a TABLE", tableKey.GetShortName(), responseType, response.GetShortName()); 
				
					// Each issue is anchored at the TABLE-KEY itself rather than at the response.
					Issue iss = new Issue(
						this.IssueLevel, // Issue level
						this.Id, // Rule id
						this.Message, // message
						this.Description, // description
						this.Implications, // implications
						this.CorrectiveAction, // corrective action

						// optional parameters ...
						additionalInfo, // additionalInfo
						tableKey.OdxFileInfo.FileName, // odxFile
						tableKey.GetXPath(VXPathType.OdxDb), // odxdbRef
						tableKey, context.ElementContext
						);
					context.Publisher.OnIssue(iss);
				}
			}
		}

		public override void RegisterInConfiguration(Configuration configuration)
		{
            configuration.Rules[VOdxTagEnum.NegResponse].Add(this);
			configuration.Rules[VOdxTagEnum.PosResponse].Add(this);
			configuration.Rules[VOdxTagEnum.GlobalNegResponse].Add(this);
		}
	}
}
