/*
 * Checks that every TABLE-STRUCT parameter references a TABLE-KEY in the same parameter
 * collection. GetParamCollection supplies the collection and a display name for six element kinds,
 * which match the tags registered below. For each TABLE-STRUCT, Apply resolves its TABLE-KEY-REF
 * through LinkResolveHelper in the context of the focus node and diagnostic layer. It then looks
 * for the resolved element among that collection's parameters.
 */
namespace Vector.ODX201AsamRuleSet
{
    using Vector.ODX201Access;
	using Vector.ODX201Rules;
	using Vector.ODXToolset.ODX201Model;

    internal class Asam089 : Rule
	{
		internal Asam089()
			: base("Asam089", // id
			IssueLevel.Warning, // issue level
			"Invalid TABLE-STRUCT referencing no appropriate TABLE-KEY.", // message
			"The TABLE-STRUCT parameter shall reference a parameter of type TABLE-KEY in the same request or response." +
			" TABLE-STRUCT and TABLE-KEY shall reside in the same STRUCTURE if one of them is an element of a STRUCTURE.", // description
			"TABLE-STRUCT cannot be evaluated properly", // implications
			"Reference a parameter of type TABLE-KEY.") // correctiveAction
		{
		}

		public override void Apply(Vector.ODX201Rules.Context context)
		{
			context.Publisher.OnRule(this);
			var focusOdxNode = context.FocusOdxNode;
			context.Publisher.OnDebugInfo(this.Id + " @" + focusOdxNode.GetXPath(VXPathType.OdxDb));

            VParamCollection paramCollection;
			string nodeType;
			// For any other node kind the method returns false and the rule does nothing.
			if (!GetParamCollection(focusOdxNode, out paramCollection, out nodeType))
			{
				return;
			}

			foreach (var param in paramCollection)
			{
				var tableStruct = param as VTableStruct;
				if (tableStruct != null)
				{
					bool isTableKeyInSameStruct = false;
					// A reference that cannot be resolved gives null, and it is reported in the
					// same way as a key found elsewhere.
					var tableKey = LinkResolveHelper.GetTableKeyFromLink(tableStruct.GetTableKeyRef(), focusOdxNode, context.ElementContext.DiagLayer);

					
					if (tableKey != null)
					{
						foreach (var otherParam in paramCollection)
						{
							// The match uses == on the resolved element and looks only at
							// parameters of this collection, so a TABLE-KEY in another request or
							// STRUCTURE does not satisfy it.
							if (otherParam == tableKey)
							{
								isTableKeyInSameStruct = true;
								break;
							}
						}
					}

					if (!isTableKeyInSameStruct)
					{
						string additionalInfo = string.Format(
								"The TABLE-STRUCT '{0}' references no TABLE-KEY within the same {1}.",
								tableStruct.GetShortName(), nodeType);

						// One issue is published per offending TABLE-STRUCT. It is anchored at the
						// enclosing request, response, STRUCTURE or ENV-DATA rather than at the
						// parameter.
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
			}
		}

		/// <summary>
		/// Returns true with the element's parameters and its XML element name when the node is one
		/// of the six supported kinds. For any other node the outputs stay null and empty and false
		/// is returned.
		/// </summary>
		private bool GetParamCollection(VOdxElement odxElement, out VParamCollection paramCollection, out string nodeType)
		{
			paramCollection = null;
			nodeType = string.Empty;

			var request = odxElement as VRequest;
			if (request != null)
			{
				paramCollection = request.ParamCollection();
				nodeType = "REQUEST";
				return true;
			}

			var posResponse = odxElement as VPosResponse;
			if (posResponse != null)
			{
				paramCollection = posResponse.ParamCollection();
				nodeType = "POS-RESPONSE";
				return true;
			}

			var negResponse = odxElement as VNegResponse;
			if(negResponse != null)
			{
				paramCollection = negResponse.ParamCollection();
				nodeType = "NEG-RESPONSE";
				return true;
			}

			var globalNegResponse = odxElement as VGlobalNegResponse;
			if(globalNegResponse != null)
			{
				paramCollection = globalNegResponse.ParamCollection();
				nodeType = "GLOBAL-NEG-RESPONSE";
				return true;
			}

			var structure = odxElement as VStructure;
			if(structure != null)
			{
				paramCollection = structure.ParamCollection();
				nodeType = "STRUCTURE";
				return true;
			}

			var envData = odxElement as VEnvData;
			if(envData != null)
			{
				paramCollection = envData.ParamCollection();
				nodeType = "ENV-DATA";
				return true;
			}

			return false;
		}

		public override void RegisterInConfiguration(Configuration configuration)
		{
			configuration.Rules[VOdxTagEnum.Request].Add(this);
			configuration.Rules[VOdxTagEnum.PosResponse].Add(this);
			configuration.Rules[VOdxTagEnum.NegResponse].Add(this);
			configuration.Rules[VOdxTagEnum.GlobalNegResponse].Add(this);
			configuration.Rules[VOdxTagEnum.Structure].Add(this);
			configuration.Rules[VOdxTagEnum.EnvData].Add(this);
		}
	}
}
