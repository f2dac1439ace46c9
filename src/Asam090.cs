/*
 * Warns when a VALUE, a field, a CASE or a DEFAULT-CASE references a STRUCTURE whose parameters
 * include a TABLE-ENTRY. GetStructure resolves the referenced STRUCTURE for each of these element
 * kinds. Apply then scans that STRUCTURE's parameters and publishes one issue, anchored at the
 * referencing element, on the first TABLE-ENTRY it finds.
 */
namespace Vector.ODX201AsamRuleSet
{
	using Vector.ODX201Access;
	using Vector.ODX201Rules;
	using Vector.ODXToolset.ODX201Model;

    internal class Asam090 : Rule
	{
		internal Asam090()
			: base("Asam090", // id
			IssueLevel.Warning, // issue level
			"Reference to STRUCTURE containing a TABLE-ENTRY not allowed", // message
			"Parameter TABLE-ENTRY can only be used in a STRUCTURE referenced by a TABLE-ROW.", // description
			"STRUCTURE cannot be evaluated properly", // implications
			"Remove reference to this STRUCTURE") // correctiveAction
		{
		}

		public override void Apply(Vector.ODX201Rules.Context context)
		{
			context.Publisher.OnRule(this);
			var focusOdxNode = context.FocusOdxNode;
			context.Publisher.OnDebugInfo(this.Id + " @" + focusOdxNode.GetXPath(VXPathType.OdxDb));

            var structure = GetStructure(context.FocusOdxNode, context.ElementContext.DiagLayer);
			if (structure == null)
			{
				return;
			}

			// Only the direct parameters of the STRUCTURE are scanned.
			foreach (var param in structure.ParamCollection())
			{
				if (param is VTableEntry)
				{
					string xmlTag = VOdxTagEnumMapper.EnumToChar(focusOdxNode.GetOdxTag());
					string additionalInfo = string.Format("{0} element references the STRUCTURE '{1}' containing a TABLE-ENTRY",
											xmlTag, structure.GetShortName());

					Issue iss = new Issue(
						IssueLevel.Warning, // Issue level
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
					// Breaking after the first TABLE-ENTRY keeps it to one issue per referencing
					// element, even when the STRUCTURE holds several TABLE-ENTRY parameters.
					break;
				}
			}
		}

        /// <summary>
        /// Returns the STRUCTURE the element references. It returns null when the element kind is
        /// not handled, when the reference is absent or unresolved, or when the target is not a
        /// VStructure.
        /// </summary>
        private static VStructure GetStructure(VOdxElement odxElement, VDiagLayer layer)
		{
			var v = odxElement as VValue;
			if (v != null)
			{
				// The DOP link is resolved within the given layer and then narrowed with as, so a
				// DOP of any other kind gives null.
				return LinkResolveHelper.GetDopBaseFromLink(v.GetDopBaseLink(), layer) as VStructure;
			}

			var f = odxElement as VField;
			if (f != null)
			{
				// Only the basic-structure branch of the field's choice is followed; a field that
				// uses the ENV-DATA-DESC reference instead gives null.
				if (f.HasBasicStructureRefEnvDataDescRefChoice() && f.GetBasicStructureRefEnvDataDescRefChoice().IsBasicStructureRef())
				{
					VBasicStructureLink bsl = f.GetBasicStructureRefEnvDataDescRefChoice().GetAsBasicStructureRef();
					if (bsl.HasBasicStructure())
					{
						// This result is also narrowed with as, so a basic structure that is not a
						// VStructure gives null.
						return bsl.GetBasicStructure() as VStructure;
					}
					else
					{
						return null;
					}
				}
				return null;
			}

            VStructureLink structureLink = null;

            // CASE and DEFAULT-CASE handle their structure reference the same way, so the link is
            // gathered into one variable and resolved once below.
            var c = odxElement as VCase;
            if (c != null)
            {
                if (c.HasStructureRef())
                {
                    structureLink = c.GetStructureRef();
                }
            }
            else
            {
                var dc = odxElement as VDefaultCase;
                if (dc != null)
                {
                    if (dc.HasStructureRef())
                    {
                        structureLink = dc.GetStructureRef();
                    }
                }
            }

            if (structureLink != null)
            {
                if (structureLink.HasStructure())
                {
                    return structureLink.GetStructure();
                }
            }

			return null;
		}

		public override void RegisterInConfiguration(Configuration configuration)
		{
			configuration.Rules[VOdxTagEnum.Value].Add(this);
			configuration.Rules[VOdxTagEnum.DynamicEndmarkerField].Add(this);
			configuration.Rules[VOdxTagEnum.DynamicLengthField].Add(this);
			configuration.Rules[VOdxTagEnum.Endofpdufield].Add(this);
			configuration.Rules[VOdxTagEnum.StaticField].Add(this);
			configuration.Rules[VOdxTagEnum.DefaultCase].Add(this);
			configuration.Rules[VOdxTagEnum.Case].Add(this);
		}
	}
}
