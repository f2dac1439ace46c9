/*
 * Checks that each KEY in a TABLE's rows is valid text for the physical data type of the
 * DATA-OBJECT-PROP referenced by KEY-DOP-REF. Apply first works out that type, then visits every
 * row wrapper. Inline TABLE-ROWs and rows reached through a TABLE-ROW-REF are both validated with
 * DataTypeHelper.StringIsDataTypeValid. One issue is published per failing row, anchored at the
 * inline row or at the TABLE-ROW-REF, and checking continues after a failure.
 */
namespace Vector.ODX201AsamRuleSet
{
	using Vector.ODX201Rules;
	using Vector.ODXToolset.ODX201Model;
    using Vector.ODX201Access;

    internal class Asam086 : Rule
    {
        internal Asam086()
			: base("Asam086", // id
			IssueLevel.Warning, // issue level
            "KEY within TABLE-ROW contains an invalid value", // message
            "KEY within TABLE-ROW must match with the physical data type of the DATA-OBJECT-PROP referenced by KEY-DOP-REF.", // description
			"TABLE-ROW cannot be evaluated properly", // implications
            "Correct KEY within TABLE-ROW or change referenced DATA-OBJECT-PROP") // correctiveAction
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

            // Without a KEY-DOP-REF that leads to a DATA-OBJECT-PROP there is no type to check
            // against, so the rule does nothing.
            if(!table.HasKeyDopRef() || !table.GetKeyDopRef().HasDataObjectProp())
            {
                return;
            }
            VDataObjectProp dataObjectProp = table.GetKeyDopRef().GetDataObjectProp();

            // PHYSICAL_UNKNOWN is kept when the DATA-OBJECT-PROP declares no physical type;
            // otherwise the base data type of its physical type is used.
            VPhysicalType.VPhysicalDataType dataObjectPropType = VPhysicalType.VPhysicalDataType.PHYSICAL_UNKNOWN;
            if (!dataObjectProp.HasPhysicalType())
            {
                dataObjectPropType = VPhysicalType.VPhysicalDataType.PHYSICAL_UNKNOWN;
            }
            else
            {
                dataObjectPropType = dataObjectProp.GetPhysicalType().GetBaseDataType();
            }
            foreach (var row in table.RowWrapperCollection())
            {
                if (row.IsTableRow())
                {
                    var tableRow = row.GetAsTableRow();
                    // In the inline branch an unknown type makes every KEY fail without calling
                    // the helper. For example, a TABLE with three inline rows whose
                    // DATA-OBJECT-PROP has no physical type yields three issues.
                    if (dataObjectPropType == VPhysicalType.VPhysicalDataType.PHYSICAL_UNKNOWN || !DataTypeHelper.StringIsDataTypeValid(tableRow.GetKey(), dataObjectPropType))
                    {
                        string additionalInfo = string.Format("KEY '{0}' within TABLE-ROW does not match the physical data type '{1}' of TABLE's '{2}' KEY-DOP '{3}'",
                                                tableRow.GetKey(), dataObjectPropType, table.GetShortName(), dataObjectProp.GetShortName());
                        Issue iss = new Issue(
                            this.IssueLevel, // Issue level
                            this.Id, // Rule id
                            this.Message, // message
                            this.Description, // description
                            this.Implications, // implications
                            this.CorrectiveAction, // corrective action

                            // optional parameters ...
                            additionalInfo, // additionalInfo
                            tableRow.OdxFileInfo.FileName, // odxFile
                            tableRow.GetXPath(VXPathType.OdxDb), // odxdbRef
                            tableRow, context.ElementContext
                            );
                        context.Publisher.OnIssue(iss);
                    }
                }

                // A wrapper is tested as a TABLE-ROW-REF separately from the TABLE-ROW test above.
                // A reference whose target row is not available is skipped.
                if (row.IsTableRowRef())
                {
                    if (row.GetAsTableRowRef().HasTableRow())
                    {
                        var tableRowRef = row.GetAsTableRowRef();
                        var tableRow = tableRowRef.GetTableRow();
                        // Here the KEY of the referenced row is judged by StringIsDataTypeValid
                        // alone, using the type found above.
                        if (!DataTypeHelper.StringIsDataTypeValid(tableRow.GetKey(), dataObjectPropType))
                        {
                            string additionalInfo = string.Format("KEY '{0}' within TABLE-ROW referenced by TABLE-ROW-REF does not match the physical data type '{1}' of TABLE's '{2}' KEY-DOP '{3}'",
                                                    tableRow.GetKey(), dataObjectPropType, table.GetShortName(), dataObjectProp.GetShortName());
                            // The issue is anchored at the TABLE-ROW-REF rather than the
                            // referenced row, so the report points to the place in this TABLE that
                            // brings the row in.
                            Issue iss = new Issue(
                                this.IssueLevel, // Issue level
                                this.Id, // Rule id
                                this.Message, // message
                                this.Description, // description
                                this.Implications, // implications
                                this.CorrectiveAction, // corrective action

                                // optional parameters ...
                                additionalInfo, // additionalInfo
                                tableRowRef.OdxFileInfo.FileName, // odxFile
                                tableRowRef.GetXPath(VXPathType.OdxDb), // odxdbRef
                                tableRowRef, context.ElementContext
                                );
                            context.Publisher.OnIssue(iss);
                        }
                    }
                }
            }
        }

        public override void RegisterInConfiguration(Configuration configuration)
        {
            // Registered for the same TABLE tag as Asam085.
            configuration.Rules[VOdxTagEnum.Table].Add(this);
        }
    }
}
