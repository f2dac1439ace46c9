/*
 * Checks that the DATA-OBJECT-PROP referenced by a SYSTEM parameter has a physical base data type
 * that fits its SYSPARAM: A_BYTEFIELD for TESTERID or USERID, and A_UINT32 for any other value.
 * GetRequiredPhysDataType maps the SYSPARAM string to the expected type. Apply resolves the DOP
 * link in the current diag layer, reads the PHYSICAL-TYPE, and publishes an error on the SYSTEM
 * element when the type differs. The rule runs on SYSTEM elements.
 */
using Vector.ODX201Access;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    /// <summary>
    /// Rule "Asam008"
    /// </summary>
    class Asam008 : Rule
    {
        /// <summary>
        /// Rule System Param
        /// </summary>
        internal Asam008()
            : base("Asam008",
            IssueLevel.ERROR,
            "DATA-OBJECT-PROP/PHYSICAL-TYPE/@BASE-DATA-TYPE does not match the specified SYSTEM/@SYSPARAM",
            "For every SYSTEM element value of the SYSPARAM attribute is matched " +
            "against the strings \"TESTERID\" and \"USERID\". If the value does match one " +
            "of these strings, the BASE-DATA-TYPE at PHYSICAL-TYPE of the refered DOP is " +
            "checked if it is A_BYTEFIELD. If the value does not match one of these strings, " +
            "the BASE-DATA-TYPE at PHYSICAL-TYPE of the refered DOP is checked if it is " +
            "A_UINT32. ",
            "Possibly the value of SYSPARAM cannot be executed at runtime",
            "Set DATA-OBJECT-PROP/PHYSICAL-TYPE/@BASE-DATA-TYPE to the specified type")
        // keep always empty line above
        {
        }

        /// <see cref="Rule.Apply(Context)"/>
        public override void Apply(Context context)
        {
            context.Publisher.OnRule(this);
            VOdxElement odxElem = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(this.Id + " @" + odxElem.GetXPath());

            VSystem systemElem = context.FocusOdxNode as VSystem;

            if (systemElem == null)
            {
                return;
            }

            // requiredType is either A_BYTEFIELD or UNDEFINED, and UNDEFINED selects the A_UINT32
            // branch below, so here it means the SYSPARAM is neither of the two id names.
            VPhysicalType.VPhysicalDataType requiredType = this.GetRequiredPhysDataType(systemElem.GetSysparam());

            // The link is resolved within the current diag layer, and a null result ends the check
            // without an issue.
            VDataObjectProp dataObjectProp = LinkResolveHelper.GetDataObjectPropFromLink(systemElem.GetDataObjectPropLink(), context.ElementContext.DiagLayer);

            if (dataObjectProp == null)
            {
                return;
            }

            // A DOP without a PHYSICAL-TYPE is not checked at all.
            if (dataObjectProp.HasPhysicalType())
            {
                VPhysicalType physType = dataObjectProp.GetPhysicalType();
                VPhysicalType.VPhysicalDataType actualType = physType.GetBaseDataType();

                if (requiredType.Equals(VPhysicalType.VPhysicalDataType.A_BYTEFIELD))
                {
                    if (actualType != VPhysicalType.VPhysicalDataType.A_BYTEFIELD)
                    {
                        string message = "DATA-OBJECT-PROP/PHYSICAL-TYPE/@BASE-DATA-TYPE is " + actualType +
                                         ", but " + VPhysicalType.VPhysicalDataType.A_BYTEFIELD + " was expected";

                        // The issue points at the SYSTEM element, where SYSPARAM is set, rather
                        // than at the DOP whose type is wrong.
                        Issue issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, message, odxElem.OdxFileInfo.FileName, odxElem.GetXPath(), odxElem, context.ElementContext);
                        context.Publisher.OnIssue(issue);
                    }
                }
                else
                {
                    // Every SYSPARAM other than TESTERID and USERID lands here and must be
                    // A_UINT32, including a null or empty one.
                    if (actualType != VPhysicalType.VPhysicalDataType.A_UINT32)
                    {
                        string message = "DATA-OBJECT-PROP/PHYSICAL-TYPE/@BASE-DATA-TYPE is " + actualType +
                                         ", but " + VPhysicalType.VPhysicalDataType.A_UINT32 + " was expected";

                        Issue issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, message, odxElem.OdxFileInfo.FileName, odxElem.GetXPath(), odxElem, context.ElementContext);
                        context.Publisher.OnIssue(issue);
                    }
                }
            }
        }

        private VPhysicalType.VPhysicalDataType GetRequiredPhysDataType(string sysParam)
        {
            // A null or empty SYSPARAM maps to UNDEFINED, the same result as an unknown name.
            if (string.IsNullOrEmpty(sysParam))
            {
                return VPhysicalType.VPhysicalDataType.UNDEFINED;
            }

            // Matching is exact and case-sensitive, so "testerid" maps to UNDEFINED and therefore
            // demands A_UINT32.
            switch (sysParam)
            {
                case "TESTERID":
                case "USERID":
                    return VPhysicalType.VPhysicalDataType.A_BYTEFIELD;
            }

            return VPhysicalType.VPhysicalDataType.UNDEFINED;
        }

        /// <see cref="Rule.RegisterInConfiguration(Configuration)"/>
        public override void RegisterInConfiguration(Configuration configuration)
        {
            configuration.Rules[VOdxTagEnum.SYSTEM].Add(this);
        }
    }
}
