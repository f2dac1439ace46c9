/*
 * Checks a DATA-OBJECT-PROP that has an INTERNAL-CONSTR and publishes an error issue when its
 * DIAG-CODED-TYPE uses A_ASCIISTRING, A_UTF8STRING or A_UNICODE2STRING as BASE-DATA-TYPE. It is
 * registered only for the DATA-OBJECT-PROP tag. A DOP without INTERNAL-CONSTR is not examined
 * further. A DOP with INTERNAL-CONSTR but no DIAG-CODED-TYPE gets a debug line instead of an
 * issue.
 */
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    // ReSharper disable once InconsistentNaming
    internal class Asam043 : Rule
    {
        internal Asam043()
            : base("Asam043", IssueLevel.Error, "Invalid combination of DATA-OBJECT-PROP/INTERNAL-CONSTR and DATA-OBJECT-PROP/DIAG-CODED-TYPE/@BASE-DATA-TYPE",
            "If INTERNAL-CONSTR is present within element DATA-OBJECT-PROP, then DIAG-CODED-TYPE/BASE-DATA-TYPE shall be a ordered data type (A_BYTEFIELD, A_INT32, A_UINT32, A_FLOAT32 or A_FLOAT64).",
            "Value of DATA-OBJECT-PROP cannot be evaluated properly.",
            "Change DATA-OBJECT-PROP/DIAG-CODED-TYPE/@BASE-DATA-TYPE to one of A_BYTEFIELD, A_INT32, A_UINT32, A_FLOAT32 or A_FLOAT64 or remove DATA-OBJECT-PROP/INTERNAL-CONSTR.")
        {
        }

        public override void Apply(Context context)
        {
            context.Publisher.OnRule(this);
            VOdxElement focusOdxNode = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(Id + " @" + focusOdxNode.GetXPath(VXPathType.ExternalDataAccessCpp));

            VDataObjectProp dop = context.FocusOdxNode as VDataObjectProp;
            if (dop == null)
            {
                return;
            }

            // Without an INTERNAL-CONSTR the base type does not matter, and neither an issue nor
            // debug output follows.
            if (dop.HasInternalConstr())
            {
                if (dop.HasDiagCodedType())
                {
                    var diagCodedType = dop.GetDiagCodedType();
                    var baseDataType = diagCodedType.GetBaseDataType();
                    // Only these three string types are reported; any other base type, such as
                    // A_INT32 or A_BYTEFIELD, passes.
                    if (baseDataType == VDiagCodedType.VDataType.A_ASCIISTRING ||
                        baseDataType == VDiagCodedType.VDataType.A_UTF8STRING ||
                        baseDataType == VDiagCodedType.VDataType.A_UNICODE2STRING)
                    {
                        // A DOP with A_UTF8STRING, for example, gets the detail text
                        // "DATA-OBJECT-PROP/DIAG-CODED-TYPE/@BASE-DATA-TYPE is A_UTF8STRING", and
                        // the issue is located at the DOP rather than at its coded type.
                        string tmp = "DATA-OBJECT-PROP/DIAG-CODED-TYPE/@BASE-DATA-TYPE is " + baseDataType.ToString();

                        Issue issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction,
                            tmp, focusOdxNode.OdxFileInfo.FileName, focusOdxNode.GetXPath(VXPathType.ExternalDataAccessCpp),
                            focusOdxNode, context.ElementContext);
                        context.Publisher.OnIssue(issue);
                    }
                }
                else
                {
                    // The missing DIAG-CODED-TYPE is only logged as debug information and never
                    // published as an issue.
                    context.Publisher.OnDebugInfo(Id + " Element does not exist although required by schema");
                }
            }
        }

        public override void RegisterInConfiguration(Configuration configuration)
        {
            configuration.Rules[VOdxTagEnum.DataObjectPropTag].Add(this);
        }
    }
}
