/*
 * Reports an error for any BIT-POSITION of 8 or more. For a REQUEST, Apply walks every
 * positionable param and files one issue against each offending param. For a SWITCH-KEY or
 * DETERMINE-NUMBER-OF-ITEMS, it reads the element's own bit position and reports against the
 * element itself. Params and elements without a bit position are not checked.
 */
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    /// <summary>
    /// Rule "Asam010"
    /// </summary>
    class Asam010 : Rule
    {
        /// <summary>
        /// Rule of BITPOSITION
        /// </summary>
        internal Asam010()
            : base("Asam010",
            IssueLevel.ERROR,
            "BITPOSITION is 8 or greater",
            "Every BITPOSITION value is checked if it is lesser than 8.",
            "BITPOSITION cannot be evaluated properly",
            "Ensure that BITPOSITION is lesser than 8")
        // keep always empty line above
        {
        }

        /// <see cref="Rule.Apply(Context)"/>
        public override void Apply(Context context)
        {
            context.Publisher.OnRule(this);
            VOdxElement odxElem = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(this.Id + " @" + odxElem.GetXPath());
            VDetermineNumberOfItems determineNumberOfItems = context.FocusOdxNode as VDetermineNumberOfItems;
            VSwitchKey switchKey = context.FocusOdxNode as VSwitchKey;
            VRequest request = context.FocusOdxNode as VRequest;
            // Set bitpos to 1 to avoid inverted logic on check
            uint bitpos = 1;
            // The request branch reports per param and never reaches the single check in the else
            // branch.
            if (request != null)
            {
                foreach (VParam param in request.ParamCollection())
                {
                    VPositionableParam positionableParam = param as VPositionableParam;
                    // Params that are not positionable or have no BIT-POSITION are skipped, and
                    // each remaining one is checked on its own, so a request with two bad params
                    // gets two issues.
                    if (positionableParam != null && positionableParam.HasBitPosition())
                    {
                        // bitpos is overwritten for each checked param; only the value of the
                        // current param matters.
                        bitpos = positionableParam.GetBitPosition();
                        if (bitpos >= 8)
                        {
                            string message = string.Format("BITPOSITION is {0}", bitpos);
                            Issue issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, message, positionableParam.OdxFileInfo.FileName, positionableParam.GetXPath(), positionableParam, context.ElementContext);
                            context.Publisher.OnIssue(issue);
                        }
                    }
                }
            }
            else
            {
                // Without a bit position bitpos keeps its starting value 1, so the check below
                // passes.
                if (switchKey != null && switchKey.HasBitPosition())
                {
                    bitpos = switchKey.GetBitPosition();
                }
                if (determineNumberOfItems != null && determineNumberOfItems.HasBitPosition())
                {
                    bitpos = determineNumberOfItems.GetBitPosition();
                }
                // A bit position of 7 passes and 8 is reported.
                if (bitpos >= 8)
                {
                    string message = string.Format("BITPOSITION is {0}", bitpos);
                    // Unlike the request branch, this issue points at the focus element itself.
                    Issue issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, message, odxElem.OdxFileInfo.FileName, odxElem.GetXPath(), odxElem, context.ElementContext);
                    context.Publisher.OnIssue(issue);
                }
            }
        }

        /// <see cref="Rule.RegisterInConfiguration(Configuration)"/>
        public override void RegisterInConfiguration(Configuration configuration)
        {
            configuration.Rules[VOdxTagEnum.DETERMINE_NUMBER_OF_ITEMS].Add(this);
            configuration.Rules[VOdxTagEnum.SWITCH_KEY].Add(this);
            configuration.Rules[VOdxTagEnum.REQUEST].Add(this);
        }
    }
}
