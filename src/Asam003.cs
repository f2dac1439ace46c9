/*
 * Reports an error for each registered element whose SHORT-NAME is missing, empty or fails the
 * short-name pattern of the shared regex helper. RegisterInConfiguration attaches this single rule
 * instance to a long list of ODX tags, so the engine calls the same Apply for all of them. Apply
 * resolves the name through GetShortName and publishes at most one issue per element. Element
 * types that are neither VQualified nor VDtc yield no name, so they are reported as missing a
 * SHORT-NAME rather than skipped.
 */
using System;

using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    class Asam003 : ODX201Rules.Rule
    {
        /// <summary>
        /// Issue level is ERROR, unlike the WARNING level of the language and PROG-CODE rules. The
        /// description text names a pattern, but the test actually applied is MatchRegexShortname.
        /// </summary>
        internal Asam003() : base("Asam003", IssueLevel.ERROR, "SHORT-NAME does not match the naming convention",
            "Every SHORT-NAME value is matched against the regular expression [a-zA-Z0-9_]+", 
            "SHORT-NAME cannot be evaluated properly", "Correct SHORT-NAME")
        {
        }

        /// <summary>
        /// Implementation of ASAM rule "short name":
        /// </summary>
        public override void Apply(Context context)
        {
            // The rule announcement and debug trace come before any check, so every visited
            // element is logged even when no issue results.
            context.Publisher.OnRule(this);

            VOdxElement odxElement = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(this.Id + " @" + odxElement.GetXPath(VXPathType.FILE_XPATH));

            // Null when the element is neither VQualified nor VDtc, and then handled like a
            // missing SHORT-NAME.
            string shortName = GetShortName(odxElement);

            // An empty or missing SHORT-NAME is reported here, and only once: the pattern check
            // below is not run on it.
            if (string.IsNullOrEmpty(shortName))
            {
                // The same detail text covers both a null and an empty name, so the two cases
                // cannot be told apart in the published issue.
                string issueDetails = "SHORT-NAME is missing";
                Issue issue = new Issue(this.IssueLevel, this.Id, this.Message, this.Description, this.Implications, this.CorrectiveAction, issueDetails, odxElement.OdxFileInfo.FileName, odxElement.GetXPath(VXPathType.FILE_XPATH), odxElement, context.ElementContext);

                context.Publisher.OnIssue(issue);
                // Returning here keeps a null or empty string away from the pattern check.
                return;
            }

            // This check runs for every element that has a SHORT-NAME.
            if (false == ODX201Access.RegexHelper.MatchRegexShortname(shortName))
            {
                // The offending value is quoted in the details, so the report shows the exact
                // string that was tested.
                string issueDetails = String.Format("SHORT-NAME '{0}' does not match the naming convention", shortName);
                Issue issue = new Issue(this.IssueLevel, this.Id, this.Message, this.Description, this.Implications, this.CorrectiveAction, issueDetails, odxElement.OdxFileInfo.FileName, odxElement.GetXPath(VXPathType.FILE_XPATH), odxElement, context.ElementContext);

                context.Publisher.OnIssue(issue);
            }
        }

        /// <summary>
        /// Tries the VQualified cast first and falls back to VDtc, which carries its own
        /// GetShortName. Any other element type yields null. Because of the order of the casts, an
        /// element that matched both types would take its name from VQualified.
        /// </summary>
        private static string GetShortName(VOdxElement odxElement)
        {
            VQualified qualified = odxElement as VQualified;
            if (null != qualified)
            {
                return qualified.GetShortName();
            }
            
            VDtc dtc = odxElement as VDtc;
            if (null == dtc)
                return null;

            return dtc.GetShortName();
        }

        public override void RegisterInConfiguration(Configuration configuration)
        {
            // Every tag listed here sends its elements to this same instance. To cover a new
            // element type, add its tag here; if its class is neither VQualified nor VDtc,
            // GetShortName must also learn it, or every such element is reported as missing a
            // SHORT-NAME.
            configuration.Rules[VOdxTagEnum.ODX_CASE].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_CHECKSUM].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_COMPANY_DATA].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_COMPARAM].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_DATA_BLOCK].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_DEFAULT_CASE].Add(this);
            // DTC elements are registered here, and GetShortName reads their name through the
            // separate VDtc branch.
            configuration.Rules[VOdxTagEnum.ODX_DTC].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_ECU_GROUP].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_ECU_MEM].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_ECU_MEM_CONNECTOR].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_EXTERN_FLASHDATA].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_FLASH_CLASS].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_FUNCT_CLASS].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_INTERN_FLASHDATA].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_MULTIPLE_ECU_JOB].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_NEG_OUTPUT_PARAM].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_OEM].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_OUTPUT_PARAM].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_PHYS_CONST].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_PHYS_DIMENSION].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_PHYSICAL_VEHICLE_LINK].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_REQUEST].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_SDG_CAPTION].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_SEGMENT].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_SESSION].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_SESSION_DESC].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_STATIC_FIELD].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_SUB_COMPONENT].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_TABLE].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_TABLE_KEY].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_TABLE_ROW].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_TABLE_STRUCT].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_UNIT].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_UNIT_GROUP].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_VALUE].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_VEHICLE_CONNECTOR].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_VEHICLE_TYPE].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_ACCESS_LEVEL].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_BASE_VARIANT].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_CODED_CONST].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_COMPARAM_SPEC].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_DATA_OBJECT_PROP].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_DIAG_LAYER_CONTAINER].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_DIAG_SERVICE].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_DTC_DOP].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_DYNAMIC].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_DYNAMIC_ENDMARKER_FIELD].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_DYNAMIC_LENGTH_FIELD].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_ECU_PROXY].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_ECU_SHARED_DATA].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_ECU_VARIANT].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_END_OF_PDU_FIELD].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_ENV_DATA].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_ENV_DATA_DESC].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_EXTERNAL_ACCESS_METHOD].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_FLASH].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_FUNCTIONAL_GROUP].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_GLOBAL_NEG_RESPONSE].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_INPUT_PARAM].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_LENGTH_KEY].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_LIBRARY].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_LOGICAL_LINK].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_MODEL_YEAR].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_MULTIPLE_ECU_JOB_SPEC].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_MUX].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_NEG_RESPONSE].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_NRC_CONST].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_PARAM].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_POS_RESPONSE].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_PROTOCOL].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_RESERVED].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_SINGLE_ECU_JOB].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_STATE].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_STATE_CHART].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_STATE_TRANSITION].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_STRUCTURE].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_SYSTEM].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_TABLE_ENTRY].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_TEAM_MEMBER].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_VEHICLE_CONNECTOR_PIN].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_VEHICLE_INFO_SPEC].Add(this);
            configuration.Rules[VOdxTagEnum.ODX_VEHICLE_INFORMATION].Add(this);
        }
    }
}
