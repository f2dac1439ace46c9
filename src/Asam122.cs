/*
 * Checks that a LIMIT pair has its LOWER-LIMIT no greater than its UPPER-LIMIT, and that equal
 * limits are both CLOSED. GetLowerAndUpperLimit takes the two limits and a data type from an
 * internal constraint, scale constraint, compu scale or CASE element, and says whether the pair
 * can be checked. It supplies an encoding only in the INTERNAL_CONSTR case. Apply first compares
 * the raw base members, and equal values with a side that isn't CLOSED raise an issue and stop.
 * Otherwise both limits are wrapped in LimitX with that data type and encoding and compared with
 * <, so each element gets at most one issue.
 */
using System;
using Vector.ODX201Access;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    internal class Asam122 : Rule
    {
        /// <summary>
        /// Supplies the rule id, the Error level and the fixed texts that Apply copies into either
        /// of its two issues.
        /// </summary>
        internal Asam122()
            : base("Asam122",
                   IssueLevel.Error,
                   "LOWER-LIMIT/CONTENT not less or equal to UPPER-LIMIT/CONTENT",
                   "LOWER-LIMIT/CONTENT must be less or equal to UPPER-LIMIT/CONTENT. If the CONTENT values are equal the INTERVAL-TYPE of both must be set to CLOSED.",
                   "LIMIT cannot be evaluated properly",
                   "Change LOWER-LIMIT/CONTENT respective UPPER-LIMIT/CONTENT")
        { }
         
        public override void Apply(Context context)
        {
            context.Publisher.OnRule(this);
            var odxElement = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(this.Id + " @" + odxElement.GetXPath(VXPathType.DataItem));

            VLimit lowerLimit;
            VLimit upperLimit;
            VDiagCodedType.VDataType usedDataType;
            VDiagCodedType.VEncoding usedEncoding;

            // False means a limit is missing or INFINITE, the data type is A_ANY, or a CASE lacks
            // the MUX chain that supplies its data type. Nothing is reported in any of these
            // cases.
            if (!GetLowerAndUpperLimit(context.FocusOdxNode, out lowerLimit, out upperLimit, out usedDataType, out usedEncoding))
            {
                return;
            }

            string debugInfoString;
            Issue issue;
            // The base members are compared as given, before any data type is applied. Example:
            // lower 10 CLOSED with upper 10 OPEN is caught here, and the message quotes '10'.
            if (lowerLimit.GetBaseMember().Equals(upperLimit.GetBaseMember()))
            {
                if (!(lowerLimit.GetIntervalType().Equals (VLimit.VIntervalType.Closed) &&
                      upperLimit.GetIntervalType().Equals (VLimit.VIntervalType.Closed)))
                {
                    debugInfoString = string.Format("LIMIT has equal LIMIT/CONTENTs '{0}', but at least one INTERVAL-TYPE is not set to CLOSED", lowerLimit.GetBaseMember());
                    issue = new Issue(this.IssueLevel, this.Id, this.Message, this.Description, this.Implications, this.CorrectiveAction, debugInfoString, odxElement.OdxFileInfo.FileName, odxElement.GetXPath(VXPathType.DataItem), odxElement, context.ElementContext);
                    context.Publisher.OnIssue(issue);
                    // Returning here keeps an element with equal contents from also going through
                    // the ordering check, so it gets at most one issue.
                    return;
                }
            }

            // When the base members are equal and both sides are CLOSED, control still reaches
            // this point, and the LimitX comparison decides.
            LimitX lowerLimitValue = new LimitX(lowerLimit, usedDataType, usedEncoding);
            LimitX upperLimitValue = new LimitX(upperLimit, usedDataType, usedEncoding);

            // For every data type, an issue is raised only when UPPER is smaller.
            if (upperLimitValue < lowerLimitValue)
            {
                // Example: lower 5 and upper 3, both CLOSED, have different base members. If the
                // upper LimitX compares below the lower one, the message quotes '5' and '3'.
                debugInfoString = string.Format("LIMIT has LOWER-LIMIT/CONTENT '{0}' being not less or equal to UPPER-LIMIT/CONTENT '{1}'", lowerLimit.GetBaseMember(), upperLimit.GetBaseMember());
                issue = new Issue(this.IssueLevel, this.Id, this.Message, this.Description, this.Implications, this.CorrectiveAction, debugInfoString, odxElement.OdxFileInfo.FileName, odxElement.GetXPath(VXPathType.DataItem), odxElement, context.ElementContext);
                context.Publisher.OnIssue(issue);
            }
        }

        private static bool GetLowerAndUpperLimit(VOdxElement odxElement, out VLimit lowerLimit, out VLimit upperLimit,
                                                  out VDiagCodedType.VDataType dataType, out VDiagCodedType.VEncoding encoding)
        {
            // All out values are set first, so every early return leaves them defined. Data type
            // and encoding stay UNDEFINED when no branch fills them.
            lowerLimit = null;
            upperLimit = null;
            dataType = VDiagCodedType.VDataType.UNDEFINED;
            encoding = VDiagCodedType.VEncoding.UNDEFINED;

            // The casts are tried in this order and the first match returns, so an element that
            // casts to VInternalConstr never reaches the later branches.
            VInternalConstr internalConstr = odxElement as VInternalConstr;
            if (internalConstr != null)
            {
                if (internalConstr.HasLowerLimit())
                {
                    lowerLimit = internalConstr.GetLowerLimit();
                }
                if (internalConstr.HasUpperLimit())
                {
                    upperLimit = internalConstr.GetUpperLimit();
                }

                // Data type and encoding come from the parent only for the INTERNAL_CONSTR tag.
                // For any other tag in this branch both stay UNDEFINED, and the A_ANY test below
                // does not reject UNDEFINED.
                if (odxElement.GetOdxTag().Equals(VOdxTagEnum.INTERNAL_CONSTR))
                {
                    DataTypeHelper.TryGetParentDataTypeAndEncoding(odxElement, true, ref dataType, ref encoding);
                }

                // The pair can be checked only when both limits are present, neither is INFINITE,
                // and the data type is not A_ANY.
                return ((lowerLimit != null) && !lowerLimit.GetIntervalType().Equals(VLimit.VIntervalType.Infinite) &&
                        (upperLimit != null) && !upperLimit.GetIntervalType().Equals(VLimit.VIntervalType.Infinite) &&
                        (!dataType.Equals(VDiagCodedType.VDataType.A_ANY)));
            }

            VScaleConstr scaleConstr = odxElement as VScaleConstr;
            if (scaleConstr != null)
            {
                if (scaleConstr.HasLowerLimit())
                {
                    lowerLimit = scaleConstr.GetLowerLimit();
                }
                if (scaleConstr.HasUpperLimit())
                {
                    upperLimit = scaleConstr.GetUpperLimit();
                }

                // A scale constraint takes the source data type of its parent compu method. The
                // encoding stays UNDEFINED, and the compu scale branch below does the same.
                dataType = DataTypeHelper.GetSourceDataTypeFromParentCompuMethod(scaleConstr);

                return ((lowerLimit != null) && !lowerLimit.GetIntervalType().Equals(VLimit.VIntervalType.Infinite) &&
                        (upperLimit != null) && !upperLimit.GetIntervalType().Equals(VLimit.VIntervalType.Infinite) &&
                        (!dataType.Equals(VDiagCodedType.VDataType.A_ANY)));
            }

            VCompuScale compuScale = odxElement as VCompuScale;
            if (compuScale != null)
            {
                if (compuScale.HasLowerLimit())
                {
                    lowerLimit = compuScale.GetLowerLimit();
                }

                if (compuScale.HasUpperLimit())
                {
                    upperLimit = compuScale.GetUpperLimit();
                }

                dataType = DataTypeHelper.GetSourceDataTypeFromParentCompuMethod(compuScale);

                return ((lowerLimit != null) && !lowerLimit.GetIntervalType().Equals(VLimit.VIntervalType.Infinite) &&
                        (upperLimit != null) && !upperLimit.GetIntervalType().Equals(VLimit.VIntervalType.Infinite) &&
                        (!dataType.Equals(VDiagCodedType.VDataType.A_ANY)));
            }

            VCase vcase = odxElement as VCase;
            if (vcase != null)
            {
                if (vcase.HasLowerLimit())
                {
                    lowerLimit = vcase.GetLowerLimit();
                }
                if (vcase.HasUpperLimit())
                {
                    upperLimit = vcase.GetUpperLimit();
                }

                // The CASE data type comes from the DOP of its MUX's SWITCH-KEY. A missing MUX,
                // switch key, DOP reference or resolved DOP returns false before the limits are
                // tested.
                VMux multiplexer = ModelHelpers.GetParentElement(vcase, VOdxTagEnum.MUX) as VMux;
                if (multiplexer == null)
                {
                    return false;
                }

                if (!multiplexer.HasSwitchKey())
                {
                    return false;
                }

                if (!multiplexer.GetSwitchKey().HasDataObjectPropRef())
                {
                    return false;
                }

                if (!multiplexer.GetSwitchKey().GetDataObjectPropRef().HasDataObjectProp())
                {
                    return false;
                }

                // The internal data type of the switch-key DOP is the type used to compare the
                // CASE limits.
                dataType = DataTypeHelper.GetInternalDataType(multiplexer.GetSwitchKey().GetDataObjectPropRef().GetDataObjectProp());

                return ((lowerLimit != null) && !lowerLimit.GetIntervalType().Equals(VLimit.VIntervalType.Infinite) &&
                        (upperLimit != null) && !upperLimit.GetIntervalType().Equals(VLimit.VIntervalType.Infinite) &&
                        (!dataType.Equals(VDiagCodedType.VDataType.A_ANY)));
            }

            // Any other element type has no limits this rule can check.
            return false;
        }

        public override void RegisterInConfiguration(Configuration configuration)
        {
            // The rule is registered for the four tags handled by the branches of
            // GetLowerAndUpperLimit.
            configuration.Rules[VOdxTagEnum.INTERNAL_CONSTR].Add(this);
            configuration.Rules[VOdxTagEnum.SCALE_CONSTR].Add(this);
            configuration.Rules[VOdxTagEnum.COMPU_SCALE].Add(this);
            configuration.Rules[VOdxTagEnum.CASE].Add(this);
        }
    }
}
