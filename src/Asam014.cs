/*
 * Reports a DATA-OBJECT-PROP whose INTERNAL-CONSTR holds two SCALE-CONSTR ranges that overlap.
 * Apply first gets the DOP's data type and encoding from DataTypeHelper. ScaleConstraintsOverlap
 * then turns each range's limits into LimitX values, built from that type, that encoding and the
 * DOP bit length, and compares every pair. At most one issue is published per DOP, on the DOP
 * itself.
 */
using System;
using System.Linq;
using Vector.ODX201Access;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    /// <summary>
    /// Rule "Asam014"
    /// </summary>
    class Asam014 : Rule
    {
        /// <summary>
        /// Invalid scale params
        /// </summary>
        internal Asam014()
            : base("Asam014",
            IssueLevel.ERROR,
            "DATA-OBJECT-PROP each range of SCALE-CONSTR must not overlap any other range. Two closed range ends with the same limit are prohibited.",
            "Each range of SCALE-CONSTR must not overlap any other range. Two closed range ends with the same limit are prohibited.",
            "DATA-OBJECT-PROP cannot be evaluated properly",
            "Modify the range of the SCALE-CONSTRs.")
        // keep always an empty line above
        {
        }

        /// <see cref="Rule.Apply(Context)"/>
        public override void Apply(Context context)
        {
            context.Publisher.OnRule(this);
            VOdxElement odxElem = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(this.Id + " @" + odxElem.GetXPath());

            VDataObjectProp dataObjectProp = context.FocusOdxNode as VDataObjectProp;
            if (dataObjectProp == null)
            {
                return;
            }

            if (dataObjectProp.HasInternalConstr())
            {
                VInternalConstr intervalConstraint = dataObjectProp.GetInternalConstr();
                VDiagCodedType.VDataType dataType;
                VDiagCodedType.VEncoding encoding;

                // The && chain short-circuits: without SCALE-CONSTRs, or when the data type and
                // encoding cannot be determined, the overlap test never runs and nothing is
                // reported.
                if (intervalConstraint.HasScaleConstrCollection() &&
                    DataTypeHelper.TryGetDataTypeAndEncoding(dataObjectProp, true, out dataType, out encoding) &&
                    ScaleConstraintsOverlap(intervalConstraint.ScaleConstrCollection(), dataType, encoding, dataObjectProp.GetDopBitLength()))
                {
                    string message = string.Format("The SCALE-CONSTR of the DATA-OBJECT-PROP's '{0}' INTERNAL-CONSTRAINTS are overlapping.", dataObjectProp.GetShortName());
                    Issue issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, message, odxElem.OdxFileInfo.FileName, odxElem.GetXPath(), odxElem, context.ElementContext);
                    context.Publisher.OnIssue(issue);
                }
            }
        }

        /// <summary>
        /// Compares each unordered pair of ranges once, since j starts after i, and returns true at
        /// the first overlapping pair. It returns false for a null collection, an empty one or one
        /// with a single range.
        /// </summary>
        private bool ScaleConstraintsOverlap(VScaleConstrCollection scaleConstrCollection, VDiagCodedType.VDataType dataType, VDiagCodedType.VEncoding encoding, uint bitLen)
        {
            if (scaleConstrCollection != null)
            {
                for (int i = 0; i < scaleConstrCollection.Count(); i++)
                {
                    VScaleConstr scaleConstr = scaleConstrCollection[i];
                    // The current range's limits are converted once per outer step and reused
                    // against every later range.
                    LimitX checkCurLowerLimit = new LimitX(scaleConstr.GetLowerLimit(), dataType, encoding, bitLen);
                    LimitX checkCurUpperLimit = new LimitX(scaleConstr.GetUpperLimit(), dataType, encoding, bitLen);
                    for (int j = i + 1; j < scaleConstrCollection.Count(); j++)
                    {
                        VScaleConstr checkScaleConstr = scaleConstrCollection[j];
                        LimitX checkLowerLimit = new LimitX(checkScaleConstr.GetLowerLimit(), dataType, encoding, bitLen);
                        LimitX checkUpperLimit = new LimitX(checkScaleConstr.GetUpperLimit(), dataType, encoding, bitLen);

                        // Two ranges overlap when each one's upper limit is at or above the
                        // other's lower limit. Comparing plain values, 0..10 and 10..20 overlap
                        // because 10 >= 10 and 20 >= 0, while 0..9 and 10..20 do not, because 9 <
                        // 10.
                        if (checkCurUpperLimit >= checkLowerLimit && checkUpperLimit >= checkCurLowerLimit)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <see cref="Rule.RegisterInConfiguration(Configuration)"/>
        public override void RegisterInConfiguration(Configuration configuration)
        {
            // Registering under DATA_OBJECT_PROP is what makes the cast to VDataObjectProp in
            // Apply succeed.
            configuration.Rules[VOdxTagEnum.DATA_OBJECT_PROP].Add(this);
        }
    }
}
