/*
 * Checks the COMPU-SCALEs of a non-LINEAR COMPU-METHOD for a defined LOWER-LIMIT and, in the
 * internal-to-physical direction, also requires a scale without UPPER-LIMIT to have a CLOSED lower
 * interval. Apply casts the focus node to a COMPU-METHOD and returns early for category Linear.
 * For each direction whose Has check passes, it asks CompuMethodHelper for that direction's scale
 * collection, passing true inside the COMPU-INTERNAL-TO-PHYS block and false inside the
 * COMPU-PHYS-TO-INTERNAL block. Each failing scale becomes a separate Issue at the COMPU-METHOD
 * element, and its message names the direction and the scale's 1-based position.
 */
using Vector.ODX201Access;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    //! function:  LOWER-LIMIT must be defined in any case of a COMPU-SCALE definition except the COMPU-METHOD is of CATEGORY LINEAR. If no UPPER-LIMIT is defined the COMPU-SCALE will be applied only for the value defined in LOWER-LIMIT/CONTENT. In this case INTERVAL-TYPE at LOWER-LIMIT must be defined as CLOSED
    //! message:   Invalid COMPU-SCALE
    internal class Asam130
        : Rule
    {
        internal Asam130()
            : base("Asam130", IssueLevel.Error, "Invalid COMPU-SCALE", @"LOWER-LIMIT must be defined in any case of a COMPU-SCALE definition except the COMPU-METHOD is of CATEGORY LINEAR. If no UPPER-LIMIT is defined the COMPU-SCALE will be applied only for the value defined in LOWER-LIMIT/CONTENT. In this case INTERVAL-TYPE at LOWER-LIMIT must be defined as CLOSED", "COMPU-SCALE cannot be evaluated properly", "Add required LOWER-LIMIT to COMPU-SCALE or correct its INTERVAL-TYPE when UPPER-LIMIT is defined") { }

        public override void Apply(Context context)
        {
            context.Publisher.OnRule(this);

            VOdxElement element = context.FocusOdxNode;

            context.Publisher.OnDebugInfo(Id + " @" + element.GetXPath(VXPathType.OdxXPathId));

            VCompuMethod compuMethod = context.FocusOdxNode as VCompuMethod;

            if (compuMethod == null)
            {
                return;
            }

            // LINEAR methods are exempt from the whole rule in both directions; every other
            // category goes on to the checks.
            if (compuMethod.GetCategory().Equals(VCompuMethod.VCompuCategory.Linear))
            {
                return;
            }

            if (compuMethod.HasCompuInternalToPhys())
            {
                // A null collection skips this direction without an issue, and an empty one does
                // the same because the loop body never runs.
                VCompuScaleCollection compuScaleList = CompuMethodHelper.GetCompuScaleCollection(compuMethod, true);

                if (compuScaleList != null)
                {
                    // i is the 0-based index, while the message prints i + 1, so the first scale
                    // is reported as No. 1 and the third as No. 3.
                    for (int i = 0; i < compuScaleList.Count(); i++)
                    {
                        if (!compuScaleList[i].HasLowerLimit())
                        {
                            string specificMessage = string.Format("Within COMPU-INTERNAL-TO-PHYS, COMPU-SCALE No. {0} has no LOWER-LIMIT", i + 1);
                            Issue issue = new Issue(IssueLevel,
                                                    Id,
                                                    Message,
                                                    Description,
                                                    Implications,
                                                    CorrectiveAction,
                                                    specificMessage,
                                                    element.OdxFileInfo.FileName,
                                                    element.GetXPath(VXPathType.OdxXPathId),
                                                    element,
                                                    context.ElementContext);
                            context.Publisher.OnIssue(issue);
                        }


                        // This test requires HasLowerLimit, so it never fires together with the
                        // previous one. A scale lacking both limits gets only the LOWER-LIMIT
                        // issue, and a scale with an OPEN LOWER-LIMIT and no UPPER-LIMIT gets only
                        // this one. A scale with both limits is not checked for its interval type
                        // here.
                        if (!compuScaleList[i].HasUpperLimit() && compuScaleList[i].HasLowerLimit() && !compuScaleList[i].GetLowerLimit().GetIntervalType().Equals(VLimit.VIntervalType.Closed))
                        {
                            string specificMessage = string.Format("Within COMPU-INTERNAL-TO-PHYS, COMPU-SCALE No. {0} has no UPPER-LIMIT and INTERVAL-TYPE for LOWER-LIMIT is not CLOSED", i + 1);
                            Issue issue = new Issue(IssueLevel,
                                                    Id,
                                                    Message,
                                                    Description,
                                                    Implications,
                                                    CorrectiveAction,
                                                    specificMessage,
                                                    element.OdxFileInfo.FileName,
                                                    element.GetXPath(VXPathType.OdxXPathId),
                                                    element,
                                                    context.ElementContext);
                            context.Publisher.OnIssue(issue);
                        }
                    }
                }
            }


            // This direction is checked independently of the first block and only for a missing
            // LOWER-LIMIT, so a method that has both directions can produce issues from each.
            if (compuMethod.HasCompuPhysToInternal())
            {
                VCompuScaleCollection compuScaleList = CompuMethodHelper.GetCompuScaleCollection(compuMethod, false);

                if (compuScaleList != null)
                {
                    for (int i = 0; i < compuScaleList.Count(); i++)
                    {
                        if (!compuScaleList[i].HasLowerLimit())
                        {
                            string specificMessage = string.Format("Within COMPU-PHYS-TO-INTERNAL, COMPU-SCALE No. {0} has no LOWER-LIMIT", i + 1);
                            Issue issue = new Issue(IssueLevel,
                                                    Id,
                                                    Message,
                                                    Description,
                                                    Implications,
                                                    CorrectiveAction,
                                                    specificMessage,
                                                    element.OdxFileInfo.FileName,
                                                    element.GetXPath(VXPathType.OdxXPathId),
                                                    element,
                                                    context.ElementContext);
                            context.Publisher.OnIssue(issue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Registration under ODX_COMPUMETHOD is what makes the cast in Apply expected to succeed.
        /// </summary>
        public override void RegisterInConfiguration(Configuration configuration)
        {
            configuration.Rules[VOdxTagEnum.ODX_COMPUMETHOD].Add(this);
        }
    }
}
