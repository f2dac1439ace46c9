/*
 * Checks that, for INTEL-HEX or MOTOROLA-S flash data, every SEGMENT of a DATABLOCK lies wholly
 * inside the address space covered by its FILTERs. Apply first requires non-empty filter and
 * segment collections and a referenced FLASHDATA in one of those two formats. GetSortedFilters
 * orders the filters by start address with a recursive quicksort (QuickSortFilters and
 * PartitionFilters). Apply then merges overlapping or directly adjacent filter ranges into
 * disjoint intervals. Each segment, with its end derived by the segment overload of GetEndAddress,
 * must fit inside one of those intervals or it is reported.
 */
using System;
using System.Collections.Generic;
using Vector.ODX201Access;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    class Asam078 : Rule
    {
        internal Asam078() : base("Asam078",
                                  IssueLevel.Sev1Issue,
                                  "Invalid SEGMENT for hex formatted data with FILTERs",
                                  "In case of hex formatted data (INTEL-HEX, MOTOROLA-S) and if at least one SEGMENT and at least one FILTER are defined, each SEGMENT must correspond to existing data after applying the FILTERs. This means that each SEGMENT must lie in the interval of one or more adjacent FILTERs defined in the same DATABLOCK",
                                  "SEGMENT cannot be evaluated properly",
                                  "Change SEGMENT respective FILTERs until SEGMENT lies within them.")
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
            // Both collections must be present and non-empty: without a filter there is nothing to
            // compare segments to, and without a segment there is nothing to check.
            if (datablock.FilterCollection().Count() == 0)
            {
                return;
            }

            if (!datablock.HasSegmentCollection())
            {
                return;
            }
            if (datablock.SegmentCollection().Count() == 0)
            {
                return;
            }

            // get data format
            VFlashdata flashData = null;
            // The format is reached through the DATABLOCK's FLASHDATA reference; if the reference
            // is absent or does not resolve, flashData stays null.
            if (datablock.HasFlashdataRef())
            {
                if (datablock.GetFlashdataRef().HasFlashdata())
                {
                    flashData = datablock.GetFlashdataRef().GetFlashdata();
                }
            }
           
            
            // if we have no Flashdata at this point.
            // Nobody knows what to do with this FILTER or SEGMENT.
            if (flashData == null)
            {
                return;
            }

            // Only intel HEX or Motorola S record is ok
            if ( !flashData.GetDataformat().GetSelection().Equals(VDataformat.VDataformatSelection.INTEL_HEX) &&
                 !flashData.GetDataformat().GetSelection().Equals(VDataformat.VDataformatSelection.MOTOROLA_S))
            {
                return;
            }

            // sort filters by start address
            List<VFilter> sortedFilters = GetSortedFilters(datablock.FilterCollection());
            // GetSortedFilters returns null for an empty collection, and an empty list when no
            // filter has a FILTER-START; either way there is no interval to build.
            if (sortedFilters == null || sortedFilters.Count == 0)
            {
                return;
            }

            // save valid intervals in dictionary
            // key: start address
            // value: end address
            Dictionary<byte[], byte[]> dictionary = new Dictionary<byte[], byte[]>();
            
            // The dictionary maps each merged interval's start array to its inclusive end. Keys
            // are byte[] and so compare by reference; the value is updated through startAddr,
            // which holds the very array used as key. The first sorted filter opens the first
            // interval.
            byte[] startAddr = sortedFilters[0].GetFilterStart().GetBytes();
            byte[] endAddr = GetEndAddress(sortedFilters[0], startAddr);
            // endAddrOverall is the end of the interval currently being grown, which can already
            // lie beyond the end of the last filter read.
            byte[] endAddrOverall = endAddr;
            dictionary.Add(startAddr, endAddr);

            for (int i = 1; i < sortedFilters.Count; ++i)
            {
                // A one-byte value of 1, added to the current end to get the first address after
                // it.
                byte[] tempArray = new byte[1] { 1 };
                byte[] curStartAddr = sortedFilters[i].GetFilterStart().GetBytes();
                byte[] curEndAddr = GetEndAddress(sortedFilters[i], curStartAddr);

                // A new interval starts only when there is a gap, that is, when the start is
                // greater than end plus one. Example with filters [0x00,0x0F], [0x10,0x1F] and
                // [0x30,0x3F]: 0x10 is not greater than 0x0F+1, so the second filter joins the
                // first. 0x30 is greater than 0x1F+1, so the intervals become [0x00,0x1F] and
                // [0x30,0x3F].
                if(ValueUtil.IsByteArray1LargerThanByteArray2(curStartAddr, ValueUtil.AddValuesOfByteArrays(endAddrOverall, tempArray))) // next filter has start address greater than end address of current interval -> add interval
                {
                    dictionary.Add(curStartAddr, curEndAddr);
                    startAddr = curStartAddr;
                    endAddrOverall = curEndAddr;
                }
                else if(ValueUtil.IsByteArray1LargerThanByteArray2(curEndAddr, endAddrOverall))
                {
                    dictionary[startAddr] = curEndAddr;
                    endAddrOverall = curEndAddr;
                }
            }

            // check for every segment if it lies within an interval
            foreach (VSegment segment in datablock.SegmentCollection())
            {
                // cache source of interest
                byte[] segStartAddress = segment.GetSourceStartAddress().GetBytes();
                // The segment's end comes from SOURCE-END-ADDRESS or from UNCOMPRESSED-SIZE, via
                // the overload that takes a VSegment.
                byte[] segEndAddress = GetEndAddress(segment, segStartAddress);

                bool valid = false;

                // check all intervals
                foreach (KeyValuePair<byte[], byte[]> kvp in dictionary)
                {
                    // cache values
                    byte[] startAddress = kvp.Key;
                    byte[] endAddress = kvp.Value;

                    // interval start is larger than segment end -> stop checking
                    if (ValueUtil.IsByteArray1LargerThanByteArray2(startAddress, segEndAddress))
                    {
                        // Intervals were added in ascending start order, so once one begins after
                        // the segment's end, no later interval can contain it.
                        break;
                    }
                        

                    // interval contains segment
                    if (!ValueUtil.IsByteArray1LargerThanByteArray2(startAddress, segStartAddress) && !ValueUtil.IsByteArray1LargerThanByteArray2(segEndAddress, endAddress))
                    {
                        // Containment needs the interval start to be no later than the segment
                        // start, and the segment end no later than the interval end. With the
                        // intervals above, a segment [0x08,0x18] fits the first one, while
                        // [0x18,0x34] spans the gap, fits neither, and is reported.
                        valid = true;
                        break;
                    }
                }

                // The description names the segment by its short name, while the issue itself
                // points at the DATABLOCK.
                if (valid == false)  // Segment is invalid
                {
                    string description = System.String.Format("SEGMENT '{0}' does not correspond to FILTERs in DATABLOCK", segment.GetShortName());

                    Issue issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction,
                                            description, odxNode.OdxFileInfo.FileName, odxNode.GetXPath(VXPathType.AnyPathShort),
                                            odxNode, context.ElementContext);

                    context.Publisher.OnIssue(issue);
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

        /// <summary>
        /// Gets the end address of a filter.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="startAddr">The start address.</param>
        /// <returns>The end address.</returns>
        private static byte[] GetEndAddress(VFilter filter, byte[] startAddr)
        {
            // Same end calculation as the filter-overlap rule: FILTER-END if present, otherwise
            // start plus size minus one, the start itself for a zero size, and an empty array for
            // any other filter.
            VAddrdefFilter addrDefFilter = filter as VAddrdefFilter;

            if (addrDefFilter != null && addrDefFilter.HasFilterEnd())
            {
                return addrDefFilter.GetFilterEnd().GetBytes();
            }

            VSizedefFilter sizeDefFilter = filter as VSizedefFilter;
            if (sizeDefFilter != null)
            {
                if (sizeDefFilter.GetFilterSize() > 0)
                {
                    byte[] sizeArray = BitConverter.GetBytes(sizeDefFilter.GetFilterSize() - 1);
                    Array.Reverse(sizeArray);
                    return ValueUtil.AddValuesOfByteArrays(sizeArray, startAddr);
                }
                return startAddr;
            }

            return new byte[0];
        }

        /// <summary>
        /// Gets the end address of a segment.
        /// </summary>
        /// <param name="segment">The segment.</param>
        /// <param name="startAddr">The start address.</param>
        /// <returns>The end address.</returns>
        private static byte[] GetEndAddress(VSegment segment, byte[] startAddr)
        {
            // SOURCE-END-ADDRESS takes priority over UNCOMPRESSED-SIZE when both are present. A
            // size of 0x20 from start 0x100 gives an end of 0x11F; a zero size gives the start
            // itself, and a segment with neither gets an empty array.
            if (segment.HasSourceEndAddress())
            {
                return segment.GetSourceEndAddress().GetBytes();
            }
            else if (segment.HasUncompressedSize())
            {
                if (segment.GetUncompressedSize() > 0)
                {
                    byte[] sizeArray = BitConverter.GetBytes(segment.GetUncompressedSize() - 1);
                    Array.Reverse(sizeArray);
                    return ValueUtil.AddValuesOfByteArrays(sizeArray, startAddr);
                }
                return startAddr;
            }

            return new byte[0];
        }

        /// <summary>
        /// Gets the sorted filters.
        /// </summary>
        /// <param name="filterCollection">The filter collection.</param>
        /// <returns></returns>
        public static List<VFilter> GetSortedFilters(VFilterCollection filterCollection)
        {
            // Stays null for a null or empty collection, which Apply treats like having no
            // filters.
            List<VFilter> list = null;

            if (filterCollection != null && filterCollection.Count() > 0)
            {
                list = new List<VFilter>();
                
                // A filter without FILTER-START has no range and is left out.
                foreach (VFilter f in filterCollection)
                {
                    if (f.HasFilterStart())
                    {
                        list.Add(f);
                    }
                }

                // Sorting is done in place on the filtered list, and the returned reference is
                // that same list. The upper bound is inclusive, so for an empty list it is -1 and
                // nothing is sorted.
                list = QuickSortFilters(list, 0, list.Count - 1);
            }
            return list;
        }

        /// <summary>
        /// Quicksorts the list.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <param name="i">The i.</param>
        /// <param name="j">The j.</param>
        /// <returns></returns>
        private static List<VFilter> QuickSortFilters(List<VFilter> list, int i, int j)
        {
            // Ranges of zero or one element are already sorted. The left part includes q itself,
            // because the partition returns a split point rather than the pivot's final position.
            if (i < j)
            {
                var q = PartitionFilters(list, i, j);
                list = QuickSortFilters(list, i, q);
                list = QuickSortFilters(list, q + 1, j);
            }
            return list;
        }


        /// <summary>
        /// Partition-function for the quicksort algorithm.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <param name="p">The p.</param>
        /// <param name="r">The r.</param>
        /// <returns></returns>
        private static int PartitionFilters(List<VFilter> list, int p, int r)
        {
            // The first element is the pivot. i and j start one outside the range because each
            // scan moves before it reads.
            VFilter x = list[p];
            int i = p - 1;
            int j = r + 1;

            while (true)
            {
                byte[] startAddressFilterX = x.GetFilterStart().GetBytes();
                byte[] startAddressFilterArrayJ;
                // j moves left past elements whose start is greater than the pivot's, and i moves
                // right past elements whose start is smaller. Equal starts stop both scans, which
                // keeps them inside the range.
                do
                {
                    j--;
                    startAddressFilterArrayJ = list[j].GetFilterStart().GetBytes();
                }
                while (ValueUtil.IsByteArray1LargerThanByteArray2(startAddressFilterArrayJ, startAddressFilterX));
                byte[] startAddressFilterArrayI;
                do
                {
                    i++;
                    startAddressFilterArrayI = list[i].GetFilterStart().GetBytes();
                }
                while (ValueUtil.IsByteArray1LargerThanByteArray2(startAddressFilterX, startAddressFilterArrayI));
                // Trace with starts [3,1,2]: the pivot is 3, j stops at index 2 and i at 0, and
                // they swap to give [2,1,3]. Next j stops at 1 and i at 2, so i >= j and 1 is
                // returned, splitting into [0,1] and [2,2].
                if (i >= j)
                {
                    break;
                }
                else
                {
                    VFilter temp = list[i];
                    list[i] = list[j];
                    list[j] = temp;
                }
            }
            return j;
        }
    }
}
