/*
 * Reports every pair of SEGMENTs in a DATABLOCK whose source address ranges overlap. Apply is
 * registered for DATABLOCK only. It compares each segment that has both a start and an end address
 * against every later such segment, and lets ValueUtil.AreRangesOverlapping decide on the raw
 * address bytes. Each overlapping pair produces its own Issue, located at the DATABLOCK rather
 * than at either segment.
 */
using Vector.ODX201Access;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    class Asam076 : Rule
    {
        internal Asam076() : base("Asam076",
                                  IssueLevel.Sev1Issue,
                                  "Address ranges of at least two SEGMENTs within one DATABLOCK are overlapping",
                                  "Address ranges of two different SEGMENTs in one DATABLOCK must not overlap",
                                  "DATABLOCK cannot be evaluated properly",
                                  "Ensure that Address ranges of different SEGMENTs within one DATABLOCK are not overlapping")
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

            VDatablock datablock = context.FocusOdxNode as VDatablock;
            if (datablock == null)
            {
                return;
            }

            if (!datablock.HasSegmentCollection())
            {
                return;
            }

            VSegmentCollection segmentCollection = datablock.SegmentCollection();
            int count = segmentCollection.Count();
            // With zero or one segment there is no pair to compare.
            if (count < 2)
            {
                return;
            }

            // The outer index stops one short of the end and the inner index starts after it, so
            // each unordered pair is tested once. With three segments the pairs are (0,1), (0,2)
            // and (1,2), never (1,0) or (0,0).
            for (int i = 0; i < count - 1; ++i)
            {
                VSegment segment1 = segmentCollection[i];
                // A segment lacking either address has no closed range and takes part in no
                // comparison, neither as first nor as second member.
                if (segment1.HasSourceStartAddress() && segment1.HasSourceEndAddress())
                {
                    VByteStream bsStartAddr1 = segment1.GetSourceStartAddress();
                    VByteStream bsEndAddr1 = segment1.GetSourceEndAddress();

                    for (int j = i + 1; j < count; ++j)
                    {
                        VSegment segment2 = segmentCollection[j];
                        if (segment2.HasSourceStartAddress() && segment2.HasSourceEndAddress())
                        {
                            VByteStream bsStartAddr2 = segment2.GetSourceStartAddress();
                            VByteStream bsEndAddr2 = segment2.GetSourceEndAddress();

                            if (ValueUtil.AreRangesOverlapping(bsStartAddr1.GetBytes(), 
                                                               bsEndAddr1.GetBytes(),
                                                               bsStartAddr2.GetBytes(),
                                                               bsEndAddr2.GetBytes()))
                            {
                                // The byte streams are concatenated directly, so the text after
                                // each 0x comes from VByteStream's string conversion, not from
                                // ValueUtil.ByteArrayToHexString as in the filter rule.
                                string description = "SEGMENT '" + segment1.GetShortName() + "' [0x" + bsStartAddr1 + ", 0x" + bsEndAddr1 + "] " +
                                                     "and SEGMENT '" + segment2.GetShortName() + "' [0x" + bsStartAddr2 + ", 0x" + bsEndAddr2 + "] are overlapping.";


                                // One issue per pair: a segment overlapping two others is named in
                                // two issues.
                                Issue issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, 
                                                        description, odxNode.OdxFileInfo.FileName, odxNode.GetXPath(VXPathType.AnyPathShort),
                                                        odxNode, context.ElementContext);

                                    context.Publisher.OnIssue(issue);
                            }
                        }
                    }
                }
            }    
        }

        /// <summary>
        /// Registers in configuration.
        /// Outsourced from constructor for performance reasons.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        public override void RegisterInConfiguration(Configuration configuration)
        {
            configuration.Rules[VOdxTagEnum.DATABLOCK].Add(this);
        }
    }
}
