/*
 * Checks that the SHORT-NAME of an ODX element has at most 127 characters and publishes an error
 * issue for each element that exceeds the limit. RegisterInConfiguration adds the one rule
 * instance to the rule list of many element tags. Apply then handles one focus element taken from
 * the Context and reads its name through GetShortName. Apply first announces the rule and writes a
 * debug line with the element's XPath, then either returns quietly or publishes a single issue.
 * The rule keeps no state between calls, so the same instance serves every tag it is registered
 * for.
 */
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    internal class Asam036 : Rule
    {
        /// <summary>
        /// Passes the rule id, the Error level and the message, description, implications and
        /// corrective-action texts to the base Rule. Apply later reads them back through Id,
        /// IssueLevel, Message and the other inherited members when it builds an Issue.
        /// </summary>
        internal Asam036()
            : base("Asam036", IssueLevel.Error, "SHORT-NAME has a wrong length", "Every SHORT-NAME must have not more than 127 characters.", "SHORT-NAME cannot be evaluated properly", "Correct SHORT-NAME length")
        {
        }

        /// <summary>
        /// Each call reports at most one issue, and only for the focus element.
        /// </summary>
        public override void Apply(Context context)
        {
            context.Publisher.OnRule(this);
            VOdxElement focusOdxNode = context.FocusOdxNode;
            // The debug line uses the same ExternalDataAccessCpp XPath form as the XPath stored in
            // the issue, so both point to the same spot.
            context.Publisher.OnDebugInfo(Id + " @" + focusOdxNode.GetXPath(VXPathType.ExternalDataAccessCpp));

            string shortName = GetShortName(focusOdxNode);
            // A null name means the element is neither VQualified nor VDtc, and an empty name has
            // no length to exceed; in both cases the check ends without an issue.
            if (string.IsNullOrEmpty(shortName))
            {
                return;
            }

            // The limit is inclusive. A name of 127 characters passes, while one of 128 gives the
            // detail text "SHORT-NAME '...' has the length 128, but maximum is 127".
            if (shortName.Length > 127)
            {
                string tmp = string.Format("SHORT-NAME '{0}' has the length {1}, but maximum is 127", shortName, shortName.Length);

                // The issue points at the focus element itself: its file name, its XPath and the
                // node, plus the element context from the Context.
                Issue issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction,
                    tmp,
                    focusOdxNode.OdxFileInfo.FileName,
                    focusOdxNode.GetXPath(VXPathType.ExternalDataAccessCpp), focusOdxNode, context.ElementContext);
                context.Publisher.OnIssue(issue);
            }
        }

        /// <summary>
        /// Resolves the name by model type. VQualified is tried first, VDtc is the fallback, and
        /// any other type gives null, which Apply treats as nothing to check.
        /// </summary>
        private static string GetShortName(VOdxElement odxElement)
        {
            var qualifiedElement = odxElement as VQualified;
            if (qualifiedElement != null) return qualifiedElement.GetShortName();
            var dtc = odxElement as VDtc;
            return dtc == null ? null : dtc.GetShortName();
        }

        public override void RegisterInConfiguration(Configuration configuration)
        {
            // This first group lists plural tags. For any of them whose element is neither
            // VQualified nor VDtc, Apply finds no name and returns without an issue.
            configuration.Rules[VOdxTagEnum.CellRefsTag].Add(this);
            configuration.Rules[VOdxTagEnum.CheckObjectsTag].Add(this);
            configuration.Rules[VOdxTagEnum.CodesTag].Add(this);
            configuration.Rules[VOdxTagEnum.DataObjectsTag].Add(this);
            configuration.Rules[VOdxTagEnum.DataParamsTag].Add(this);
            configuration.Rules[VOdxTagEnum.DopBaseTag].Add(this);
            configuration.Rules[VOdxTagEnum.DopsTag].Add(this);
            configuration.Rules[VOdxTagEnum.DtcsTag].Add(this);
            configuration.Rules[VOdxTagEnum.EcuSharedDatasTag].Add(this);
            configuration.Rules[VOdxTagEnum.EnvObjectRefsTag].Add(this);
            configuration.Rules[VOdxTagEnum.EnvObjectTag].Add(this);
            configuration.Rules[VOdxTagEnum.EnvironmentDataTag].Add(this);
            configuration.Rules[VOdxTagEnum.FunctClassRefsTag].Add(this);
            configuration.Rules[VOdxTagEnum.IntervalsTag].Add(this);
            configuration.Rules[VOdxTagEnum.LocationsTag].Add(this);
            configuration.Rules[VOdxTagEnum.LookupsTag].Add(this);
            configuration.Rules[VOdxTagEnum.MemoriesTag].Add(this);
            configuration.Rules[VOdxTagEnum.ParamsTag].Add(this);
            configuration.Rules[VOdxTagEnum.ProgConditionsTag].Add(this);
            configuration.Rules[VOdxTagEnum.ProtStacksTag].Add(this);
            configuration.Rules[VOdxTagEnum.RequestRefTag].Add(this);
            configuration.Rules[VOdxTagEnum.RequestTag].Add(this);
            configuration.Rules[VOdxTagEnum.ResponseRefTag].Add(this);
            configuration.Rules[VOdxTagEnum.ResponsesTag].Add(this);
            configuration.Rules[VOdxTagEnum.RetriesTag].Add(this);
            configuration.Rules[VOdxTagEnum.SecurityRefTag].Add(this);
            configuration.Rules[VOdxTagEnum.SessionRefTag].Add(this);
            configuration.Rules[VOdxTagEnum.StructsTag].Add(this);
            configuration.Rules[VOdxTagEnum.TableInstancesTag].Add(this);
            configuration.Rules[VOdxTagEnum.TablerefsTag].Add(this);
            configuration.Rules[VOdxTagEnum.TablesTag].Add(this);
            configuration.Rules[VOdxTagEnum.TypelimitVarsTag].Add(this);
            configuration.Rules[VOdxTagEnum.TlRefsTag].Add(this);
            configuration.Rules[VOdxTagEnum.TypelimitsTag].Add(this);
            configuration.Rules[VOdxTagEnum.UnitGroupRefsTag].Add(this);
            configuration.Rules[VOdxTagEnum.UnitsTag].Add(this);
            configuration.Rules[VOdxTagEnum.VariablesTag].Add(this);

            // The second group lists singular element tags, such as variants, DOPs, parameters,
            // tables and units, whose SHORT-NAME is read the same way.
            configuration.Rules[VOdxTagEnum.ADataTag].Add(this);
            configuration.Rules[VOdxTagEnum.BaseVariantTag].Add(this);
            configuration.Rules[VOdxTagEnum.CodedConstTag].Add(this);
            configuration.Rules[VOdxTagEnum.CompuScaleTag].Add(this);
            configuration.Rules[VOdxTagEnum.DataObjectPropTag].Add(this);
            configuration.Rules[VOdxTagEnum.DataParamTag].Add(this);
            configuration.Rules[VOdxTagEnum.DiagServiceTag].Add(this);
            configuration.Rules[VOdxTagEnum.DtcDopTag].Add(this);
            configuration.Rules[VOdxTagEnum.DtcRefTag].Add(this);
            configuration.Rules[VOdxTagEnum.DtcTag].Add(this);
            configuration.Rules[VOdxTagEnum.EcuSharedDataTag].Add(this);
            configuration.Rules[VOdxTagEnum.EnvDataDescTag].Add(this);
            configuration.Rules[VOdxTagEnum.EnvDataFullTag].Add(this);
            configuration.Rules[VOdxTagEnum.ProtocolTag].Add(this);
            configuration.Rules[VOdxTagEnum.EnvObjectRefTag].Add(this);
            configuration.Rules[VOdxTagEnum.FunctClassRefTag].Add(this);
            configuration.Rules[VOdxTagEnum.FunctionalClassTag].Add(this);
            configuration.Rules[VOdxTagEnum.InputParamTag].Add(this);
            configuration.Rules[VOdxTagEnum.InternalConstrTag].Add(this);
            configuration.Rules[VOdxTagEnum.EcuVariantTag].Add(this);
            configuration.Rules[VOdxTagEnum.IntervalTag].Add(this);
            configuration.Rules[VOdxTagEnum.LimitTag].Add(this);
            configuration.Rules[VOdxTagEnum.LowOutputParamTag].Add(this);
            configuration.Rules[VOdxTagEnum.MeaningTag].Add(this);
            configuration.Rules[VOdxTagEnum.MuxDopTag].Add(this);
            configuration.Rules[VOdxTagEnum.NegativeResponseTag].Add(this);
            configuration.Rules[VOdxTagEnum.NormalDopTag].Add(this);
            configuration.Rules[VOdxTagEnum.ParamTag].Add(this);
            configuration.Rules[VOdxTagEnum.PhysConstTag].Add(this);
            configuration.Rules[VOdxTagEnum.PhysicalTypeTag].Add(this);
            configuration.Rules[VOdxTagEnum.PreconditionStateRefTag].Add(this);
            configuration.Rules[VOdxTagEnum.ReservedParamTag].Add(this);
            configuration.Rules[VOdxTagEnum.PosResponseTag].Add(this);
            configuration.Rules[VOdxTagEnum.ResponseTag].Add(this);
            configuration.Rules[VOdxTagEnum.SessionTag].Add(this);
            configuration.Rules[VOdxTagEnum.StateChartTag].Add(this);
            configuration.Rules[VOdxTagEnum.StateTag].Add(this);
            configuration.Rules[VOdxTagEnum.StateTransitionTag].Add(this);
            configuration.Rules[VOdxTagEnum.StaticFieldTag].Add(this);
            configuration.Rules[VOdxTagEnum.StructTag].Add(this);
            configuration.Rules[VOdxTagEnum.TableEntryTag].Add(this);
            configuration.Rules[VOdxTagEnum.TableKeyTag].Add(this);
            configuration.Rules[VOdxTagEnum.TableRowTag].Add(this);
            configuration.Rules[VOdxTagEnum.TableStructTag].Add(this);
            configuration.Rules[VOdxTagEnum.TableTag].Add(this);
            configuration.Rules[VOdxTagEnum.UnitGroupTag].Add(this);
            configuration.Rules[VOdxTagEnum.UnitTag].Add(this);
        }
    }
}
