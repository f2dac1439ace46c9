// Stand-in for the ODX model library (Vector.ODXToolset.ODX201Model): FLASH: ECU-MEMs, SESSIONs, DATABLOCKs, IDENT-DESCs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Vector.ODXToolset.ODX201Model
{
    /// <summary>The TYPE of CHECKSUM-RESULT, FW-CHECKSUM, FW-SIGNATURE, SECURITY-METHOD and VALIDITY-FOR.</summary>
    public enum VSessionSubElemType
    {
        UNKNOWN,
        ASCII,
        BYTEFIELD,
        UINT32
    }

    /// <summary>A flash sub-element with a TYPE attribute: CHECKSUM-RESULT, FW-CHECKSUM, FW-SIGNATURE, SECURITY-METHOD, VALIDITY-FOR.</summary>
    public class VSessionSubElem : VOdxElement
    {
        public string GetBaseMember()
        {
            return BaseMember();
        }

        /// <summary>The TYPE attribute (A_ASCIISTRING, A_BYTEFIELD, A_UINT32); hides object.GetType().</summary>
        public new VSessionSubElemType GetType()
        {
            switch (Attr("TYPE"))
            {
                case "A_ASCIISTRING":
                    return VSessionSubElemType.ASCII;
                case "A_BYTEFIELD":
                    return VSessionSubElemType.BYTEFIELD;
                case "A_UINT32":
                    return VSessionSubElemType.UINT32;
                default:
                    return VSessionSubElemType.UNKNOWN;
            }
        }
    }

    /// <summary>A hexBinary value such as a START-ADDRESS.</summary>
    public class VByteStream
    {
        private readonly string text;

        private VByteStream(string text)
        {
            this.text = text.Trim();
        }

        /// <summary>The value of that text, or null when there is none.</summary>
        internal static VByteStream Of(string text)
        {
            return text == null ? null : new VByteStream(text);
        }

        /// <summary>
        /// The bytes, big-endian, as a new array on each call; an odd digit count reads as if led by a 0,
        /// text that is not hex gives an empty array.
        /// </summary>
        public byte[] GetBytes()
        {
            return ParseHex(text, true) ?? new byte[0];
        }

        /// <summary>
        /// The bytes of hex digits, big-endian; an odd digit count reads as if led by a 0 where padOdd is set, and
        /// gives null where not (hexBinary); text that is not hex gives null.
        /// </summary>
        internal static byte[] ParseHex(string text, bool padOdd)
        {
            if (text == null)
            {
                return null;
            }
            string digits = text.Trim();
            if (digits.Length % 2 != 0 && padOdd)
            {
                digits = "0" + digits;
            }
            if (digits.Length % 2 != 0 || !digits.All(Uri.IsHexDigit))
            {
                return null;
            }
            byte[] bytes = new byte[digits.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = byte.Parse(digits.Substring(2 * i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }
            return bytes;
        }

        /// <summary>The hex digits as written.</summary>
        public override string ToString()
        {
            return text;
        }
    }

    [OdxElement("ECU-MEM")]
    public class VEcuMem : VQualified
    {
    }

    [OdxElement("ECU-MEM-REF")]
    public class VEcuMemLink : VOdxlink
    {
        /// <summary>True when the ODX-LINK resolves to an ECU-MEM.</summary>
        public bool HasEcuMem()
        {
            return GetEcuMem() != null;
        }

        public VEcuMem GetEcuMem()
        {
            return Target<VEcuMem>();
        }
    }

    [OdxElement("ECU-MEM-CONNECTOR")]
    public class VEcuMemConnector : VQualified
    {
        public bool HasEcuMemRef()
        {
            return Has("ECU-MEM-REF");
        }

        public VEcuMemLink GetEcuMemRef()
        {
            return Get<VEcuMemLink>("ECU-MEM-REF");
        }

        /// <summary>The layers that the LAYER-REFs resolve to.</summary>
        internal IEnumerable<VHierarchyElement> GetLayers()
        {
            return Items<VHierarchyElementLink>("LAYER-REFS").Select(layerRef => layerRef.GetHierarchyElement())
                .Where(layer => layer != null);
        }
    }

    [OdxElement("PHYS-MEM")]
    public class VPhysMem : VQualified
    {
        /// <summary>The PHYS-SEGMENTs; an empty collection when there are none.</summary>
        public VPhysSegmentCollection PhysSegmentCollection()
        {
            return new VPhysSegmentCollection(Items<VPhysSegment>("PHYS-SEGMENTS"));
        }
    }

    [OdxElement("PHYS-SEGMENT")]
    public class VPhysSegment : VQualified
    {
        public bool HasStartAddress()
        {
            return Has("START-ADDRESS");
        }

        public VByteStream GetStartAddress()
        {
            return VByteStream.Of(Text("START-ADDRESS"));
        }
    }

    [OdxElement("PHYS-SEGMENT", "ADDRDEF-PHYS-SEGMENT")]
    public class VAddrdefPhysSegment : VPhysSegment
    {
        public bool HasEndAddress()
        {
            return Has("END-ADDRESS");
        }

        public VByteStream GetEndAddress()
        {
            return VByteStream.Of(Text("END-ADDRESS"));
        }
    }

    [OdxElement("PHYS-SEGMENT", "SIZEDEF-PHYS-SEGMENT")]
    public class VSizedefPhysSegment : VPhysSegment
    {
        /// <summary>The SIZE in bytes; 0 when absent or not a number.</summary>
        public uint GetSize()
        {
            return UInt("SIZE");
        }
    }

    public class VPhysSegmentCollection : VCollection<VPhysSegment>
    {
        internal VPhysSegmentCollection(IEnumerable<VPhysSegment> items) : base(items)
        {
        }
    }

    [OdxElement("DATABLOCK")]
    public class VDatablock : VQualified
    {
        public bool HasFlashdataRef()
        {
            return Has("FLASHDATA-REF");
        }

        public VFlashdataLink GetFlashdataRef()
        {
            return Get<VFlashdataLink>("FLASHDATA-REF");
        }

        public bool HasFilterCollection()
        {
            return Has("FILTERS");
        }

        public VFilterCollection FilterCollection()
        {
            return new VFilterCollection(Items<VFilter>("FILTERS"));
        }

        public bool HasSegmentCollection()
        {
            return Has("SEGMENTS");
        }

        public VSegmentCollection SegmentCollection()
        {
            return new VSegmentCollection(Items<VSegment>("SEGMENTS"));
        }
    }

    [OdxElement("DATABLOCK-REF")]
    public class VDatablockLink : VOdxlink
    {
        /// <summary>True when the ODX-LINK resolves to a DATABLOCK.</summary>
        public bool HasDatablock()
        {
            return GetDatablock() != null;
        }

        public VDatablock GetDatablock()
        {
            return Target<VDatablock>();
        }
    }

    public class VDatablockLinkCollection : VCollection<VDatablockLink>
    {
        internal VDatablockLinkCollection(IEnumerable<VDatablockLink> items) : base(items)
        {
        }
    }

    /// <summary>
    /// An element with a source address range: SOURCE-START-ADDRESS, and SOURCE-END-ADDRESS or UNCOMPRESSED-SIZE
    /// (SEGMENT, CHECKSUM).
    /// </summary>
    public class VSourceRangeElement : VQualified
    {
        public bool HasSourceStartAddress()
        {
            return Has("SOURCE-START-ADDRESS");
        }

        public VByteStream GetSourceStartAddress()
        {
            return VByteStream.Of(Text("SOURCE-START-ADDRESS"));
        }

        public bool HasSourceEndAddress()
        {
            return Has("SOURCE-END-ADDRESS");
        }

        public VByteStream GetSourceEndAddress()
        {
            return VByteStream.Of(Text("SOURCE-END-ADDRESS"));
        }

        public bool HasUncompressedSize()
        {
            return Has("UNCOMPRESSED-SIZE");
        }

        /// <summary>The UNCOMPRESSED-SIZE in bytes; 0 when absent or not a number.</summary>
        public uint GetUncompressedSize()
        {
            return UInt("UNCOMPRESSED-SIZE");
        }
    }

    [OdxElement("SEGMENT")]
    public class VSegment : VSourceRangeElement
    {
    }

    public class VSegmentCollection : VCollection<VSegment>
    {
        internal VSegmentCollection(IEnumerable<VSegment> items) : base(items)
        {
        }
    }

    [OdxElement("FILTER")]
    public class VFilter : VOdxElement
    {
        public bool HasFilterStart()
        {
            return Has("FILTER-START");
        }

        public VByteStream GetFilterStart()
        {
            return VByteStream.Of(Text("FILTER-START"));
        }
    }

    [OdxElement("FILTER", "ADDRDEF-FILTER")]
    public class VAddrdefFilter : VFilter
    {
        public bool HasFilterEnd()
        {
            return Has("FILTER-END");
        }

        public VByteStream GetFilterEnd()
        {
            return VByteStream.Of(Text("FILTER-END"));
        }
    }

    [OdxElement("FILTER", "SIZEDEF-FILTER")]
    public class VSizedefFilter : VFilter
    {
        /// <summary>The FILTER-SIZE in bytes; 0 when absent or not a number.</summary>
        public uint GetFilterSize()
        {
            return UInt("FILTER-SIZE");
        }
    }

    public class VFilterCollection : VCollection<VFilter>
    {
        internal VFilterCollection(IEnumerable<VFilter> items) : base(items)
        {
        }
    }

    [OdxElement("CHECKSUM")]
    public class VChecksum : VSourceRangeElement
    {
    }

    [OdxElement("CHECKSUM-RESULT")]
    public class VChecksumResult : VSessionSubElem
    {
    }

    [OdxElement("FW-CHECKSUM")]
    public class VFwChecksum : VSessionSubElem
    {
    }

    [OdxElement("FW-SIGNATURE")]
    public class VFwSignature : VSessionSubElem
    {
    }

    [OdxElement("SECURITY-METHOD")]
    public class VSecurityMethod : VSessionSubElem
    {
    }

    [OdxElement("VALIDITY-FOR")]
    public class VValidityFor : VSessionSubElem
    {
    }

    [OdxElement("ENCRYPT-COMPRESS-METHOD")]
    public class VEncryptCompressMethod : VOdxElement
    {
        public enum VEncryptCompressMethodType
        {
            UNKNOWN,
            A_UINT32,
            UINT32 = A_UINT32,
            A_BYTEFIELD,
            BYTEFIELD = A_BYTEFIELD
        }

        public string GetBaseMember()
        {
            return BaseMember();
        }

        /// <summary>The TYPE attribute (hides object.GetType()).</summary>
        public new VEncryptCompressMethodType GetType()
        {
            switch (Attr("TYPE"))
            {
                case "A_UINT32":
                    return VEncryptCompressMethodType.A_UINT32;
                case "A_BYTEFIELD":
                    return VEncryptCompressMethodType.A_BYTEFIELD;
                default:
                    return VEncryptCompressMethodType.UNKNOWN;
            }
        }
    }

    [OdxElement("SESSION")]
    public class VSession : VQualified
    {
        public VDatablockLinkCollection DatablockLinkCollection()
        {
            return new VDatablockLinkCollection(Items<VDatablockLink>("DATABLOCK-REFS"));
        }
    }

    [OdxElement("SESSION-DESC")]
    public class VSessionDesc : VQualified
    {
        public bool HasDiagCommSnref()
        {
            return Has("DIAG-COMM-SNREF");
        }

        public VDiagCommSnref GetDiagCommSnref()
        {
            return Get<VDiagCommSnref>("DIAG-COMM-SNREF");
        }

        /// <summary>The FLASH-CLASS-REFs; an empty list when there are none.</summary>
        public List<VFlashClassLink> FlashClassLinkCollection()
        {
            return Items<VFlashClassLink>("FLASH-CLASS-REFS");
        }
    }

    [OdxElement("FLASHDATA", "INTERN-FLASHDATA")]
    [OdxElement("FLASHDATA", "EXTERN-FLASHDATA")]
    [OdxTag(VOdxTagEnum.FLASHDATA)]
    public class VFlashdata : VQualified
    {
        public VDataformat GetDataformat()
        {
            return Get<VDataformat>("DATAFORMAT");
        }
    }

    [OdxElement("FLASHDATA-REF")]
    public class VFlashdataLink : VOdxlink
    {
        /// <summary>True when the ODX-LINK resolves to an INTERN- or EXTERN-FLASHDATA.</summary>
        public bool HasFlashdata()
        {
            return GetFlashdata() != null;
        }

        public VFlashdata GetFlashdata()
        {
            return Target<VFlashdata>();
        }
    }

    [OdxElement("DATAFORMAT")]
    public class VDataformat : VOdxElement
    {
        public enum VDataformatSelection
        {
            UNKNOWN,
            INTEL_HEX,
            MOTOROLA_S,
            BINARY,
            USER_DEFINED
        }

        /// <summary>The SELECTION attribute.</summary>
        public VDataformatSelection GetSelection()
        {
            switch (Attr("SELECTION"))
            {
                case "INTEL-HEX":
                    return VDataformatSelection.INTEL_HEX;
                case "MOTOROLA-S":
                    return VDataformatSelection.MOTOROLA_S;
                case "BINARY":
                    return VDataformatSelection.BINARY;
                case "USER-DEFINED":
                    return VDataformatSelection.USER_DEFINED;
                default:
                    return VDataformatSelection.UNKNOWN;
            }
        }
    }

    [OdxElement("DATAFILE")]
    public class VDatafile : VOdxElement
    {
        public bool IsLateboundDatafile()
        {
            return Bool("LATEBOUND-DATAFILE", false);
        }

        public string GetBaseMember()
        {
            return BaseMember();
        }
    }

    [OdxElement("IDENT-DESC")]
    public class VIdentDesc : VOdxElement
    {
        public bool HasDiagCommSnref()
        {
            return Has("DIAG-COMM-SNREF");
        }

        public VDiagCommSnref GetDiagCommSnref()
        {
            return Get<VDiagCommSnref>("DIAG-COMM-SNREF");
        }

        public VIdentIfLink GetIdentIfSnref()
        {
            return Get<VIdentIfLink>("IDENT-IF-SNREF");
        }

        public bool HasOutParamIfSnref()
        {
            return Has("OUT-PARAM-IF-SNREF");
        }

        public VOutParamIfLink GetOutParamIfSnref()
        {
            return Get<VOutParamIfLink>("OUT-PARAM-IF-SNREF");
        }
    }

    [OdxElement("IDENT-IF-SNREF")]
    public class VIdentIfLink : VOdxlink
    {
        private IIdentIf identIf;

        /// <summary>
        /// Resolves the SHORT-NAME among the OWN-IDENTs and EXPECTED-IDENTs of the ECU-MEM and keeps the
        /// result for GetIdentif().
        /// </summary>
        public bool HasIdentif(VEcuMem ecuMem)
        {
            identIf = ecuMem != null && IsSnref()
                ? Target<VQualified>(ecuMem.Descendants().Where(element => element is IIdentIf)) as IIdentIf
                : null;
            return identIf != null;
        }

        /// <summary>The IDENT found by the last HasIdentif(), or null.</summary>
        public IIdentIf GetIdentif()
        {
            return identIf;
        }
    }

    /// <summary>What an IDENT-IF-SNREF names: an OWN-IDENT or an EXPECTED-IDENT.</summary>
    public interface IIdentIf
    {
        bool IsOwnIdent();

        bool IsExpectedIdent();

        VOwnIdent GetAsOwnIdent();

        VExpectedIdent GetAsExpectedIdent();
    }

    [OdxElement("OWN-IDENT")]
    public class VOwnIdent : VQualified, IIdentIf
    {
        public bool HasIdentValue()
        {
            return Has("IDENT-VALUE");
        }

        public VIdentValue GetIdentValue()
        {
            return Get<VIdentValue>("IDENT-VALUE");
        }

        public bool IsOwnIdent()
        {
            return true;
        }

        public bool IsExpectedIdent()
        {
            return false;
        }

        public VOwnIdent GetAsOwnIdent()
        {
            return this;
        }

        public VExpectedIdent GetAsExpectedIdent()
        {
            return null;
        }
    }

    [OdxElement("EXPECTED-IDENT")]
    public class VExpectedIdent : VQualified, IIdentIf
    {
        /// <summary>The IDENT-VALUEs; an empty collection when there are none.</summary>
        public VIdentValueCollection IdentValueCollection()
        {
            return new VIdentValueCollection(Items<VIdentValue>("IDENT-VALUES"));
        }

        public bool IsOwnIdent()
        {
            return false;
        }

        public bool IsExpectedIdent()
        {
            return true;
        }

        public VOwnIdent GetAsOwnIdent()
        {
            return null;
        }

        public VExpectedIdent GetAsExpectedIdent()
        {
            return this;
        }
    }

    [OdxElement("IDENT-VALUE")]
    public class VIdentValue : VOdxElement
    {
        public enum VIdentValueType
        {
            UNKNOWN,
            A_ASCIISTRING,
            ASCII = A_ASCIISTRING,
            A_BYTEFIELD,
            BYTEFIELD = A_BYTEFIELD,
            A_UINT32,
            /// <summary>The unsigned number kind, checked as UINT32 content (Asam075).</summary>
            RAW = A_UINT32
        }

        public string GetBaseMember()
        {
            return BaseMember();
        }

        /// <summary>The TYPE attribute (hides object.GetType()).</summary>
        public new VIdentValueType GetType()
        {
            switch (Attr("TYPE"))
            {
                case "A_ASCIISTRING":
                    return VIdentValueType.A_ASCIISTRING;
                case "A_BYTEFIELD":
                    return VIdentValueType.A_BYTEFIELD;
                case "A_UINT32":
                    return VIdentValueType.A_UINT32;
                default:
                    return VIdentValueType.UNKNOWN;
            }
        }
    }

    public class VIdentValueCollection : List<VIdentValue>
    {
        internal VIdentValueCollection(IEnumerable<VIdentValue> items) : base(items)
        {
        }
    }

    [OdxElement("FLASH-CLASS")]
    public class VFlashClass : VQualified
    {
    }

    [OdxElement("FLASH-CLASS-REF")]
    public class VFlashClassLink : VOdxlink
    {
        /// <summary>True when the ODX-LINK resolves to a FLASH-CLASS.</summary>
        public bool HasFlashClass()
        {
            return GetFlashClass() != null;
        }

        public VFlashClass GetFlashClass()
        {
            return Target<VFlashClass>();
        }
    }

    [OdxElement("FUNCT-CLASS")]
    public class VFunctClass : VQualified
    {
    }

    [OdxElement("FUNCT-CLASS-REF")]
    public class VFunctClassLink : VOdxlink
    {
        /// <summary>True when the ODX-LINK resolves to a FUNCT-CLASS.</summary>
        public bool HasFunctClass()
        {
            return GetFunctClass() != null;
        }

        public VFunctClass GetFunctClass()
        {
            return Target<VFunctClass>();
        }
    }

    [OdxElement("ACCESS-LEVEL")]
    public class VAccessLevel : VQualified
    {
        public bool HasDiagCommSnref()
        {
            return Has("DIAG-COMM-SNREF");
        }

        public VDiagCommSnref GetDiagCommSnref()
        {
            return Get<VDiagCommSnref>("DIAG-COMM-SNREF");
        }
    }
}
