/*
 * Checks one PHYS-MEM for pairs of PHYS-SEGMENTs whose address ranges overlap. Apply compares each
 * pair of address-defined or size-defined segments that have a start address. It works out each
 * segment's inclusive end address with GetEndAddress and hands the byte arrays to ValueUtil for
 * the overlap test. The first overlapping pair produces a single issue on the PHYS-MEM and ends
 * the check, so later overlaps in the same memory are not reported.
 */
namespace Vector.ODX201AsamRuleSet
{
    using Vector.ODX201Access;
	using Vector.ODX201Rules;
	using Vector.ODXToolset.ODX201Model;
    using System;

    internal class Asam083 : Rule
    {
        internal Asam083()
			: base("Asam083", // id
			IssueLevel.Warning, // issue level
            "Address ranges of at least two PHYS-SEGMENTs within one PHYS-MEM are overlapping", // message
            "Address ranges of two different  PHYS-SEGMENTs in one PHYS-MEM must not overlap", // description
			"PHYS-SEGMENT cannot be evaluated properly", // implications
            "Ensure that Address ranges of different PHYS-SEGMENTs within one PHYS-MEM are not overlapping") // correctiveAction
        {
        }

        public override void Apply(Vector.ODX201Rules.Context context)
        {
            context.Publisher.OnRule(this);
            var focusOdxNode = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(this.Id + " @" + focusOdxNode.GetXPath(VXPathType.OdxDb));

            var physMem = context.FocusOdxNode as VPhysMem;
            if (physMem == null)
            {
                return;
            }

            var physSegCol = physMem.PhysSegmentCollection();
            var count = physSegCol.Count();
            // Zero or one segment cannot form a pair, so the loops are skipped.
            if (count < 2) // At least two PHYS-SEGMENTs needed
            {
                return;
            }

            // The outer index stops one short of the end and the inner index starts at i + 1, so
            // each unordered pair is compared once and no segment is compared with itself. For
            // example, three segments give the pairs (0,1), (0,2) and (1,2).
            for (int i = 0; i < count - 1; i++)
            {
                VPhysSegment physSegment = physSegCol[i];
                if (physSegment != null && physSegment.HasStartAddress())
                {
                    // A segment that is null, has no start address or is of any other segment type
                    // is skipped on both sides of the pair.
                    if ((physSegment is VAddrdefPhysSegment) || (physSegment is VSizedefPhysSegment))
                    {
                        byte[] startAddress = physSegment.GetStartAddress().GetBytes();
                        // The outer segment's end is computed once and reused for every comparison
                        // in the inner loop.
                        byte[] endAddress = GetEndAddress(physSegment, startAddress);

                        for (int j = i + 1; j < count; j++)
                        {
                            VPhysSegment otherPhysSegment = physSegCol[j];
                            if (otherPhysSegment != null && otherPhysSegment.HasStartAddress())
                            {
                                if ((otherPhysSegment is VAddrdefPhysSegment) || (otherPhysSegment is VSizedefPhysSegment))
                                {
                                    byte[] otherStartAddress = otherPhysSegment.GetStartAddress().GetBytes();
                                    byte[] otherEndAddress = GetEndAddress(otherPhysSegment, otherStartAddress);

                                    if(ValueUtil.AreRangesOverlapping(startAddress, endAddress, otherStartAddress, otherEndAddress))
                                    {
                                        string additionalInfo = "PHYS-SEGMENT [0x" + ValueUtil.ByteArrayToHexString(startAddress) 
                                            + ", 0x" + ValueUtil.ByteArrayToHexString(endAddress)
                                            + "] and PHYS-SEGMENT [0x" + ValueUtil.ByteArrayToHexString(otherStartAddress)
                                            + ", 0x" + ValueUtil.ByteArrayToHexString(otherEndAddress) 
                                            +"] are overlapping.";
                                        
                                        // The issue points at the PHYS-MEM rather than at either
                                        // segment; the two ranges appear only in the additional
                                        // info text.
                                        Issue iss = new Issue(
                                            this.IssueLevel, // Issue level
                                            this.Id, // Rule id
                                            this.Message, // message
                                            this.Description, // description
                                            this.Implications, // implications
                                            this.CorrectiveAction, // corrective action

                                            // optional parameters ...
                                            additionalInfo, // additionalInfo
                                            focusOdxNode.OdxFileInfo.FileName, // odxFile
                                            focusOdxNode.GetXPath(VXPathType.OdxDb), // odxdbRef
                                            focusOdxNode, context.ElementContext
                                            );
                                        context.Publisher.OnIssue(iss);
                                        // Returning here stops both loops after the first overlap
                                        // is reported.
                                        return;
                                    }
                                }
                            }
                        } // for (int j = i + 1; j < count; j++)
                    }
                } 
            } // for (int i = 0; i < count - 1; i++)
        }

        /// <summary>
        /// Returns the last address of a segment as bytes. An address-defined segment that has an
        /// END-ADDRESS uses it directly, and a size-defined segment derives its end from its start
        /// and SIZE. Anything else, including an address-defined segment without an END-ADDRESS,
        /// yields an empty array.
        /// </summary>
        private byte[] GetEndAddress(VPhysSegment physSegment, byte[] startAddr)
        {
            var addrDef = physSegment as VAddrdefPhysSegment;
            if(addrDef != null && addrDef.HasEndAddress())
            {
                return addrDef.GetEndAddress().GetBytes();
            }
            var sizeDef = physSegment as VSizedefPhysSegment;
            if(sizeDef != null)
            {
                if(sizeDef.GetSize() > 0)
                {
                    // SIZE - 1 is used because the end address is inclusive: a SIZE of 0x100
                    // contributes 0xFF, which is combined with the start address. BitConverter
                    // returns the bytes in host order, and on a little-endian host the reversal
                    // puts the most significant byte first.
                    var sizeArray = BitConverter.GetBytes(sizeDef.GetSize() - 1);
                    Array.Reverse(sizeArray);
                    return ValueUtil.AddValuesOfByteArrays(sizeArray, startAddr);
                }
                else
                {
                    // A SIZE that is not positive makes the segment a single address at its start
                    // and avoids a negative offset; Asam082 reports such sizes separately.
                    return startAddr;
                }
            }
            return new byte[0];
        }

        public override void RegisterInConfiguration(Configuration configuration)
        {
            configuration.Rules[VOdxTagEnum.PhysMem].Add(this);
        }
    }
}
