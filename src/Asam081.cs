/*
 * Reports a SEGMENT whose optional UNCOMPRESSED-SIZE is present but zero, publishing at most one
 * Issue, located at that segment.
 */
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    class Asam081 : Rule
    {
        internal Asam081() : base("Asam081",
                                  IssueLevel.Sev1Issue,
                                  "SEGMENT/UNCOMPRESSED-SIZE is zero",
                                  "If the SEGMENT contains UNCOMPRESSED-SIZE, then UNCOMPRESSED-SIZE must contain a value greater than zero.",
                                  "SEGMENT cannot be evaluated properly",
                                  "Ensure that SEGMENT/UNCOMPRESSED-SIZE is greater than zero")
        {
        }

        /// <summary>
        /// Applies the rule.
        /// </summary>
        /// <param name="context">The context.</param>
        public override void Apply(Context context)
        {
            context.Publisher.OnRule(this);

            VOdxElement odxNode = context.FocusOdxNode;

            // ODX Checker Debug Info
            context.Publisher.OnDebugInfo(Id + " @" + odxNode.GetXPath(VXPathType.AnyPathShort));

            VSegment segment = context.FocusOdxNode as VSegment;
            if (segment == null)
            {
                return;
            }

            // A segment without UNCOMPRESSED-SIZE is accepted here and not checked further.
            if (!segment.HasUncompressedSize())
            {
                return;
            }

            uint uncompressedSize = segment.GetUncompressedSize();

            // As a uint the size can only fail at 0. The segment-containment rule treats a zero
            // size as an end equal to the start address, so the zero size itself is reported only
            // here.
            if (uncompressedSize > 0)
            {
                return;
            }
            else
            {
                string description = "UNCOMPRESSED-SIZE is " + uncompressedSize;

                Issue issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, 
                                        description, odxNode.OdxFileInfo.FileName, 
                                        odxNode.GetXPath(VXPathType.AnyPathShort), odxNode, context.ElementContext);

                context.Publisher.OnIssue(issue);
            }
        }

        /// <summary>
        /// Registers in configuration.
        /// Outsourced from constructor for performance reasons.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        public override void RegisterInConfiguration(Configuration configuration)
        {
            configuration.Rules[VOdxTagEnum.SEGMENT].Add(this);
        }
    }
}
