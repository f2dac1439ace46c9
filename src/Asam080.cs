/*
 * Reports a CHECKSUM element whose optional UNCOMPRESSED-SIZE is present but zero. The rule is
 * registered for CHECKSUM only and raises at most one Issue per element, located at that element.
 */
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    class Asam080 : Rule
    {
        internal Asam080() : base("Asam080",
                                  IssueLevel.Sev1Issue,
                                  "CHECKSUM/UNCOMPRESSED-SIZE is zero",
                                  "If the CHECKSUM contains UNCOMPRESSED-SIZE, then UNCOMPRESSED-SIZE must contain a value greater than zero.",
                                  "CHECKSUM cannot be evaluated properly",
                                  "Ensure that CHECKSUM/UNCOMPRESSED-SIZE is greater than zero")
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

            VChecksum checksum = context.FocusOdxNode as VChecksum;
            if (checksum == null)
            {
                return;
            }

            // A CHECKSUM without UNCOMPRESSED-SIZE is accepted and not checked further.
            if (!checksum.HasUncompressedSize())
            {
                return;
            }

            uint uncompressedSize = checksum.GetUncompressedSize();

            // The size is a uint, so the only value that fails this test is 0, and the description
            // then always reads "UNCOMPRESSED-SIZE is 0".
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
            configuration.Rules[VOdxTagEnum.CHECKSUM].Add(this);
        }
    }
}
