/*
 * Reports a PHYSICAL-TYPE that sets a DISPLAY-RADIX other than DEC while its BASE-DATA-TYPE is not
 * A_UINT32. The rule runs on PHYSICAL-TYPE elements, and the issue is published on that
 * PHYSICAL-TYPE itself.
 */
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    /// <summary>
    /// Rule "Asam011A"
    /// </summary>
    class Asam011A : Rule
    {
        /// <summary>
        /// Rule on DISPLAY-RADIX
        /// </summary>
        internal Asam011A()
            : base("Asam011A",
            IssueLevel.ERROR,
            "Invalid PHYSICAL-TYPE/@DISPLAY-RADIX while DATA-OBJECT-PROP/PHYSICAL-TYPE/@BASE-DATA-TYPE is not A_UINT32",
            "DATA-OBJECT-PROP: PHYSICAL-TYPE/DISPLAY-RADIX is only allowed if " +
            "PHYSICAL-TYPE/BASE-DATA-TYPE is defined as a A_UINT32.",
            "Value of DATA-OBJECT-PROP will not be displayed properly",
            "Set PHYSICAL-TYPE/@BASE-DATA-TYPE to A_UINT32 or remove PHYSICAL-TYPE/@DISPLAY-RADIX")
        // keep always empty line above
        {
        }

        /// <see cref="Rule.Apply(Context)"/>
        public override void Apply(Context context)
        {
            context.Publisher.OnRule(this);
            VOdxElement odxElem = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(this.Id + " @" + odxElem.GetXPath());

            VPhysicalType physType = context.FocusOdxNode as VPhysicalType;
            if (physType == null)
            {
                return;
            }
            // DEC and UNDEFINED are accepted with any base type, while any other radix value
            // requires A_UINT32.
            if (physType.GetDisplayRadix() != VPhysicalType.VRadix.DEC
                && physType.GetDisplayRadix() != VPhysicalType.VRadix.UNDEFINED)
            {
                VPhysicalType.VPhysicalDataType dataType = physType.GetBaseDataType();
                // A non-decimal radix on A_UINT32 passes; the same radix on any other base type is
                // reported.
                if (dataType != VPhysicalType.VPhysicalDataType.A_UINT32)
                {
                    // The message names only the offending base data type, not the radix that was
                    // set.
                    string message = "PHYSICAL-TYPE is " + dataType;
                    Issue issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, message, physType.OdxFileInfo.FileName, physType.GetXPath(), physType, context.ElementContext);
                    context.Publisher.OnIssue(issue);
                }
            }
        }

        /// <see cref="Rule.RegisterInConfiguration(Configuration)"/>
        public override void RegisterInConfiguration(Configuration configuration)
        {
            // This rule shares the PHYSICAL_TYPE tag with Asam011B, so both run on the same
            // elements.
            configuration.Rules[VOdxTagEnum.PHYSICAL_TYPE].Add(this);
        }
    }
}
