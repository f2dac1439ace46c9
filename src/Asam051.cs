/*
 * Checks that the PARAMs of a REQUEST cover its bits without overlap and without gaps. Apply
 * positions every PARAM with a ParamPositioner and turns its bit position and length into per-byte
 * masks with GetByteList. It grows a per-byte occupancy list with AdjustByteList, ORs the masks in
 * and remembers params whose bits were already taken. Afterwards it publishes one issue per
 * overlapping param and one per byte that is not fully covered; the last byte only has to equal
 * one of the ReversedSummedByteValues entries.
 */
namespace Vector.ODX201AsamRuleSet
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Vector.ODX201Access;
    using Vector.ODX201Rules;
    using Vector.ODXToolset.ODX201Model;

    /// <summary>
    /// Bits within the REQUEST or RESPONSE shall exist at a maximum only once.
    /// </summary>
    internal class Asam051 : Rule
    {
        /// <summary>
        /// Entry k equals 2^(k+1) − 1. GetByteList indexes it by a bit count minus one and
        /// subtracts entry bitPos − 1 to clear the bits below the start position.
        /// </summary>
        internal static readonly byte[] SummedByteValues = new byte[] { 0x01, 0x03, 0x07, 0x0F, 0x1F, 0x3F, 0x7F, 0xFF };
        /// <summary>
        /// Entry k equals 0xFF minus (2^(7−k) − 1). Apply accepts a partly covered last byte only
        /// when it equals one of these entries, and it also reads an entry as a fallback bit
        /// length.
        /// </summary>
        internal static readonly byte[] ReversedSummedByteValues = new byte[] { 0x80, 0xC0, 0xE0, 0xF0, 0xF8, 0xFC, 0xFE, 0xFF };

        internal Asam051()
            : base("Asam051", IssueLevel.Error, "Bit(s) within a REQUEST are covered wrong",
                   "Every bit within a request must be covered by exactly one PARAM. " +
                   "'GAPS' must be expressed by a param of the type RESERVED.", "REQUEST cannot be evaluated properly",
                   "Correct PARAMs of the REQUEST")
        {
        }

        /// <summary>
        /// Implements rule: Asam051
        /// </summary>
        /// <param name="context">Checker context</param>
        public override void Apply(Context context)
        {
            context.Publisher.OnRule(this);

            VOdxElement element = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(Id + " @" + element.GetXPath());

            VRequest request = context.FocusOdxNode as VRequest;
            if (request == null)
            {
                return;
            }

            // This is a set, so a param overlapping in several bytes is reported once. Only the
            // param that finds bits already set is added, not the earlier one it collides with.
            HashSet<string> notUniqueParams = new HashSet<string>();
            // occupancyMasks holds one occupancy mask per request byte, indexed by byte position. It
            // grows as parameters reach further positions.
            List<byte> occupancyMasks = new List<byte>();
            // Init first byte
            occupancyMasks.Insert(0, 0x00);

            ParamPositioner positioner = new ParamPositioner(request.ParamCollection(),
                                                             context.ElementContext.DiagLayer, false);

            // Compute total length of request
            foreach (VParam param in request.ParamCollection())
            {
                ParamPosition par = positioner.GetParamPositionByShortname(param.GetShortName());

                // Params with neither a given nor a calculable byte position take no part in the
                // overlap or gap checks.
                if (!par.HasBytePosition() && !par.HasCalculatableBytePosition())
                {
                    continue;
                }

                // has to be true at this point
                if (!par.HasBitPosition() && !par.HasBytePosition() && !par.HasCalculatableBitPosition())
                {
                    continue;
                }
                int bytePosition = par.HasBytePosition() ? par.BytePosition : par.CalculatedBytePosition;
                // A missing BIT-POSITION means bit 0. A zero bit length falls back to a table
                // entry indexed by bit position, which is only defined for positions 0 to 7; a
                // higher position keeps the zero length and GetByteList rejects it.
                int bitPosition = par.HasBitPosition() ? par.BitPosition : 0;
                int bitLength = par.BitLength > 0 || bitPosition > 7 ? par.BitLength : ReversedSummedByteValues[bitPosition];

                List<byte> byteList;
                // A failed conversion returns from Apply at once, so overlaps already found and
                // the gap check are not published for this request.
                if (!GetByteList((uint)bitPosition, (uint)bitLength, out byteList))
                {
                    return;
                }

                if (byteList == null)
                {
                    return;
                }

                int bytesToUpdateCount = byteList.Count;
                occupancyMasks = AdjustByteList(bytePosition, bytesToUpdateCount, occupancyMasks);
                for (int i = 0; i < byteList.Count; i++)
                {
                    // test for overlapping
                    if ((occupancyMasks[i + bytePosition] & byteList[i]) != 0)
                    {
                        notUniqueParams.Add(param.GetShortName());
                    }
                    occupancyMasks[i + bytePosition] |= byteList[i];
                }
            }

            foreach (string notUniqueParam in notUniqueParams)
            {
                // add issue
                string debugInfo = string.Format("PARAM '{0}' have overlapping bit(s) within REQUEST '{1}'", notUniqueParam, request.GetShortName());
                Issue issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction,
                                        debugInfo,
                                        element.OdxFileInfo.FileName,
                                        element.GetXPath(),
                                        element,
                                        context.ElementContext);
                context.Publisher.OnIssue(issue);
            }

            {
                // check for gaps

                for (int i = 0; i < occupancyMasks.Count; i++)
                {
                    int lastByte = occupancyMasks.Count - 1;
                    // Every byte except the last must be fully covered. A request with no
                    // positioned params keeps the single initial 0x00 byte; as the last byte it is
                    // not in ReversedSummedByteValues, so it is reported as a gap at position 0.
                    if ((occupancyMasks[i] != 0xFF) && (i != lastByte))
                    {
                        string debugInfo = string.Format("Request '{0}' has a gap in BYTE at BYTE-POSITION '{1}'", request.GetShortName(), i);
                        Issue issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction,
                                                debugInfo,
                                                element.OdxFileInfo.FileName,
                                                element.GetXPath(),
                                                element,
                                                context.ElementContext);
                        context.Publisher.OnIssue(issue);
                    }
                    else if (i == lastByte)
                    {
                        if (!ReversedSummedByteValues.Contains(occupancyMasks[i]))
                        {
                            string debugInfo = string.Format("Request '{0}' has a gap in BYTE at BYTE-POSITION '{1}'", request.GetShortName(), i);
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

        internal static bool GetByteList(uint bitPos, uint bitLen, out List<byte> byteList)
        {
            byteList = null;

            if (bitPos > 7)
            {
                return false;
            }

            // Decimal division makes the ceiling exact: bitPos 6 with bitLen 5 needs 11/8 = 1.375,
            // rounded up to 2 bytes. Only bitPos 0 with bitLen 0 gives 0 and fails.
            int requiredBytes = (int)Math.Ceiling((bitPos + bitLen) / 8m);
            if (requiredBytes < 1)
            {
                return false;
            }

            byteList = new List<byte>(requiredBytes);
            // Example: bitPos 2 and bitLen 3 give SummedByteValues[4] = 0x1F minus
            // SummedByteValues[1] = 0x03, a mask of 0x1C. A zero length at bitPos 3 subtracts an
            // entry from itself and yields 0x00.
            if (requiredBytes == 1)
            {
                // single byte handling
                byte lastByte = SummedByteValues[bitPos + bitLen - 1];
                if (bitPos > 0)
                {
                    lastByte -= SummedByteValues[bitPos - 1];
                }
                byteList.Add(lastByte);
            }
            else
            {
                // multiple byte handling
                for (int i = 0; i < requiredBytes; i++)
                {
                    if (i == 0)
                    {
                        // The first list byte holds the bits left over after the full bytes.
                        // Example: bitPos 6 and bitLen 5 give n = 11 − 8 − 1 = 2 and mask 0x07,
                        // and the last byte is 0xFF − 0x3F = 0xC0, so 3 + 2 bits make up the 5-bit
                        // length.
                        byte n = (byte)(bitPos + bitLen - 8 * (requiredBytes - 1) - 1);
                        byte firstByte = SummedByteValues[n];
                        byteList.Add(firstByte);
                    }
                    else if (i == requiredBytes - 1)
                    {
                        byte lastByte = 0xFF;
                        if (bitPos > 0)
                        {
                            lastByte -= SummedByteValues[bitPos - 1];
                        }
                        byteList.Add(lastByte);
                    }
                    else
                    {
                        byteList.Add(0xFF);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Mutates and returns the same list, appending zero bytes until it has at least bytePos +
        /// byteLength entries. A list that is already long enough is left as it is.
        /// </summary>
        private List<byte> AdjustByteList(int bytePos, int byteLength, List<byte> byteList)
        {
            // Extent list if neccessary
            if (byteList.Count - 1 < bytePos + byteLength)
            {
                for (int i = byteList.Count; i < bytePos + byteLength; i++)
                {
                    byteList.Insert(i, 0);
                }
            }
            return byteList;
        }

        /// <summary>
        /// Create and register rule according to rules file
        /// </summary>
        /// <param name="configuration">Check Configuration</param>
        public override void RegisterInConfiguration(Configuration configuration)
        {
            configuration.Rules[VOdxTagEnum.REQUEST].Add(this);
        }
    }
}
