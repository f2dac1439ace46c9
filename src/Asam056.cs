/*
 * Reports duplicate SHORT-NAMEs in the context of the focus element.
 * ShortnameHelper.GetShortnameDuplicates returns a map from a short name to the elements that
 * share it. Apply turns each non-empty group into one Issue whose detail names the tag of the
 * group's first element, the group size and the short name, and DetermineFilename picks the file
 * name reported with it. The issue location is the focus node's path, not the duplicates' own
 * paths. RegisterInConfiguration files the same rule under many container, element and reference
 * tags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Vector.ODX201Access;
using Vector.ODXToolset.ODX201Model;
using Vector.ODX201Rules;

namespace Vector.ODX201AsamRuleSet
{
    class Asam056 : Rule
    {
        #region Methods    

        internal Asam056()
            : base(
                 "Asam056",
                 IssueLevel.HighPriority,
                 "Duplicate SHORT-NAMEs",
                 "Within the intersection of a specialisation level and a namespace (see chapter 6.3.2.4.1) and a boundary (see section 6.3.15.3, Table 14), any SHORT-NAME shall uniquely define a data object. This rule extends to objects referenced via odx-link within proxy wrappers as well. The ODX data model contains the following proxy wrappers: DIAG-COMM-PROXY, DTC-PROXY, ENV-DATA-PROXY and DIAG-VARIABLE-PROXY, TABLE-ROW.",
                 "SHORT-NAME reference cannot be evaluated properly",
                 "Correct SHORT-NAME duplicate(s)")
        { }

        /// <see cref="Vector.ODX201Rules.Rule"/>
        public override void Apply(Context context)
        {
            context.Publisher.OnRule(this);
            VOdxElement currItem = context.FocusOdxNode;

            context.Publisher.OnDebugInfo(String.Format("{0} @{1}", Id, currItem.GetXPath(VXPathType.LogicalLink)));

            // A null map ends the check without issues. A map whose lists are all null or empty
            // also yields none, through the test in the loop.
            Dictionary<string, List<VOdxElement>> duplicatesList = ShortnameHelper.GetShortnameDuplicates(context.FocusOdxNode);

            if (duplicatesList == null)
            {
                return;
            }
            // Each duplicated short name gives its own issue, so a focus node with two names each
            // used twice yields two issues.
            foreach (KeyValuePair<string, List<VOdxElement>> pair in duplicatesList)
            {
                List<VOdxElement> duplicates = pair.Value;
                if (duplicates != null && duplicates.Count != 0)
                {
                    // The first element of the group stands for all of them when choosing the file
                    // name and the tag text.
                    string filename = DetermineFilename(currItem, duplicates[0]);
                    string tagName = VOdxTagEnumMapper.EnumToChar(duplicates[0].GetOdxTag());
                    // Example: a group of three elements named X gives "<tag> elements with
                    // duplicate (3 appearances) SHORT-NAME 'X' within their context", where <tag>
                    // is the text EnumToChar returns for the first element's tag.
                    string infoText = String.Format("{0} elements with duplicate ({1} appearances) SHORT-NAME '{2}' within their context.", tagName, duplicates.Count, pair.Key);
                    Issue newIssue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, infoText, filename, currItem.GetXPath(VXPathType.LogicalLink), currItem, context.ElementContext);
                    context.Publisher.OnIssue(newIssue);
                }
            }
        }

        /// <summary>
        /// Picks the file name for an issue from the focus node and the first element of a
        /// duplicate group.
        /// </summary>
        private string DetermineFilename(VOdxElement focusNode, VOdxElement firstDuplicate)
        {
            if ((focusNode as VOdx != null) && (firstDuplicate.OdxFileInfo != null) && (!firstDuplicate.OdxFileInfo.IsEmpty))
            {
                return "<no_odx_file>";
            }
            else
            {
                // This is reached when the focus node is not a VOdx or the first duplicate has no
                // usable file info. The focus node's own file name is used when its file info
                // exists and is not empty.
                if ((focusNode.OdxFileInfo != null) && (!focusNode.OdxFileInfo.IsEmpty))
                {
                    return focusNode.OdxFileInfo.FileName;
                }
            }
            // An empty string is returned when the focus node's file info is null or empty.
            return string.Empty;
        }

        /// <see cref="Vector.ODX201Rules.Rule.RegisterInConfiguration"/>
        public override void RegisterInConfiguration(Configuration configuration)
        {
            // Every tag listed here gets the same rule instance. Besides container and element
            // tags, the list includes the REF and SNREF tags for protocols, functional groups,
            // shared data, COMPARAMs, COMPARAM subsets, diag layers, sessions and securities.
            configuration.Rules[VOdxTagEnum.COMPARAM].Add(this);
            configuration.Rules[VOdxTagEnum.COMPARAM_GROUP].Add(this);
            configuration.Rules[VOdxTagEnum.COMPARAM_SPEC].Add(this);
            configuration.Rules[VOdxTagEnum.COMPARAM_SUBSET].Add(this);
            configuration.Rules[VOdxTagEnum.COMMON_STRUCT].Add(this);
            configuration.Rules[VOdxTagEnum.DATA_DICTIONARY_SPEC].Add(this);
            configuration.Rules[VOdxTagEnum.DIAG_CODED_TYPE].Add(this);
            configuration.Rules[VOdxTagEnum.DIAG_LAYER_CONTAINER].Add(this);
            configuration.Rules[VOdxTagEnum.DIAG_SERVICE].Add(this);
            configuration.Rules[VOdxTagEnum.DOP_COMMON].Add(this);
            configuration.Rules[VOdxTagEnum.DOP_BASE].Add(this);
            configuration.Rules[VOdxTagEnum.DTC_DOP].Add(this);
            configuration.Rules[VOdxTagEnum.END_OF_PDU_FIELD].Add(this);
            configuration.Rules[VOdxTagEnum.ENV_DATA].Add(this);
            configuration.Rules[VOdxTagEnum.ENV_DATA_DESC].Add(this);
            configuration.Rules[VOdxTagEnum.FUNCT_CLASS].Add(this);
            configuration.Rules[VOdxTagEnum.GLOBAL_NEG_RESPONSE].Add(this);
            configuration.Rules[VOdxTagEnum.HEADER].Add(this);
            configuration.Rules[VOdxTagEnum.LENGTH_KEY].Add(this);
            configuration.Rules[VOdxTagEnum.NEG_RESPONSE].Add(this);
            configuration.Rules[VOdxTagEnum.PARAM].Add(this);
            configuration.Rules[VOdxTagEnum.POS_RESPONSE].Add(this);
            configuration.Rules[VOdxTagEnum.PROTOCOL].Add(this);
            configuration.Rules[VOdxTagEnum.REF_COMPARAM].Add(this);
            configuration.Rules[VOdxTagEnum.REQUEST].Add(this);
            configuration.Rules[VOdxTagEnum.RESET].Add(this);
            configuration.Rules[VOdxTagEnum.SD_OR_SDG].Add(this);
            configuration.Rules[VOdxTagEnum.SINGLE_ECU_JOB].Add(this);
            configuration.Rules[VOdxTagEnum.STATIC_FIELD].Add(this);
            configuration.Rules[VOdxTagEnum.STATE].Add(this);
            configuration.Rules[VOdxTagEnum.STATE_TRANSITION].Add(this);
            configuration.Rules[VOdxTagEnum.STRUCTURE].Add(this);
            configuration.Rules[VOdxTagEnum.SUBSTRUCTURE].Add(this);
            configuration.Rules[VOdxTagEnum.TABLE].Add(this);
            configuration.Rules[VOdxTagEnum.TABLE_KEY].Add(this);
            configuration.Rules[VOdxTagEnum.TABLE_ROW].Add(this);
            configuration.Rules[VOdxTagEnum.UNIT_GROUP].Add(this);
            configuration.Rules[VOdxTagEnum.UNIT_SPEC].Add(this);
            configuration.Rules[VOdxTagEnum.BASE_VARIANT].Add(this);
            configuration.Rules[VOdxTagEnum.ECU_VARIANT].Add(this);
            configuration.Rules[VOdxTagEnum.ECU_SHARED_DATA].Add(this);
            configuration.Rules[VOdxTagEnum.FUNCTIONAL_GROUP].Add(this);
            configuration.Rules[VOdxTagEnum.PROTOCOL_REF].Add(this);
            configuration.Rules[VOdxTagEnum.PROTOCOL_SNREF].Add(this);
            configuration.Rules[VOdxTagEnum.FUNCTIONAL_GROUP_REF].Add(this);
            configuration.Rules[VOdxTagEnum.FUNCTIONAL_GROUP_SNREF].Add(this);
            configuration.Rules[VOdxTagEnum.ECU_SHARED_DATA_REF].Add(this);
            configuration.Rules[VOdxTagEnum.ECU_SHARED_DATA_SNREF].Add(this);
            configuration.Rules[VOdxTagEnum.COMPARAM_REF].Add(this);
            configuration.Rules[VOdxTagEnum.COMPARAM_SNREF].Add(this);
            configuration.Rules[VOdxTagEnum.COMPARAM_SUBSET_REF].Add(this);
            configuration.Rules[VOdxTagEnum.COMPARAM_SUBSET_SNREF].Add(this);
            configuration.Rules[VOdxTagEnum.DIAG_LAYER_REF].Add(this);
            configuration.Rules[VOdxTagEnum.DIAG_LAYER_SNREF].Add(this);
            configuration.Rules[VOdxTagEnum.SESSION_REF].Add(this);
            configuration.Rules[VOdxTagEnum.SESSION_SNREF].Add(this);
            configuration.Rules[VOdxTagEnum.SECURITY_REF].Add(this);
            configuration.Rules[VOdxTagEnum.SECURITY_SNREF].Add(this);
        }

        #endregion
    }
}
