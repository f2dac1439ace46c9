/*
 * Reports an error for an ODX element whose LONG-NAME is longer than 255 characters.
 * RegisterInConfiguration places the rule in the rule lists of many element tags, and Apply then
 * runs for elements of those tags. GetLongName yields text only for VQualified elements that have
 * a long name, so other elements and absent names pass without an issue. Each failing element
 * yields one issue carrying the name and its measured length.
 */
using Vector.ODX201Access;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;
using Vector.ODXToolset.ODX201Tools;

namespace Vector.ODX201AsamRuleSet
{
	/// <summary>
	/// asam127
	/// </summary>
	internal class Asam127 : Rule
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Asam127"/> class.
		/// </summary>
		internal Asam127()
			: base("Asam127", IssueLevel.Error, "LONG-NAME is too long",
					"Every LONG-NAME must not have more than 255 characters.",
					"LONG-NAME cannot be evaluated properly",
					"Correct the length of the LONG-NAME to a maximum of 255 characters")
		{
		}

		/// <summary>
		/// Apply the rule.
		/// </summary>
		/// <param name="context">The rule context.</param>
		public override void Apply(Context context)
		{
			// Announcing the rule first attributes the debug line and any issue that follows to
			// this rule.
			context.Publisher.OnRule(this);
			VOdxElement odxElement = context.FocusOdxNode;
			// The debug trace uses the same ODX-ID XPath that is later stored in the issue, which
			// makes the two easy to match.
			context.Publisher.OnDebugInfo(Id + " @" + odxElement.GetXPath(VXPathType.OdxId));

			// valid if no long name present
			string longName = GetLongName(odxElement);
			// Null means the element is not VQualified or has no LONG-NAME; an empty name is not
			// null, has length 0 and passes the length test.
			if (longName == null)
			{
				return;
			}

			// too long
			if (longName.Length > 255)
			{
				// Length counts UTF-16 code units, so characters outside the basic plane count
				// twice; for example, a 256-unit name fails while a 255-unit name passes, and a
				// 300-unit name is reported with length 300.
				string explanation = string.Format("LONG-NAME '{0}' with length {1} has more than 255 characters", longName, longName.Length);
				// The issue combines the rule's fixed texts with this element's explanation, its
				// file name and its XPath, so the report locates the exact element.
				Issue issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, explanation,
										odxElement.OdxFileInfo.FileName, odxElement.GetXPath(VXPathType.OdxId), odxElement, context.ElementContext);
				context.Publisher.OnIssue(issue);
			}
		}

		/// <summary>
		/// Gets the long name of the given ODX element (if available).
		/// </summary>
		/// <param name="odxElement">The ODX element.</param>
		/// <returns>The long name or null.</returns>
		private static string GetLongName(VOdxElement odxElement)
		{
			// The as-cast gives null for elements that are not VQualified instead of throwing.
			VQualified qualified = odxElement as VQualified;
			// The null test comes first and short-circuits the &&, so HasLongName is never called
			// on a null reference; LongName is only read when HasLongName confirms it exists.
			if (qualified != null && qualified.HasLongName())
			{
				// ToString turns the long-name object into the text whose Length the caller
				// measures.
				return qualified.LongName().ToString();
			}

			// Null is the caller's signal to skip the element, kept distinct from an empty name.
			return null;
		}

		/// <summary>
		/// Register this rule in the given configuration.
		/// </summary>
		/// <param name="configuration">The configuration to register with.</param>
		public override void RegisterInConfiguration(Configuration configuration)
		{
			// Apply only runs for tags added in this method, so an element with a LONG-NAME whose
			// tag is missing here is never length-checked.
			configuration.Rules[VOdxTagEnum.TAG_BASE_VARIANT].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_CHECKSUM].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_COMPANY_DATA].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_COMPARAM].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_COMPLEX_COMPARAM].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_DATA_OBJECT_PROP].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_DTC_DOP].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_ECU_GROUP].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_ECU_MEM].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_ECU_MEM_CONNECTOR].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_FLASH].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_FUNCT_CLASS].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_FUNCTIONAL_GROUP].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_INFO_COMPONENT].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_MULTIPLE_ECU_JOB_SPEC].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_NEG_RESPONSE].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_PARAM].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_PARAM_LENGTH_INFO_TYPE].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_PHYS_DIMENSION].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_PHYS_MEM].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_PHYSICAL_VEHICLE_LINK].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_PROT_STACK].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_RESERVED].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_SEGMENT].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_SESSION].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_SESSION_DESC].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_STRUCTURE].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_TABLE].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_TABLE_ROW].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_UNIT].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_UNIT_GROUP].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_UNIT_SPEC].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_VEHICLE_CONNECTOR].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_VEHICLE_CONNECTOR_PIN].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_VEHICLE_INFO_SPEC].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_VEHICLE_INFORMATION].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_XDOC].Add(this);
			// A second alphabetical run of tags starts here; when adding a tag, check both runs so
			// that it is not registered twice.
			configuration.Rules[VOdxTagEnum.TAG_ACCESS_LEVEL].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_ADDITIONAL_AUDIENCE].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_CODED_CONST].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_COMPARAM_SPEC].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_DATA_BLOCK].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_DIAG_SERVICE].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_DTC].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_DYNAMIC].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_DYNAMIC_ENDMARKER_FIELD].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_DYNAMIC_LENGTH_FIELD].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_DYN_ID_DEF_MODE_INFO].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_ECU_PROXY].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_ECU_SHARED_DATA].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_ECU_VARIANT].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_END_OF_PDU_FIELD].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_ENV_DATA].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_ENV_DATA_DESC].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_FLASHDATA].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_FLASH_CLASS].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_GLOBAL_NEG_RESPONSE].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_IDENT_DESC].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_INPUT_PARAM].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_LENGTH_KEY].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_LIBRARY].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_MATCHING_REQUEST_PARAM].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_MODEL_YEAR].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_MULTIPLE_ECU_JOB].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_MUX].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_NEG_OUTPUT_PARAM].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_NRC_CONST].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_OUTPUT_PARAM].Add(this);
			// The rule also shares the PHYS-CONSTANT-VALUE tag with Asam125 and Asam126.
			configuration.Rules[VOdxTagEnum.TAG_PHYS_CONST].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_POS_RESPONSE].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_PROTOCOL].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_REQUEST].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_SINGLE_ECU_JOB].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_STATE].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_STATE_CHART].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_STATE_TRANSITION].Add(this);
			// The rule also shares the SYSTEM tag with Asam128.
			configuration.Rules[VOdxTagEnum.TAG_SYSTEM].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_TABLE_ENTRY].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_TABLE_KEY].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_TABLE_STRUCT].Add(this);
			// The rule shares the VALUE tag with Asam123 and Asam124, so those elements are
			// checked for both their default value and their name length.
			configuration.Rules[VOdxTagEnum.TAG_VALUE].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_VEHICLE_MODEL].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_VEHICLE_TYPE].Add(this);
			configuration.Rules[VOdxTagEnum.TAG_VEHICLE_VARIANT].Add(this);
		}
	}
}
