/*
 * Checks the COMPU-SCALEs of internal-to-physical conversions whose category is TableInt. Each
 * scale needs a LOWER-LIMIT, no UPPER-LIMIT, and a LOWER-LIMIT that parses as a number. Apply
 * walks the scales in order and publishes error issues on the compu method element, numbering the
 * offending scale from 1 in the debug text.
 */
namespace Vector.ODX201AsamRuleSet
{
    using System;
    using System.Globalization;
    using Vector.ODX201Rules;
    using Vector.ODXToolset.ODX201Model;


    /// <summary>
    /// Checks if a TAB-INTP conversion method is conform to base standard.
    /// </summary>
    internal class Asam052 : Rule
    {
        internal Asam052()
            : base(
                "Asam052", IssueLevel.Error, "Invalid COMPU-SCALE of type TAB-INTP",
                "Each COMP-INTERNAL-TO-PHYS/COMPU-SCALE of type TAB-INTP must contain exactly one LOWER-LIMIT with CONTENT of numerical type (no empty string) and no UPPER-LIMIT.", "Compu method of type TAB-INTP cannot be evaluated properly", "Correct COMPU-SCALE(s)")
        {
        }

        /// <summary>
        /// Implements rule: Asam052
        /// </summary>
        /// <param name="context">Checker context</param>
        public override void Apply(Context context)
        {
            context.Publisher.OnRule(this);

            VOdxElement element = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(Id + " @" + element.GetXPath());

            VCompuMethod aCompuMethod = context.FocusOdxNode as VCompuMethod;
            if (aCompuMethod == null)
            {
                return;
            }

            // Any other category leaves the method unchecked. The category is compared with Equals
            // against the TableInt enum value.
            if (!aCompuMethod.GetCategory().Equals(VCompuMethod.VCompuCategory.TableInt))
            {
                return;
            }

            // Methods without COMPU-INTERNAL-TO-PHYS or without a scales-or-prog-code choice are
            // skipped. A null result from GetAsCompuScales below also produces no issue.
            if (aCompuMethod.HasCompuInternalToPhys() && aCompuMethod.GetCompuInternalToPhys().HasCompuScalesProgCodeChoice())
            {
                VCompuScaleCollection compuScales = aCompuMethod.GetCompuInternalToPhys().GetCompuScalesProgCodeChoice().GetAsCompuScales();

                if (compuScales != null)
                {
                    for (int i = 0; i < compuScales.Count(); i++)
                    {
                        // first test if given string can be parsed as double
                        VCompuScale aCompuScale = compuScales[i];
                        // The numeric test runs only for scales that are otherwise well formed.
                        // The two conditions are exact complements, so each scale is reported by
                        // at most one of the two checks.
                        if (aCompuScale.HasLowerLimit() && !aCompuScale.HasUpperLimit())
                        {
                            double retDouble;
                            // Parsing uses NumberStyles.Any with the invariant culture, so '.' is
                            // the decimal separator and exponents, leading signs and surrounding
                            // white space are accepted. The parsed value itself is discarded.
                            bool success = Double.TryParse(aCompuScale.GetLowerLimit().GetBaseMember(), NumberStyles.Any, CultureInfo.InvariantCulture, out retDouble);

                            if (!success)
                            {
                                // The index is shown one-based, so the first scale in the
                                // collection is reported as No. 1.
                                string debugInfo = string.Format("COMPU-SCALE No. {0} of compu method internal to physical of type TAB-INTP is invalid." + " The content of LOWER-LIMIT is not numeric.", i + 1);
                                Issue issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction,
                                                        debugInfo,
                                                        element.OdxFileInfo.FileName,
                                                        element.GetXPath(),
                                                        element,
                                                        context.ElementContext);
                                context.Publisher.OnIssue(issue);
                            }
                        }

                        // Example: a scale with both limits, or with only an UPPER-LIMIT, gets the
                        // generic message. A scale with LOWER-LIMIT 'abc' and no UPPER-LIMIT gets
                        // the non-numeric message instead.
                        if (!aCompuScale.HasLowerLimit() || aCompuScale.HasUpperLimit())
                        {
                            string debugInfo = string.Format("COMPU-SCALE No. {0} of compu method internal to physical of type TAB-INTP is invalid", i + 1);

                            Issue issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction,
                                                    debugInfo,
                                                    element.OdxFileInfo.FileName,
                                                    element.GetXPath(),
                                                    element,
                                                    context.ElementContext);
                            context.Publisher.OnIssue(issue);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Create and register rule according to rules file
        /// </summary>
        /// <param name="configuration">Check Configuration</param>
        public override void RegisterInConfiguration(Configuration configuration)
        {
            // Registered for every COMPU-METHOD; the TableInt filter in Apply narrows the check to
            // the relevant ones.
            configuration.Rules[VOdxTagEnum.COMPUMETHOD].Add(this);
        }
    }
}
