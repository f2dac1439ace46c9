/*
 * Reports an error when a RESERVED param, LEADING-LENGTH-INFO-TYPE or STANDARD-LENGTH-TYPE has a
 * bit length of zero. Apply casts the focus node to each of the three types, takes the bit length
 * from whichever cast succeeds, and publishes an issue on that element. RegisterInConfiguration
 * binds the rule to exactly those three tags.
 */
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    /// <summary>
    /// Rule "Asam009"
    /// </summary>
    class Asam009 : Rule
    {
        /// <summary>
        /// Rule of BITLENGTH
        /// </summary>
        internal Asam009()
            : base("Asam009",
            IssueLevel.ERROR,
            "BITLENGTH value is not greater than 0",
            "Every BITLENGTH value is checked if it is greater than 0. If not then an " +
            "error message is issued that the BITLENGTH value must be greater than 0.",
            "BITLENGTH cannot be evaluated properly",
            "Ensure that BITLENGTH is greater than 0")
        // keep always empty line above
        {
        }

        /// <see cref="Rule.Apply(Context)"/>
        public override void Apply(Context context)
        {
            context.Publisher.OnRule(this);
            VOdxElement odxElem = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(this.Id + " @" + odxElem.GetXPath());
            // At most one of these casts is non-null for a given node, and that one decides which
            // bit length is read below.
            VReserved reservedParam = context.FocusOdxNode as VReserved;
            VLeadingLengthInfoType leadingLengthType = context.FocusOdxNode as VLeadingLengthInfoType;
            VStandardLengthType standardLengthType = context.FocusOdxNode as VStandardLengthType;
            // Set bitlength to 1 to avoid inverted logic on check
            uint bitlen = 1;
            // A node of none of the three types keeps the starting value 1 and never raises an
            // issue.
            if (reservedParam != null)
            {
                bitlen = reservedParam.GetBitLength();
            }
            if (leadingLengthType != null)
            {
                bitlen = leadingLengthType.GetBitLength();
            }
            if (standardLengthType != null)
            {
                bitlen = standardLengthType.GetBitLength();
            }
            // bitlen is unsigned, so this test is true only when the bit length is exactly 0.
            if (bitlen <= 0)
            {
                // The message carries only the value found, which is always 0 at this point.
                string message = string.Format("BIT-LENGTH is {0}", bitlen);
                Issue issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, message, odxElem.OdxFileInfo.FileName, odxElem.GetXPath(), odxElem, context.ElementContext);
                context.Publisher.OnIssue(issue);
            }

        }

        /// <see cref="Rule.RegisterInConfiguration(Configuration)"/>
        public override void RegisterInConfiguration(Configuration configuration)
        {
            // The three registrations match the three casts in Apply.
            configuration.Rules[VOdxTagEnum.RESERVED].Add(this);
            configuration.Rules[VOdxTagEnum.LEADING_LENGTH_INFO_TYPE].Add(this);
            configuration.Rules[VOdxTagEnum.STANDARD_LENGTH_TYPE].Add(this);
        }
    }
}
