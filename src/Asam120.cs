/*
 * Flags an ODX element whose SHORT-NAME begins with the exact text GEN3D_. Apply gets the name
 * from GetShortName, which reads it from a VQualified element, or else from a VDtc, and returns
 * null for anything else. Apply takes the first six characters, compares them case-sensitively
 * with the prefix and publishes one Error issue on a match. RegisterInConfiguration adds the rule
 * to the configuration's rule list for each of a long set of element tags.
 */
using System;
using System.Collections.Generic;

using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    internal class Asam120 : Rule
    {
        /// <summary>
        /// Supplies the rule id, the Error level and the fixed texts that Apply copies into the
        /// Issue it raises on a match.
        /// </summary>
        internal Asam120()
            : base("Asam120",
                   IssueLevel.Error,
                   "SHORT-NAME violates prefix condition",
                   "A SHORT-NAME shall not begin with the prefix 'GEN3D_'",
                   "SHORT-NAME cannot be evaluated properly",
                   "Correct SHORT-NAME prefix")                                                                                                   
        {
        }

        public override void Apply(Context context)
        {
            // The rule start and debug location are published before any check, so they appear
            // even for elements that have no SHORT-NAME.
            context.Publisher.OnRule(this);
            var odxElement = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(this.Id + " @" + odxElement.GetXPath(VXPathType.DataItem));

            string shortname = GetShortName(odxElement);
            // Null covers elements that are neither VQualified nor VDtc, so a registered tag whose
            // element casts to neither is passed over silently. An empty name is skipped as well.
            if (string.IsNullOrEmpty(shortname))
            {
                return;
            }

            string prefix = string.Empty;
            // A name shorter than the six-character prefix can never match. Returning here also
            // keeps Remove(6) below from throwing on a short string.
            if (shortname.Length < 6)
            {
                return;
            }
 
            // Remove(6) keeps only the first six characters, and a name of exactly six characters
            // is already the whole prefix. Example: GEN3D_Pump gives GEN3D_, while GEN3D has five
            // characters and returned above.
            if (shortname.Length != 6)
            {
                prefix = shortname.Remove(6);
            }
            else
            {
                prefix = shortname;
            }

            // string.Equals compares ordinally and case-sensitively, so gen3d_Pump and GEN3D-Pump
            // are not reported.
            if (prefix.Equals("GEN3D_"))
            {
                // The debug text quotes both the full SHORT-NAME and the matched prefix. The issue
                // is bound to the element's own file name and XPath.
                string debugInfoString = string.Format("SHORT-NAME '{0}' has prefix '{1}'", shortname, prefix);
                Issue issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, debugInfoString, odxElement.OdxFileInfo.FileName, odxElement.GetXPath(VXPathType.DataItem), odxElement, context.ElementContext);
                context.Publisher.OnIssue(issue);
            }
        }

        #region Helpers
        /// <summary>
        /// The VQualified cast is tried first. The VDtc branch runs only when that cast fails, and
        /// any other element gets null.
        /// </summary>
        private static string GetShortName(VOdxElement odxElement)
        {
            VQualified qualified = odxElement as VQualified;
            if (qualified != null)
            {
                return qualified.GetShortName();
            }

            VDtc dtc = odxElement as VDtc;
            if (dtc != null)
            {
                return dtc.GetShortName();
            }
            return null;
        }
        #endregion

        public override void RegisterInConfiguration(Configuration configuration)
        {
            // Each Add puts this rule in the configuration's list for that tag. A tag left out of
            // this method does not get the rule from here, whatever its SHORT-NAME.
            configuration.Rules[VOdxTagEnum.CASE].Add(this);
            configuration.Rules[VOdxTagEnum.CHECKSUM].Add(this);
            configuration.Rules[VOdxTagEnum.COMPANY_DATA].Add(this);
            configuration.Rules[VOdxTagEnum.COMPARAM].Add(this);
            configuration.Rules[VOdxTagEnum.DATABLOCK].Add(this);
            configuration.Rules[VOdxTagEnum.DEFAULT_CASE].Add(this);
            // DTC is in this list. Its name is read through the VDtc branch of GetShortName
            // whenever the element does not cast to VQualified.
            configuration.Rules[VOdxTagEnum.DTC].Add(this);
            configuration.Rules[VOdxTagEnum.ECU_MEM].Add(this);
            configuration.Rules[VOdxTagEnum.ECU_MEM_CONNECTOR].Add(this);
            configuration.Rules[VOdxTagEnum.ECU_NAME].Add(this);
            configuration.Rules[VOdxTagEnum.EXTERN_FLASHDATA].Add(this);
            configuration.Rules[VOdxTagEnum.FUNCTIONAL_GROUP].Add(this);
            configuration.Rules[VOdxTagEnum.FUNCT_CLASS].Add(this);
            configuration.Rules[VOdxTagEnum.INPUT_PARAM].Add(this);
            configuration.Rules[VOdxTagEnum.MULTIPLE_ECU_JOB].Add(this);
            configuration.Rules[VOdxTagEnum.NEG_OUTPUT_PARAM].Add(this);
            configuration.Rules[VOdxTagEnum.OEM].Add(this);
            configuration.Rules[VOdxTagEnum.OUTPUT_PARAM].Add(this);
            configuration.Rules[VOdxTagEnum.PHYSICAL_VEHICLE_LINK].Add(this);
            configuration.Rules[VOdxTagEnum.PHYS_CONST].Add(this);
            configuration.Rules[VOdxTagEnum.PHYS_DIMENSION].Add(this);
            configuration.Rules[VOdxTagEnum.REQUEST].Add(this);
            configuration.Rules[VOdxTagEnum.SDG_CAPTION].Add(this);
            configuration.Rules[VOdxTagEnum.SECURITY].Add(this);
            configuration.Rules[VOdxTagEnum.SEGMENT].Add(this);
            configuration.Rules[VOdxTagEnum.SESSION].Add(this);
            configuration.Rules[VOdxTagEnum.STATE_TRANSITION].Add(this);
            configuration.Rules[VOdxTagEnum.STRUCTURE].Add(this);
            configuration.Rules[VOdxTagEnum.TABLE_ENTRY].Add(this);
            configuration.Rules[VOdxTagEnum.TABLE_ROW].Add(this);
            configuration.Rules[VOdxTagEnum.TABLE_STRUCT].Add(this);
            configuration.Rules[VOdxTagEnum.TEAM_MEMBER].Add(this);
            configuration.Rules[VOdxTagEnum.UNIT_GROUP].Add(this);
            configuration.Rules[VOdxTagEnum.VALUE].Add(this);
            configuration.Rules[VOdxTagEnum.VEHICLE_CONNECTOR].Add(this);
            configuration.Rules[VOdxTagEnum.VEHICLE_CONNECTOR_PIN].Add(this);
            configuration.Rules[VOdxTagEnum.VEHICLE_TYPE].Add(this);

            // This block continues the same registration. Every tag here goes through the same
            // GetShortName lookup in Apply.
            configuration.Rules[VOdxTagEnum.ADDITIONAL_AUDIENCE].Add(this);
            configuration.Rules[VOdxTagEnum.BASE_VARIANT].Add(this);
            configuration.Rules[VOdxTagEnum.CODED_CONST].Add(this);
            configuration.Rules[VOdxTagEnum.COMPARAM_SPEC].Add(this);
            configuration.Rules[VOdxTagEnum.DATA_OBJECT_PROP].Add(this);
            configuration.Rules[VOdxTagEnum.DIAG_LAYER_CONTAINER].Add(this);
            configuration.Rules[VOdxTagEnum.DIAG_SERVICE].Add(this);
            configuration.Rules[VOdxTagEnum.DTC_DOP].Add(this);
            configuration.Rules[VOdxTagEnum.DYNAMIC].Add(this);
            configuration.Rules[VOdxTagEnum.DYNAMIC_ENDMARKER_FIELD].Add(this);
            configuration.Rules[VOdxTagEnum.DYNAMIC_LENGTH_FIELD].Add(this);
            configuration.Rules[VOdxTagEnum.ECU_SHARED_DATA].Add(this);
            configuration.Rules[VOdxTagEnum.ECU_VARIANT].Add(this);
            configuration.Rules[VOdxTagEnum.END_OF_PDU_FIELD].Add(this);
            configuration.Rules[VOdxTagEnum.ENV_DATA].Add(this);
            configuration.Rules[VOdxTagEnum.ENV_DATA_DESC].Add(this);
            configuration.Rules[VOdxTagEnum.EXPECTED_IDENT].Add(this);
            configuration.Rules[VOdxTagEnum.FLASH].Add(this);
            configuration.Rules[VOdxTagEnum.FLASH_CLASS].Add(this);
            configuration.Rules[VOdxTagEnum.GATEWAY_LOGICAL_LINK].Add(this);
            configuration.Rules[VOdxTagEnum.GLOBAL_NEG_RESPONSE].Add(this);
            configuration.Rules[VOdxTagEnum.INFO_COMPONENT].Add(this);
            configuration.Rules[VOdxTagEnum.INTERN_FLASHDATA].Add(this);
            configuration.Rules[VOdxTagEnum.LENGTH_KEY].Add(this);
            configuration.Rules[VOdxTagEnum.LOGICAL_LINK].Add(this);
            configuration.Rules[VOdxTagEnum.MATCHING_REQUEST_PARAM].Add(this);
            configuration.Rules[VOdxTagEnum.MODEL_YEAR].Add(this);
            configuration.Rules[VOdxTagEnum.MULTIPLE_ECU_JOB_SPEC].Add(this);
            configuration.Rules[VOdxTagEnum.MUX].Add(this);
            configuration.Rules[VOdxTagEnum.NEG_RESPONSE].Add(this);
            configuration.Rules[VOdxTagEnum.NRC_CONST].Add(this);
            configuration.Rules[VOdxTagEnum.OWN_IDENT].Add(this);
            configuration.Rules[VOdxTagEnum.POS_RESPONSE].Add(this);
            configuration.Rules[VOdxTagEnum.PROTOCOL].Add(this);
            configuration.Rules[VOdxTagEnum.RESERVED].Add(this);
            configuration.Rules[VOdxTagEnum.SESSION_DESC].Add(this);
            configuration.Rules[VOdxTagEnum.SINGLE_ECU_JOB].Add(this);
            configuration.Rules[VOdxTagEnum.STATE].Add(this);
            configuration.Rules[VOdxTagEnum.STATE_CHART].Add(this);
            configuration.Rules[VOdxTagEnum.STATIC_FIELD].Add(this);
            configuration.Rules[VOdxTagEnum.SYSTEM].Add(this);
            configuration.Rules[VOdxTagEnum.TABLE].Add(this);
            configuration.Rules[VOdxTagEnum.TABLE_KEY].Add(this);
            configuration.Rules[VOdxTagEnum.UNIT].Add(this);
            configuration.Rules[VOdxTagEnum.VEHICLE_INFORMATION].Add(this);
            configuration.Rules[VOdxTagEnum.VEHICLE_INFO_SPEC].Add(this);
            configuration.Rules[VOdxTagEnum.VEHICLE_MODEL].Add(this);
        }
    }
}
