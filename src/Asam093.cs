/*
 * Checks that the DOPs referenced by a message's params carry a COMPU-METHOD that can be evaluated
 * in the direction the message needs. Apply takes the param collection from the focus node,
 * remembers whether it came from a request, asks InvertibilityCheck about each param and publishes
 * one issue for each param that fails. InvertibilityCheck resolves the param's DOP through the
 * diag layer of the element context, fetches its COMPU-METHOD and decides by category and by which
 * conversion directions are defined. Only REQUEST is registered, though Apply also accepts a
 * RESPONSE node, with usedInRequest left false.
 */
using Vector.ODX201Access;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    internal class Asam093 : Rule
    {
        internal Asam093()
            : base("Asam093", IssueLevel.STANDARD, "Invalid COMPU-METHOD", "COMPU-METHODS used in REQUEST must be invertible / unambigous. 1. IDENTICAL - Condition for invertibility: Always 2. LINEAR - Condition for invertibility: VN1 != 0 or COMPU-INVERSE-VALUE must be defined. 3. SCALE-LINEAR - Condition for invertibility: Adjacent COMPU-SCALES must have the same values on their common boundaries AND the VN1 of all intervals must have the same sign or must be 0. If VN1 = 0 then COMPU-INVERSE-VALUE must be specified. 4. RAT-FUNC - Inversion is not allowed. 5. SCALE-RAT-FUNC - Inversion is not allowed. 6. TEXT-TABLE - Condition for invertibility: If the TextTable is not deterministically invertible COMPU-INVERSE-VALUE must be  defined for every COMPU-SCALE. 7. TAB-INTP - Condition for invertibility: Always: The first COMPU-SCALE matching the COMPU-CONST is used to calculate the reverse value. 8. COMPU-CODE - Condition for invertibility: COMPU-PHYS-TO-INTERNAL must be specified", "Request cannot be evaluated properly", "Correct params respective referenced DOPs")
        {
        }

        public override void Apply(Context context)
        {
            context.Publisher.OnRule(this);

            VOdxElement focus = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(Id + " @" + focus.GetXPath(VXPathType.XPATH_STATE_DEPENDENT));

            // usedInRequest selects which direction InvertibilityCheck tests and which direction
            // name appears in the message.
            bool usedInRequest = false;
            VParamCollection paramCollection = null;

            if (context.FocusOdxNode is VRequest)
            {
                usedInRequest = true;
                paramCollection = ((VRequest)context.FocusOdxNode).ParamCollection();
            }
            else if (context.FocusOdxNode is VResponse)
            {
                paramCollection = ((VResponse)context.FocusOdxNode).ParamCollection();
            }

            // Any node that is neither a request nor a response leaves paramCollection null and
            // ends here.
            if (paramCollection == null)
            {
                return; // nothing to do
            }

            foreach (VParam param in paramCollection)
            {
                VDopBase dopBase;
                // When the check returns false, dopBase is non-null, because every false result
                // comes after the dangling-reference guard; the message below relies on that.
                if (!InvertibilityCheck(param, context.ElementContext.DiagLayer, usedInRequest, out dopBase))
                {
                    string inElement = VOdxTagEnumMapper.EnumToChar(focus.GetOdxTag());
                    string paramTagname = VOdxTagEnumMapper.EnumToChar(param.GetOdxTag());
                    string dopTagname = VOdxTagEnumMapper.EnumToChar(dopBase.GetOdxTag());
                    // Example: for a request the text names COMPU-INTERNAL-TO-PHYS as the method
                    // that cannot be inverted.
                    string usedComputeMethod = usedInRequest ? "COMPU-INTERNAL-TO-PHYS" : "COMPU-PHYS-TO-INTERNAL";
                    string currentOn = string.Format("{0}'s param {1} '{2}' is referencing the {3} '{4}' having a not invertable {5}",
                                                     inElement,
                                                     paramTagname,
                                                     param.GetShortName(),
                                                     dopTagname,
                                                     dopBase.GetShortName(),
                                                     usedComputeMethod);

                    // at this point we know there is an issue...
                    var issue = new Issue(IssueLevel.STANDARD, Id, Message, Description, Implications, CorrectiveAction,
                                          currentOn, focus.OdxFileInfo.FileName, focus.GetXPath(VXPathType.XPATH_STATE_DEPENDENT),
                                          focus, context.ElementContext);
                    context.Publisher.OnIssue(issue);
                }
            }
        }

        /// <summary>
        /// Returns true when the param passes or cannot be judged: a null param, no diag layer, an
        /// unresolved DOP or no COMPU-METHOD all count as passing.
        /// </summary>
        private static bool InvertibilityCheck(VParam param, VDiagLayer diagLayer, bool usedInRequest, out VDopBase dopBase)
        {
            dopBase = null;
            if (param == null)
            {
                return true;
            }

            if (diagLayer == null)
            {
                return true;
            }

            DopOfParamGetter dopGetter = new DopOfParamGetter(diagLayer);
            dopBase = dopGetter.GetDataObjectPropForParam(param);

            if (dopBase == null)
            {
                return true; // dangling reference
            }

            VCompuMethod compuMethod = CompuMethodHelper.GetCompuMethod(dopBase);
            if (compuMethod == null)
            {
                return true;
            }

            // IDENTICAL maps each value to itself, so it passes in both directions.
            if (compuMethod.GetCategory().Equals(VCompuMethod.VCompuCategory.IDENTICAL))
            {
                return true;
            }

            // For a request the code looks for COMPU-PHYS-TO-INTERNAL; when it is absent, the
            // helper decides whether the method can be inverted for the request direction.
            if ((usedInRequest) && (!compuMethod.HasCompuPhysToInternal()))
            {
                return CompuMethodHelper.CompuMethodIsInvertable(compuMethod, dopBase, true);
            }

            // A request that has COMPU-PHYS-TO-INTERNAL passes outright; otherwise a defined
            // COMPU-INTERNAL-TO-PHYS passes, and only without it does the helper judge inversion
            // in the other direction.
            return usedInRequest || compuMethod.HasCompuInternalToPhys() || CompuMethodHelper.CompuMethodIsInvertable(compuMethod, dopBase, false);
        }

        public override void RegisterInConfiguration(Configuration configuration)
        {
            configuration.Rules[VOdxTagEnum.REQUEST].Add(this);
        }
    }
}
