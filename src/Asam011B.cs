/*
 * Reports a PHYSICAL-TYPE that carries a PRECISION while its BASE-DATA-TYPE is neither A_FLOAT32
 * nor A_FLOAT64. It runs on PHYSICAL-TYPE elements, the same tag as Asam011A, and publishes at
 * most one issue per element, placed on the PHYSICAL-TYPE itself.
 */
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    /// <summary>
    /// Rule "Asam011B"
    /// </summary>
    class Asam011B : Rule
    {
        /// <summary>
        /// Rule on PRECISION
        /// </summary>
        internal Asam011B()
            : base("Asam011B",
            IssueLevel.ERROR,
            "Invalid PHYSICAL-TYPE/PRECISION while PHYSICAL-TYPE/@BASE-DATA-TYPE attribute is not A_FLOAT32 or A_FLOAT64",
            "PHYSICAL-TYPE/PRECISION is only allowed if PHYSICAL-TYPE/BASE-DATA-TYPE is " +
            "defined as A_FLOAT32 or A_FLOAT64.",
            "Value of DATA-OBJECT-PROP will not be displayed properly",
            "Set PHYSICAL-TYPE/@BASE-DATA-TYPE to A_FLOAT32 or A_FLOAT64, or remove PHYSICAL-TYPE/PRECISION")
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
            // Without a PRECISION, this rule accepts any base type.
            if (physType.HasPrecision())
            {
                VPhysicalType.VPhysicalDataType dataType = physType.GetBaseDataType();
                // PRECISION with A_FLOAT64 or A_FLOAT32 passes; PRECISION with A_UINT32 or any
                // other type is reported.
                if ((dataType != VPhysicalType.VPhysicalDataType.A_FLOAT32)
                    && (dataType != VPhysicalType.VPhysicalDataType.A_FLOAT64))
                {
                    // The message names the base data type that makes the PRECISION invalid.
                    string message = "PHYSICAL-TYPE/PRECISION is set while PHYSICAL-TYPE/@BASE-DATA-TYPE is " + dataType;
                    Issue issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, message, physType.OdxFileInfo.FileName, physType.GetXPath(), physType, context.ElementContext);
                    context.Publisher.OnIssue(issue);
                }
            }
        }

        /// <see cref="Rule.RegisterInConfiguration(Configuration)"/>
        public override void RegisterInConfiguration(Configuration configuration)
        {
            // Registering under PHYSICAL_TYPE is what makes the cast to VPhysicalType in Apply
            // succeed.
            configuration.Rules[VOdxTagEnum.PHYSICAL_TYPE].Add(this);
        }
    }
}
