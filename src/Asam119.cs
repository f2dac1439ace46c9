/*
 * Reports a DYN-DEFINED-SPEC whose referenced TABLEs, grouped by SEMANTIC, hold more than one
 * TABLE-ROW with the same KEY. Apply walks the table links of each DYN-ID-DEF-MODE-INFO and
 * resolves each link to a TABLE in the current diag layer. It collects that table's rows, whether
 * they are defined inline or reached through a row reference. Rows are tallied in a two-level map
 * from SEMANTIC to KEY to a TableAndTableRowNames record, which also gathers the quoted table and
 * row names. After all links are read, one issue is published for each SEMANTIC and KEY pair whose
 * tally exceeds one.
 */
using System;
using System.Collections.Generic;
using Vector.ODX201Access;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    internal class Asam119 : Rule
    {
        /// <summary>
        /// Supplies the rule id, the Error level and the message, description, implications and
        /// corrective action texts that Apply copies into every Issue it raises.
        /// </summary>
        internal Asam119()
            : base("Asam119",
                   IssueLevel.Error,
                   "Invalid DYN-DEFINED-SPEC referencing TABLEs with the same SEMANTIC having TABLE-ROWs with same KEY",
                   "Within one DYN-DEFINED-SPEC all referenced TABLEs with the same SEMANTIC shall not contain multiple TABLE-ROWs with the same KEY. ",
                   "DYN-DEFINED-SPEC cannot be evaluated properly",
                   "Change referenced TABLEs or change their defined or imported TABLE-ROWs")
        { }

        public override void Apply(Context context)
        {
            // The rule start and debug location are published before the type check, so they
            // appear for every focus node, including nodes this rule then skips.
            context.Publisher.OnRule(this);
            var odxElement = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(this.Id + " @" + odxElement.GetXPath(VXPathType.DataItem));

            VDynDefinedSpec dynDefinedSpec = context.FocusOdxNode as VDynDefinedSpec;
            if (dynDefinedSpec == null)
            {
                return;
            }

            // A spec with no mode infos would only leave the map empty and raise no issues, so
            // returning early just skips the walk.
            if (!dynDefinedSpec.HasDynIdDefModeInfoCollection())
            {
                return;
            }

            // holds the TABLE SEMANTIC, TABLE KEY, TABLE SHORT-NAME and TABLE ROW SHORT-NAME info
            Dictionary<string, Dictionary<string, TableAndTableRowNames>> dynDefVariantKeyToTableInfo = 
                new Dictionary<string, Dictionary<string, TableAndTableRowNames>>();
            // Each row is counted once per SEMANTIC, however often its table is linked.
            HashSet<Tuple<string, VTableRow>> countedRows = new HashSet<Tuple<string, VTableRow>>();

            foreach (VDynIdDefModeInfo dynIdDefModeInfo in dynDefinedSpec.DynIdDefModeInfoCollection())
            {
                if (!dynIdDefModeInfo.HasTableLinkCollection())
                {
                    continue;
                }

                foreach (VTableLink tableLink in dynIdDefModeInfo.TableLinkCollection())
                {
                    // Links that don't resolve in the current diag layer and tables with no
                    // SEMANTIC are skipped, so they can neither cause a duplicate nor take part in
                    // one.
                    VTable table = LinkResolveHelper.GetTableFromLink(tableLink, context.ElementContext.DiagLayer);
                    if (table == null)
                    {
                        continue;
                    }

                    if (!table.HasSemantic())
                    {
                        continue;
                    }

                    string tableSemantic = table.GetSemantic();
                    string tableNameString = "'" + table.GetShortName() + "'";
                    // A row wrapper holds either an inline TABLE-ROW or a reference to one. A
                    // reference with no target row leaves tableRow null, and that row is skipped
                    // below.
                    foreach (IRowWrapper rowWrapper in table.RowWrapperCollection())
                    {
                        VTableRow tableRow = rowWrapper.GetAsTableRow();
                        if (tableRow == null)
                        {
                            VTableRowLink tableRowLink = rowWrapper.GetAsTableRowRef();
                            if ((tableRowLink != null) && (tableRowLink.HasTableRow()))
                            {
                                tableRow = tableRowLink.GetTableRow();
                            }
                        }

                        // The null test comes first, so a missing row never enters the set.
                        // HashSet.Add records the pair and returns false on a repeat, which sends
                        // that row to continue.
                        if (tableRow == null || !countedRows.Add(Tuple.Create(tableSemantic, tableRow)))
                        {
                            continue;
                        }

                        string tableRowNameString = "'" + tableRow.GetShortName() + "'";

                        // The first row seen for a SEMANTIC creates both map levels, with a count
                        // of one for its KEY.
                        if (!(dynDefVariantKeyToTableInfo.ContainsKey(tableSemantic)))
                        {
                            TableAndTableRowNames tableAndTableRowNames = new TableAndTableRowNames();
                            tableAndTableRowNames.TableNames = tableNameString;
                            tableAndTableRowNames.TableRowNames = tableRowNameString;
                            tableAndTableRowNames.TableRowCount = 1;
                            Dictionary<string, TableAndTableRowNames> tableRowKeyToTableAndTableRowNames = 
                                new Dictionary<string, TableAndTableRowNames>();

                            tableRowKeyToTableAndTableRowNames.Add(tableRow.GetKey(), tableAndTableRowNames);
                            dynDefVariantKeyToTableInfo.Add(tableSemantic, tableRowKeyToTableAndTableRowNames);
                        }
                        else
                        {
                            Dictionary<string, TableAndTableRowNames> tableRowKeyToTableAndTableRowNames = 
                                dynDefVariantKeyToTableInfo[tableSemantic];

                            if (!(tableRowKeyToTableAndTableRowNames.ContainsKey(tableRow.GetKey())))
                            {
                                TableAndTableRowNames tableAndTableRowNames = new TableAndTableRowNames();
                                tableAndTableRowNames.TableNames = tableNameString;
                                tableAndTableRowNames.TableRowNames = tableRowNameString;
                                tableAndTableRowNames.TableRowCount = 1;
                                tableRowKeyToTableAndTableRowNames.Add(tableRow.GetKey(), tableAndTableRowNames);
                            }
                            else
                            {
                                // The count goes up for every further row with this key.
                                TableAndTableRowNames tableAndTableRowNames = tableRowKeyToTableAndTableRowNames[tableRow.GetKey()];
                                // A name is appended only when its quoted form isn't already in
                                // the list, so a second row from the same table leaves TableNames
                                // unchanged. Example: R1 with KEY K in T1, then R2 with KEY K in
                                // T2, gives TableNames 'T1', 'T2', TableRowNames 'R1', 'R2' and
                                // count 2.
                                if (!(tableAndTableRowNames.TableNames.Contains(tableNameString)))
                                {
                                    tableAndTableRowNames.TableNames = tableAndTableRowNames.TableNames + ", " + tableNameString;
                                }

                                if (!(tableAndTableRowNames.TableRowNames.Contains(tableRowNameString)))
                                {
                                    tableAndTableRowNames.TableRowNames = tableAndTableRowNames.TableRowNames + ", " + tableRowNameString;
                                }

                                tableAndTableRowNames.TableRowCount = tableAndTableRowNames.TableRowCount + 1;
                            }
                        }
                    }
                }
            }

            // Only entries with a count above one are reported. Each offending SEMANTIC and KEY
            // pair yields one issue that lists every table and row sharing that key.
            foreach (KeyValuePair<string, Dictionary<string, TableAndTableRowNames>> semanticDescr in dynDefVariantKeyToTableInfo)
            {
                foreach (KeyValuePair<string, TableAndTableRowNames> tableDescr in semanticDescr.Value)
                {
                    if (tableDescr.Value.TableRowCount > 1)
                    {
                        string debugInfoString = String.Format
                        (
                            "Within one DYN-DEFINED-SPEC the TABLE(s) {0} with SEMANTIC '{1}' are referenced having mutliple TABLE-ROWs {2} with KEY '{3}'",
                            tableDescr.Value.TableNames,
                            semanticDescr.Key,
                            tableDescr.Value.TableRowNames,
                            tableDescr.Key
                        );
                        
                        // The issue is attached to the DYN-DEFINED-SPEC itself, using its file
                        // name and XPath, and not to the tables or rows involved.
                        Issue issue = new Issue
                        (
                            this.IssueLevel,
                            this.Id,
                            this.Message,
                            this.Description,
                            this.Implications,
                            this.CorrectiveAction,
                            debugInfoString,
                            odxElement.OdxFileInfo.FileName,
                            odxElement.GetXPath(VXPathType.DataItem),
                            odxElement,
                            context.ElementContext
                        );

                        context.Publisher.OnIssue(issue);
                    }
                }
            }
        }

        public override void RegisterInConfiguration(Configuration configuration)
        {
            // The rule is registered only for DYN-DEFINED-SPEC, so the cast in Apply normally
            // succeeds. The null check there still returns quietly for any other node.
            configuration.Rules[VOdxTagEnum.DYN_DEFINED_SPEC].Add(this);
        }

        /// <summary>
        /// Accumulator for one SEMANTIC and KEY pair. It holds comma-separated quoted table and row
        /// names for the message and the number of distinct rows seen with that key.
        /// </summary>
        class TableAndTableRowNames
        {
            public string TableNames;
            public string TableRowNames;
            public int TableRowCount;
        }
    }
}
