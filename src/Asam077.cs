/*
 * Reports every pair of address-defined or size-defined FILTERs in a DATABLOCK whose address
 * ranges overlap. Apply walks all unordered filter pairs like the segment-overlap rule, but first
 * builds each filter's range with GetEndAddress. That end is the explicit FILTER-END for
 * address-defined filters, or start plus size minus one for size-defined ones.
 * ValueUtil.AreRangesOverlapping then decides on the byte arrays, and each overlapping pair yields
 * one Issue located at the DATABLOCK.
 */
using System;
using Vector.ODX201Access;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    class Asam077 : Rule
    {
        internal Asam077() : base("Asam077",
                                  IssueLevel.Sev1Issue,
                                  "Address ranges of at least two FILTERs within one DATABLOCK are overlapping",
                                  "Address ranges of two different FILTERs in one DATABLOCK must not overlap",
                                  "DATABLOCK cannot be evaluated properly",
                                  "Ensure that Address ranges of different FILTERs within one DATABLOCK are not overlapping")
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

            if (!datablock.HasFilterCollection())
            {
                return;
            }

            VFilterCollection filterCollection = datablock.FilterCollection();
            int count = filterCollection.Count();
            if (count < 2)
            {
                return;
            }

            for (int i = 0; i < (count - 1); ++i)
            {
                VFilter filter1 = filterCollection[i];
                // Filters without a FILTER-START, and filters of any other kind, are skipped as
                // first member; the same two tests guard the second member below.
                if (!filter1.HasFilterStart())
                {
                    continue;
                }
                if (!(filter1 is VAddrdefFilter) && !(filter1 is VSizedefFilter))
                {
                    continue;
                }

                byte[] startAddr1 = filter1.GetFilterStart().GetBytes();
                // Computed once per outer filter and reused for all of its inner comparisons.
                byte[] endAddr1 = this.GetEndAddress(filter1, startAddr1);

                for (int j = i + 1; j < count; ++j)
                {
                    VFilter filter2 = filterCollection[j];
                    if (!filter2.HasFilterStart())
                    {
                        continue;
                    }
                    if (!(filter2 is VAddrdefFilter) && !(filter2 is VSizedefFilter))
                    {
                        continue;
                    }

                    byte[] startAddr2 = filter2.GetFilterStart().GetBytes();
                    byte[] endAddr2 = this.GetEndAddress(filter2, startAddr2);

                    if (ValueUtil.AreRangesOverlapping(startAddr1, endAddr1, startAddr2, endAddr2))
                    {
                        // Both ranges are printed as hex via ValueUtil.ByteArrayToHexString; the
                        // message identifies the filters only by their address ranges.
                        string description = "FILTER [0x" + ValueUtil.ByteArrayToHexString(startAddr1) + ", 0x" +
                                         ValueUtil.ByteArrayToHexString(endAddr1) + "] and FILTER [0x" +
                                         ValueUtil.ByteArrayToHexString(startAddr2) + ", 0x" +
                                         ValueUtil.ByteArrayToHexString(endAddr2) + "] are overlapping.";


                        Issue issue = new Issue(IssueLevel, Id, Message, Description,Implications, CorrectiveAction,
                                                description, odxNode.OdxFileInfo.FileName, odxNode.GetXPath(VXPathType.AnyPathShort),
                                                odxNode, context.ElementContext);

                        context.Publisher.OnIssue(issue);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the end address of a filter.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="startAddr">The start address.</param>
        /// <returns>The end address.</returns>
        private byte[] GetEndAddress(VFilter filter, byte[] startAddr)
        {
            VAddrdefFilter addrDefFilter = filter as VAddrdefFilter;

            // An address-defined filter with a FILTER-END uses it unchanged as the inclusive end.
            if (addrDefFilter != null && addrDefFilter.HasFilterEnd())
            {
                return addrDefFilter.GetFilterEnd().GetBytes();
            }

            VSizedefFilter sizeDefFilter = filter as VSizedefFilter;
            if (sizeDefFilter != null)
            {
                // The size check keeps size minus one from being computed for a zero size; such a
                // filter ends at its own start. Example: FILTER-START 0x1000 with FILTER-SIZE
                // 0x100 gives an offset of 0xFF and an end of 0x10FF.
                if (sizeDefFilter.GetFilterSize() > 0)
                {
                    byte[] sizeArray = BitConverter.GetBytes(sizeDefFilter.GetFilterSize() - 1);
                    // BitConverter gives the host byte order, little-endian on common platforms.
                    // Reversing puts the most significant byte first, the order in which the
                    // offset is added to the start address bytes.
                    Array.Reverse(sizeArray);
                    return ValueUtil.AddValuesOfByteArrays(sizeArray, startAddr);
                }
                return startAddr;
            }

            // An address-defined filter without FILTER-END gets an empty end array, and how that
            // compares is left to ValueUtil.
            return new byte[0];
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
