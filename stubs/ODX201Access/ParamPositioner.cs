// Stand-in for the model helper library (Vector.ODX201Access): byte and bit positions and bit lengths of the PARAMs of a PDU.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201Access
{
    /// <summary>
    /// Positions the PARAMs of one PARAMS collection. A PARAM without BYTE-POSITION follows the end of the
    /// PARAM before it (the first one starts at byte 0), as far as the positions and bit lengths before it are
    /// known; a PARAM without BIT-POSITION starts at bit 0.
    /// </summary>
    public class ParamPositioner
    {
        private readonly List<KeyValuePair<string, ParamPosition>> positions = new List<KeyValuePair<string, ParamPosition>>();

        /// <summary>
        /// A PARAM whose DOP is a STRUCTURE (or ENV-DATA) gets its BYTE-SIZE, or else the length measured from the
        /// STRUCTURE's own PARAMs, as bit length (every caller passes ignoreComplexDops false).
        /// </summary>
        public ParamPositioner(VParamCollection parameters, VDiagLayer diagLayer, bool ignoreComplexDops)
            : this(parameters, diagLayer, new HashSet<VOdxElement>())
        {
        }

        private ParamPositioner(IEnumerable<VParam> parameters, VDiagLayer diagLayer, HashSet<VOdxElement> structuresInProgress)
        {
            int? nextBytePosition = 0;
            foreach (VParam param in parameters ?? Enumerable.Empty<VParam>())
            {
                int? bytePosition = Int(param, "BYTE-POSITION");
                int? bitPosition = Int(param, "BIT-POSITION");
                int bitLength = GetBitLength(param, diagLayer, structuresInProgress);
                int? effectiveBytePosition = bytePosition ?? nextBytePosition;
                int effectiveBitPosition = bitPosition ?? 0;
                positions.Add(new KeyValuePair<string, ParamPosition>(param.GetShortName(),
                    new ParamPosition(bytePosition, bitPosition, bitLength, effectiveBytePosition, effectiveBitPosition)));
                nextBytePosition = effectiveBytePosition.HasValue && bitLength > 0
                    ? effectiveBytePosition.Value + (effectiveBitPosition + bitLength + 7) / 8
                    : (int?)null;
            }
        }

        /// <summary>The position of the first PARAM with that SHORT-NAME; an unknown position when there is none.</summary>
        public ParamPosition GetParamPositionByShortname(string shortName)
        {
            foreach (KeyValuePair<string, ParamPosition> position in positions)
            {
                if (position.Key == shortName)
                {
                    return position.Value;
                }
            }
            return new ParamPosition(null, null, 0, null, 0);
        }

        /// <summary>
        /// The bit length of a PARAM: BIT-LENGTH of a RESERVED, BYTE-LENGTH * 8 of a MATCHING-REQUEST-PARAM, the
        /// STANDARD-LENGTH-TYPE of its own DIAG-CODED-TYPE (CODED-CONST, NRC-CONST) or of its DOP (through
        /// DOP-REF/DOP-SNREF, or the KEY-DOP of the TABLE of a TABLE-KEY); 0 where it is not fixed or not known.
        /// </summary>
        private static int GetBitLength(VParam param, VDiagLayer layer, HashSet<VOdxElement> structuresInProgress)
        {
            if (param is VReserved)
            {
                return (int)((VReserved)param).GetBitLength();
            }
            if (param is VMatchingRequestParam)
            {
                return (int)((VMatchingRequestParam)param).GetByteLength() * 8;
            }
            if (param is VTableKey)
            {
                VTable table = PduWalker.TableOf(param, layer);
                if (table == null)
                {
                    VTableRow row = PduWalker.TableRowOf(param, layer);
                    table = row == null ? null : row.GetAncestor<VTable>();
                }
                return table == null ? 0 : GetDopBitLength(ModelNavigation.Resolve<VDopBase>(table.GetKeyDopRef(), layer), layer, structuresInProgress);
            }
            VDiagCodedType diagCodedType = OdxValueReader.ChildOf<VDiagCodedType>(param);
            if (diagCodedType != null)
            {
                return (int)diagCodedType.GetStandardBitLength();
            }
            return GetDopBitLength(ModelNavigation.Resolve<VDopBase>(param.DopLink(), layer), layer, structuresInProgress);
        }

        private static int GetDopBitLength(VDopBase dop, VDiagLayer layer, HashSet<VOdxElement> structuresInProgress)
        {
            if (dop == null)
            {
                return 0;
            }
            VDiagCodedType diagCodedType = OdxValueReader.ChildOf<VDiagCodedType>(dop);
            if (diagCodedType != null)
            {
                return (int)diagCodedType.GetStandardBitLength();
            }
            VBasicStructure structure = dop as VBasicStructure;
            if (structure == null)
            {
                return 0;
            }
            int? byteSize = Int(structure, "BYTE-SIZE");
            if (byteSize.HasValue)
            {
                return byteSize.Value * 8;
            }
            if (!structuresInProgress.Add(structure))
            {
                return 0;
            }
            // The structure ends where its furthest PARAM ends; unknown when any PARAM cannot be placed.
            ParamPositioner inner = new ParamPositioner(structure.ParamCollection(), layer, structuresInProgress);
            structuresInProgress.Remove(structure);
            int end = 0;
            foreach (KeyValuePair<string, ParamPosition> entry in inner.positions)
            {
                ParamPosition position = entry.Value;
                if (!position.HasCalculatableBytePosition() || !position.HasBitLength())
                {
                    return 0;
                }
                end = Math.Max(end, (position.CalculatedBytePosition * 8 + position.CalculatedBitPosition + position.BitLength + 7) / 8 * 8);
            }
            return end;
        }

        /// <summary>The number in the child element of that name (BYTE-POSITION, BYTE-SIZE, ...), or null when it is absent or no integer.</summary>
        private static int? Int(VOdxElement element, string name)
        {
            int value;
            XElement child = element.ChildXml(name);
            return child != null && int.TryParse(child.Value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : (int?)null;
        }
    }

    /// <summary>
    /// The position of one PARAM: BYTE-POSITION and BIT-POSITION as given, and the calculated ones (the given
    /// ones where present, else derived from the PARAMs before it).
    /// </summary>
    public class ParamPosition
    {
        private readonly int? bytePosition;
        private readonly int? bitPosition;
        private readonly int? calculatedBytePosition;

        internal ParamPosition(int? bytePosition, int? bitPosition, int bitLength, int? calculatedBytePosition, int calculatedBitPosition)
        {
            this.bytePosition = bytePosition;
            this.bitPosition = bitPosition;
            this.calculatedBytePosition = calculatedBytePosition;
            BitLength = bitLength;
            CalculatedBitPosition = calculatedBitPosition;
        }

        /// <summary>The bit length; 0 when unknown or not fixed.</summary>
        public int BitLength { get; }

        public int BitPosition
        {
            get { return bitPosition ?? 0; }
        }

        public int BytePosition
        {
            get { return bytePosition ?? 0; }
        }

        public int CalculatedBitPosition { get; }

        public int CalculatedBytePosition
        {
            get { return calculatedBytePosition ?? 0; }
        }

        public bool HasBitLength()
        {
            return BitLength > 0;
        }

        public bool HasBitPosition()
        {
            return bitPosition.HasValue;
        }

        public bool HasBytePosition()
        {
            return bytePosition.HasValue;
        }

        /// <summary>True when the byte position is known, so the bit position (given, or 0) is too.</summary>
        public bool HasCalculatableBitPosition()
        {
            return calculatedBytePosition.HasValue;
        }

        public bool HasCalculatableBytePosition()
        {
            return calculatedBytePosition.HasValue;
        }
    }
}
