/*
 * Builds ODX 2.0.1 FLASH documents as strings and runs them through Odx.Check, then compares the
 * texts that Odx.Details returns for one rule id against the expected messages. Flash is the outer
 * wrapper. Datablock, Session and PhysMem each wrap their content in it, and PhysSegment, Filter
 * and Segment build the fragments placed inside. CheckIdentDesc also hands Odx.Check a second
 * document made by Odx.BaseVariant, so that IDENT-DESC links can be followed into a diagnostic
 * layer. Most facts pair a case that must be reported with a variant, differing in one value, that
 * must yield no text for that rule.
 */
using System.Collections.Generic;

using Vector.ODX201Rules;

using Xunit;

namespace Vector.ODX201AsamRuleSet.Tests
{
    public class FlashTests
    {
        /// <summary>A FLASH document "FL" with ECU-MEM "M1" holding the given content, then the given ECU-MEM-CONNECTORS.</summary>
        private static string Flash(string ecuMem, string connectors = "")
        {
            // The ECU-MEM content goes right after the SHORT-NAME of ECU-MEM "M1". The connectors
            // text is placed after ECU-MEMS closes, as a sibling inside FLASH. With the default
            // empty arguments, M1 holds only its SHORT-NAME and no connector block is written.
            return "<ODX " + Odx.Xsi + " MODEL-VERSION=\"2.0.1\"><FLASH ID=\"FL\"><SHORT-NAME>FL</SHORT-NAME><ECU-MEMS><ECU-MEM ID=\"M1\">"
                   + "<SHORT-NAME>M1</SHORT-NAME>" + ecuMem + "</ECU-MEM></ECU-MEMS>" + connectors + "</FLASH></ODX>";
        }

        /// <summary>A FLASH document whose MEM holds DATABLOCK "DB1" with the given content and the given FLASHDATAS content.</summary>
        private static string Datablock(string content, string flashdatas = "")
        {
            // FLASHDATAS is always written after DATABLOCKS, even when flashdatas is empty. Tests
            // that need a FLASHDATA-REF target, such as Asam078, pass one in here.
            return Flash("<MEM><DATABLOCKS><DATABLOCK ID=\"DB1\"><SHORT-NAME>DB1</SHORT-NAME>" + content + "</DATABLOCK></DATABLOCKS>"
                         + "<FLASHDATAS>" + flashdatas + "</FLASHDATAS></MEM>");
        }

        /// <summary>A FLASH document whose MEM holds SESSION "S1" with the given content, and DATABLOCK "DB1".</summary>
        private static string Session(string content)
        {
            // DATABLOCK "DB1" is always present next to the session, so that DATABLOCK-REFs to
            // "DB1" in the session content have a target in the same document.
            return Flash("<MEM><SESSIONS><SESSION ID=\"S1\"><SHORT-NAME>S1</SHORT-NAME>" + content + "</SESSION></SESSIONS>"
                         + "<DATABLOCKS><DATABLOCK ID=\"DB1\"><SHORT-NAME>DB1</SHORT-NAME></DATABLOCK></DATABLOCKS></MEM>");
        }

        /// <summary>A PHYS-MEM "PM1" with the given PHYS-SEGMENTs.</summary>
        private static string PhysMem(string segments)
        {
            // Here ECU-MEM holds a PHYS-MEM instead of a MEM, because the Asam071, Asam082 and
            // Asam083 rules look at PHYS-SEGMENTs.
            return Flash("<PHYS-MEM ID=\"PM1\"><SHORT-NAME>PM1</SHORT-NAME><PHYS-SEGMENTS>" + segments + "</PHYS-SEGMENTS></PHYS-MEM>");
        }

        /// <summary>
        /// type is only the prefix of the xsi:type, so "SIZEDEF" gives "SIZEDEF-PHYS-SEGMENT".
        /// Every segment is named "PS", which is why the overlap messages in Asam083 tell segments
        /// apart by their address ranges.
        /// </summary>
        private static string PhysSegment(string type, string content)
        {
            return "<PHYS-SEGMENT xsi:type=\"" + type + "-PHYS-SEGMENT\"><SHORT-NAME>PS</SHORT-NAME>" + content + "</PHYS-SEGMENT>";
        }

        /// <summary>
        /// Only type "ADDRDEF" writes FILTER-END. Any other type writes FILTER-SIZE, so
        /// Filter("SIZEDEF", "1F00", "512") gives FILTER-START 1F00 and FILTER-SIZE 512.
        /// </summary>
        private static string Filter(string type, string start, string endOrSize)
        {
            return "<FILTER xsi:type=\"" + type + "-FILTER\"><FILTER-START>" + start + "</FILTER-START>"
                   + (type == "ADDRDEF" ? "<FILTER-END>" + endOrSize + "</FILTER-END>" : "<FILTER-SIZE>" + endOrSize + "</FILTER-SIZE>") + "</FILTER>";
        }

        /// <summary>
        /// name serves as both ID and SHORT-NAME. The addresses are copied as written, so their
        /// digit count shows up unchanged in the messages.
        /// </summary>
        private static string Segment(string name, string start, string end)
        {
            return "<SEGMENT ID=\"" + name + "\"><SHORT-NAME>" + name + "</SHORT-NAME><SOURCE-START-ADDRESS>" + start + "</SOURCE-START-ADDRESS>"
                   + "<SOURCE-END-ADDRESS>" + end + "</SOURCE-END-ADDRESS></SEGMENT>";
        }

        /// <summary>
        /// Checks a FLASH document whose ECU-MEM-CONNECTOR "EMC" (to ECU-MEM "M1" and BASE-VARIANT "BV") holds one IDENT-DESC
        /// naming DIAG-COMM dc, IDENT ident and OUT-PARAM-IF opIf, with a container whose BV has DIAG-SERVICE "ReadSw"
        /// (POS-RESPONSE "PR1" with VALUE "SwVer" of DOP dop, "PR2" with the given PARAMS), SINGLE-ECU-JOB "Job1" with
        /// OUTPUT-PARAM "Out", DATA-OBJECT-PROP "DOP1" (A_ASCIISTRING) and STRUCTURE "ST1".
        /// </summary>
        private static IList<Issue> CheckIdentDesc(string dc, string opIf, string ecuMem = "", string ident = "SwVer", string dop = "DOP1", string pr2 = "")
        {
            // The three names go unescaped into attribute values. A caller can therefore pass text
            // holding a quote to add another attribute, as Asam070 does to turn the
            // OUT-PARAM-IF-SNREF into an ODX-LINK form.
            string identDesc = "<IDENT-DESCS><IDENT-DESC><DIAG-COMM-SNREF SHORT-NAME=\"" + dc + "\"/><IDENT-IF-SNREF SHORT-NAME=\"" + ident
                               + "\"/><OUT-PARAM-IF-SNREF SHORT-NAME=\"" + opIf + "\"/></IDENT-DESC></IDENT-DESCS>";
            // The LAYER-REF to "BV" with DOCREF "DLC" is the only link from the connector to the
            // diagnostic layer held in the second document. The IDENT-DESC comes before
            // ECU-MEM-REF and LAYER-REFS inside the connector.
            string connector = "<ECU-MEM-CONNECTORS><ECU-MEM-CONNECTOR ID=\"EMC\"><SHORT-NAME>EMC</SHORT-NAME>" + identDesc
                               + "<ECU-MEM-REF ID-REF=\"M1\"/><LAYER-REFS><LAYER-REF ID-REF=\"BV\" DOCREF=\"DLC\" DOCTYPE=\"CONTAINER\"/></LAYER-REFS>"
                               + "</ECU-MEM-CONNECTOR></ECU-MEM-CONNECTORS>";
            // DOP1 has A_ASCIISTRING as both coded and physical type. ST1 is a STRUCTURE with
            // empty PARAMS, which serves as a DOP-BASE that is not a DATA-OBJECT-PROP. The dop
            // argument is written into both the job's DOP-BASE-REF and PR1's DOP-REF, so dop:
            // "ST1" changes both paths at once. PR2 holds no params unless pr2 is given.
            string bv = "<DIAG-DATA-DICTIONARY-SPEC><DATA-OBJECT-PROPS><DATA-OBJECT-PROP ID=\"DOP1\"><SHORT-NAME>DOP1</SHORT-NAME>"
                        + "<COMPU-METHOD><CATEGORY>IDENTICAL</CATEGORY></COMPU-METHOD><DIAG-CODED-TYPE xsi:type=\"STANDARD-LENGTH-TYPE\""
                        + " BASE-DATA-TYPE=\"A_ASCIISTRING\"><BIT-LENGTH>32</BIT-LENGTH></DIAG-CODED-TYPE><PHYSICAL-TYPE BASE-DATA-TYPE=\"A_ASCIISTRING\"/>"
                        + "</DATA-OBJECT-PROP></DATA-OBJECT-PROPS><STRUCTURES><STRUCTURE ID=\"ST1\"><SHORT-NAME>ST1</SHORT-NAME><PARAMS/></STRUCTURE>"
                        + "</STRUCTURES></DIAG-DATA-DICTIONARY-SPEC><DIAG-COMMS><DIAG-SERVICE ID=\"DS1\"><SHORT-NAME>ReadSw</SHORT-NAME>"
                        + "<REQUEST-REF ID-REF=\"RQ1\"/><POS-RESPONSE-REFS><POS-RESPONSE-REF ID-REF=\"PR1\"/><POS-RESPONSE-REF ID-REF=\"PR2\"/>"
                        + "</POS-RESPONSE-REFS></DIAG-SERVICE><SINGLE-ECU-JOB ID=\"J1\"><SHORT-NAME>Job1</SHORT-NAME><OUTPUT-PARAMS>"
                        + "<OUTPUT-PARAM ID=\"OP1\"><SHORT-NAME>Out</SHORT-NAME><DOP-BASE-REF ID-REF=\"" + dop + "\"/></OUTPUT-PARAM></OUTPUT-PARAMS>"
                        + "</SINGLE-ECU-JOB></DIAG-COMMS><REQUESTS><REQUEST ID=\"RQ1\"><SHORT-NAME>RQ1</SHORT-NAME><PARAMS><PARAM xsi:type=\"CODED-CONST\">"
                        + "<SHORT-NAME>Sid</SHORT-NAME><BYTE-POSITION>0</BYTE-POSITION><CODED-VALUE>34</CODED-VALUE>" + Odx.Coded8
                        + "</PARAM></PARAMS>"
                        + "</REQUEST></REQUESTS><POS-RESPONSES><POS-RESPONSE ID=\"PR1\"><SHORT-NAME>PR1</SHORT-NAME><PARAMS><PARAM xsi:type=\"VALUE\">"
                        + "<SHORT-NAME>SwVer</SHORT-NAME><BYTE-POSITION>0</BYTE-POSITION><DOP-REF ID-REF=\"" + dop + "\"/></PARAM></PARAMS></POS-RESPONSE>"
                        + "<POS-RESPONSE ID=\"PR2\"><SHORT-NAME>PR2</SHORT-NAME><PARAMS>" + pr2 + "</PARAMS></POS-RESPONSE></POS-RESPONSES>";
            // The flash document and the base-variant document are checked together, so issues
            // that span both documents can be found.
            return Odx.Check(Flash(ecuMem, connector), Odx.BaseVariant(bv));
        }

        [Fact]
        public void Asam028()
        {
            // "ReadSw" has PR1 and PR2 as positive responses. "SwVer" exists only in PR1, so
            // exactly one message comes back, and it names PR2.
            Assert.Equal(new[] { "Referenced parameter 'SwVer' does not exist in the positive response 'PR2'" },
                         Odx.Details(CheckIdentDesc("ReadSw", "SwVer"), "Asam028"));
            // A parameter found in neither response gives one message per response, in the order
            // of the POS-RESPONSE-REFS.
            Assert.Equal(new[] { "Referenced parameter 'NoSuch' does not exist in the positive response 'PR1'",
                                 "Referenced parameter 'NoSuch' does not exist in the positive response 'PR2'" },
                         Odx.Details(CheckIdentDesc("ReadSw", "NoSuch"), "Asam028"));
            // When the DIAG-COMM is the job, the parameter is looked up among its OUTPUT-PARAMs.
            // That list holds only "Out", so "SwVer" is reported.
            Assert.Equal(new[] { "Referenced parameter 'SwVer' does not exist at the SINGLE-ECU-JOB 'Job1'" },
                         Odx.Details(CheckIdentDesc("Job1", "SwVer"), "Asam028"));
            string value = "<PARAM xsi:type=\"VALUE\"><SHORT-NAME>SwVer</SHORT-NAME><BYTE-POSITION>0</BYTE-POSITION><DOP-REF ID-REF=\"DOP1\"/></PARAM>";
            // With a "SwVer" VALUE param added to PR2, both responses hold the parameter and
            // nothing is reported.
            Assert.Empty(Odx.Details(CheckIdentDesc("ReadSw", "SwVer", pr2: value), "Asam028"));
            Assert.Empty(Odx.Details(CheckIdentDesc("Job1", "Out"), "Asam028"));
        }

        [Fact]
        public void Asam068()
        {
            // Passing dop: "ST1" points PR1's SwVer at the STRUCTURE, so the message names ST1 as
            // the referenced DOP-BASE.
            Assert.Equal(new[] { "Referenced parameter 'SwVer' refers a DOP-BASE element 'ST1' being not of type DATA-OBJECT-PROP" },
                         Odx.Details(CheckIdentDesc("ReadSw", "SwVer", dop: "ST1"), "Asam068"));
            // An unresolved parameter is still reported under Asam068, with a text that names no
            // DOP.
            Assert.Equal(new[] { "Referenced parameter 'NoSuch' does not refer to a DATA-OBJECT-PROP" },
                         Odx.Details(CheckIdentDesc("ReadSw", "NoSuch"), "Asam068"));
            // The same type check covers a job's OUTPUT-PARAM through its DOP-BASE-REF.
            Assert.Equal(new[] { "Referenced parameter 'Out' refers a DOP-BASE element 'ST1' being not of type DATA-OBJECT-PROP" },
                         Odx.Details(CheckIdentDesc("Job1", "Out", dop: "ST1"), "Asam068"));
            // With the default dop, DOP1 is a DATA-OBJECT-PROP, so the rule reports nothing.
            Assert.Empty(Odx.Details(CheckIdentDesc("ReadSw", "SwVer"), "Asam068"));
        }

        [Fact]
        public void Asam069()
        {
            // The first IDENT-VALUE is always A_UINT32, and the {0} slot sets the type of the
            // second one.
            string expected = "<EXPECTED-IDENTS><EXPECTED-IDENT ID=\"EI1\"><SHORT-NAME>EI1</SHORT-NAME><IDENT-VALUES>"
                              + "<IDENT-VALUE TYPE=\"A_UINT32\">1</IDENT-VALUE><IDENT-VALUE TYPE=\"{0}\">2</IDENT-VALUE></IDENT-VALUES>"
                              + "</EXPECTED-IDENT></EXPECTED-IDENTS>";
            // A_UINT32 next to A_ASCIISTRING makes the types differ, so one message names
            // EXPECTED-IDENT "EI1".
            Assert.Equal(new[] { "TYPE of all IDENT-VALUEs within EXPECTED-IDENT 'EI1' are not identical" },
                         Odx.Details(Odx.Check(Session(string.Format(expected, "A_ASCIISTRING"))), "Asam069"));
            // Both values are A_UINT32, so the types agree.
            Assert.Empty(Odx.Details(Odx.Check(Session(string.Format(expected, "A_UINT32"))), "Asam069"));
        }

        [Fact]
        public void Asam070()
        {
            // The OWN-IDENT is named "SwVer" to match the default IDENT-IF-SNREF of
            // CheckIdentDesc. This text is passed as the ecuMem argument, so it lands inside
            // ECU-MEM M1.
            string ownIdent = "<MEM><DATABLOCKS><DATABLOCK ID=\"DB1\"><SHORT-NAME>DB1</SHORT-NAME><OWN-IDENTS><OWN-IDENT ID=\"OI1\">"
                              + "<SHORT-NAME>SwVer</SHORT-NAME><IDENT-VALUE TYPE=\"{0}\">5</IDENT-VALUE></OWN-IDENT></OWN-IDENTS></DATABLOCK></DATABLOCKS></MEM>";
            // The IDENT-VALUE type A_UINT32 differs from DOP1's PHYSICAL-TYPE A_ASCIISTRING, which
            // is reached through ReadSw, PR1 and SwVer.
            Assert.Equal(new[] { "IDENT's 'SwVer' IDENT-VALUE/TYPEs and DOP's DOP1' PHYSICAL-TYPE/BASE-DATA-TYPE at IDENT-DESC do not match" },
                         Odx.Details(CheckIdentDesc("ReadSw", "SwVer", string.Format(ownIdent, "A_UINT32")), "Asam070"));
            // A_ASCIISTRING matches DOP1's physical type, so nothing is reported.
            Assert.Empty(Odx.Details(CheckIdentDesc("ReadSw", "SwVer", string.Format(ownIdent, "A_ASCIISTRING")), "Asam070"));
            // An OUT-PARAM-IF-SNREF in ODX-LINK form is skipped.
            Assert.Empty(Odx.Details(CheckIdentDesc("ReadSw", "SwVer\" ID-REF=\"OP1", string.Format(ownIdent, "A_UINT32")), "Asam070"));
        }

        [Fact]
        public void Asam070_ExpectedIdentAndUnresolvedParam()
        {
            // EXPECTED-IDENT "Exp" mixes A_ASCIISTRING and A_BYTEFIELD values. It is passed as
            // ecuMem, and ident "Exp" makes the IDENT-DESC name it.
            string expected = "<MEM><SESSIONS><SESSION ID=\"S1\"><SHORT-NAME>S1</SHORT-NAME><EXPECTED-IDENTS><EXPECTED-IDENT ID=\"EI1\">"
                              + "<SHORT-NAME>Exp</SHORT-NAME><IDENT-VALUES><IDENT-VALUE TYPE=\"A_ASCIISTRING\">a</IDENT-VALUE>"
                              + "<IDENT-VALUE TYPE=\"A_BYTEFIELD\">0A</IDENT-VALUE></IDENT-VALUES></EXPECTED-IDENT></EXPECTED-IDENTS></SESSION></SESSIONS></MEM>";
            // One value matches DOP1's A_ASCIISTRING, yet the A_BYTEFIELD value alone is enough
            // for the mismatch to be reported. Here the DOP is reached through Job1's OUTPUT-PARAM
            // "Out".
            Assert.Equal(new[] { "IDENT's 'Exp' IDENT-VALUE/TYPEs and DOP's DOP1' PHYSICAL-TYPE/BASE-DATA-TYPE at IDENT-DESC do not match" },
                         Odx.Details(CheckIdentDesc("Job1", "Out", expected, "Exp"), "Asam070"));
            // When the OUT-PARAM-IF cannot be resolved, Asam070 reports the same text as Asam068
            // instead of a type mismatch.
            Assert.Equal(new[] { "Referenced parameter 'NoSuch' does not refer to a DATA-OBJECT-PROP" },
                         Odx.Details(CheckIdentDesc("ReadSw", "NoSuch", expected, "Exp"), "Asam070"));
        }

        [Fact]
        public void Asam071()
        {
            // 0xF000 is above 0x0FFF, and both addresses keep the four digits they were written
            // with.
            Assert.Equal(new[] { "START-ADDRESS is 0xF000 while END-ADDRESS is 0x0FFF" },
                         Odx.Details(Odx.Check(PhysMem(PhysSegment("ADDRDEF", "<START-ADDRESS>F000</START-ADDRESS><END-ADDRESS>0FFF</END-ADDRESS>"))), "Asam071"));
            // An ADDRDEF-PHYS-SEGMENT without END-ADDRESS is reported on its own, with no
            // comparison made.
            Assert.Equal(new[] { "No END-ADDRESS defined." },
                         Odx.Details(Odx.Check(PhysMem(PhysSegment("ADDRDEF", "<START-ADDRESS>F000</START-ADDRESS>"))), "Asam071"));
            // The same two values with start below end pass.
            Assert.Empty(Odx.Details(Odx.Check(PhysMem(PhysSegment("ADDRDEF", "<START-ADDRESS>0FFF</START-ADDRESS><END-ADDRESS>F000</END-ADDRESS>"))), "Asam071"));
        }

        [Fact]
        public void Asam072()
        {
            // Only the start address varies. The end stays at 0x1FFF.
            string checksum = "<CHECKSUMS><CHECKSUM ID=\"CS1\"><SHORT-NAME>CS1</SHORT-NAME><SOURCE-START-ADDRESS>{0}</SOURCE-START-ADDRESS>"
                              + "<SOURCE-END-ADDRESS>1FFF</SOURCE-END-ADDRESS></CHECKSUM></CHECKSUMS>";
            // 0x2000 is one past the end address 0x1FFF, so the range is reported.
            Assert.Equal(new[] { "SOURCE-START-ADDRESS is 0x2000 while SOURCE-END-ADDRESS is 0x1FFF" },
                         Odx.Details(Odx.Check(Session(string.Format(checksum, "2000"))), "Asam072"));
            // 0x1000 up to 0x1FFF is a valid range.
            Assert.Empty(Odx.Details(Odx.Check(Session(string.Format(checksum, "1000"))), "Asam072"));
        }

        [Fact]
        public void Asam073()
        {
            // An ADDRDEF filter from 0x8000 to 0x7000 runs backwards.
            Assert.Equal(new[] { "FILTER-START is 0x8000 while FILTER-END is 0x7000" },
                         Odx.Details(Odx.Check(Datablock("<FILTERS>" + Filter("ADDRDEF", "8000", "7000") + "</FILTERS>")), "Asam073"));
            // The same values swapped pass.
            Assert.Empty(Odx.Details(Odx.Check(Datablock("<FILTERS>" + Filter("ADDRDEF", "7000", "8000") + "</FILTERS>")), "Asam073"));
        }

        [Fact]
        public void Asam074()
        {
            // Eight-digit addresses are echoed in the message with all their leading zeros.
            Assert.Equal(new[] { "SOURCE-START-ADDRESS is 0x00010000 while SOURCE-END-ADDRESS is 0x0000FFFF" },
                         Odx.Details(Odx.Check(Datablock("<SEGMENTS>" + Segment("S1", "00010000", "0000FFFF") + "</SEGMENTS>")), "Asam074"));
            // The swapped pair passes.
            Assert.Empty(Odx.Details(Odx.Check(Datablock("<SEGMENTS>" + Segment("S1", "0000FFFF", "00010000") + "</SEGMENTS>")), "Asam074"));
        }

        [Fact]
        public void Asam075()
        {
            string security = "<SECURITYS><SECURITY><SECURITY-METHOD TYPE=\"A_UINT32\">{0}</SECURITY-METHOD>"
                              + "<FW-CHECKSUM TYPE=\"A_BYTEFIELD\">{1}</FW-CHECKSUM></SECURITY></SECURITYS>";
            // "0x1234" fails as UINT32 while "1234" passes, so a hex prefix is not accepted.
            // "12G4" fails as BYTEFIELD because G is no hex digit. Both messages come from one
            // SECURITY, in element order.
            Assert.Equal(new[] { "Content '0x1234' of element SECURITY-METHOD is not of required type UINT32",
                                 "Content '12G4' of element FW-CHECKSUM is not of required type BYTEFIELD" },
                         Odx.Details(Odx.Check(Session(string.Format(security, "0x1234", "12G4"))), "Asam075"));
            // Decimal digits for UINT32 and hex digits for BYTEFIELD pass.
            Assert.Empty(Odx.Details(Odx.Check(Session(string.Format(security, "1234", "12F4"))), "Asam075"));
        }

        [Fact]
        public void Asam075_IdentValueAndEncryptCompressMethod()
        {
            string ownIdent = "<OWN-IDENTS><OWN-IDENT ID=\"OI1\"><SHORT-NAME>OI1</SHORT-NAME><IDENT-VALUE TYPE=\"A_UINT32\">{0}</IDENT-VALUE>"
                              + "</OWN-IDENT></OWN-IDENTS>";
            string flashdata = "<FLASHDATA xsi:type=\"INTERN-FLASHDATA\" ID=\"FD1\"><SHORT-NAME>FD1</SHORT-NAME><DATAFORMAT SELECTION=\"BINARY\"/>"
                               + "<ENCRYPT-COMPRESS-METHOD TYPE=\"A_BYTEFIELD\">{0}</ENCRYPT-COMPRESS-METHOD><DATA>00</DATA></FLASHDATA>";
            // "ABC" and "0ABC" are both hex, yet three digits fail and four pass, so a BYTEFIELD
            // needs an even digit count. "x1" is not a UINT32.
            Assert.Equal(new[] { "Content 'x1' of element IDENT-VALUE is not of required type UINT32",
                                 "Content 'ABC' of element ENCRYPT-COMPRESS-METHOD is not of required type BYTEFIELD" },
                         Odx.Details(Odx.Check(Datablock(string.Format(ownIdent, "x1"), string.Format(flashdata, "ABC"))), "Asam075"));
            // The IDENT-VALUE in OWN-IDENT and the ENCRYPT-COMPRESS-METHOD in FLASHDATA are
            // checked alongside the SECURITY fields.
            Assert.Empty(Odx.Details(Odx.Check(Datablock(string.Format(ownIdent, "1"), string.Format(flashdata, "0ABC"))), "Asam075"));
        }

        [Fact]
        public void Asam076()
        {
            // S1 covers [0x1000, 0x1FFF] and S2 covers [0x1800, 0x27FF], so they share 0x1800
            // through 0x1FFF.
            Assert.Equal(new[] { "SEGMENT 'S1' [0x1000, 0x1FFF] and SEGMENT 'S2' [0x1800, 0x27FF] are overlapping." },
                         Odx.Details(Odx.Check(Datablock("<SEGMENTS>" + Segment("S1", "1000", "1FFF") + Segment("S2", "1800", "27FF") + "</SEGMENTS>")), "Asam076"));
            // S2 starting at 0x2000, right after S1's end, does not overlap. End addresses
            // therefore count as inclusive.
            Assert.Empty(Odx.Details(Odx.Check(Datablock("<SEGMENTS>" + Segment("S1", "1000", "1FFF") + Segment("S2", "2000", "27FF") + "</SEGMENTS>")), "Asam076"));
        }

        [Fact]
        public void Asam077()
        {
            // FILTER-SIZE is decimal: 512 is 0x200, so the filter ends at 0x1F00 + 0x200 − 1 =
            // 0x20FF. It overlaps [0x1000, 0x1FFF] on 0x1F00 through 0x1FFF. The computed end is
            // printed with eight digits.
            Assert.Equal(new[] { "FILTER [0x1000, 0x1FFF] and FILTER [0x1F00, 0x000020FF] are overlapping." },
                         Odx.Details(Odx.Check(Datablock("<FILTERS>" + Filter("ADDRDEF", "1000", "1FFF") + Filter("SIZEDEF", "1F00", "512") + "</FILTERS>")), "Asam077"));
            // Starting at 0x2000, the sized filter covers [0x2000, 0x21FF], which only touches the
            // ADDRDEF filter.
            Assert.Empty(Odx.Details(Odx.Check(Datablock("<FILTERS>" + Filter("ADDRDEF", "1000", "1FFF") + Filter("SIZEDEF", "2000", "512") + "</FILTERS>")), "Asam077"));
        }

        [Fact]
        public void Asam078()
        {
            // The DATABLOCK points at this INTEL-HEX FLASHDATA through FLASHDATA-REF "FD1".
            string flashdata = "<FLASHDATA xsi:type=\"INTERN-FLASHDATA\" ID=\"FD1\"><SHORT-NAME>FD1</SHORT-NAME><DATAFORMAT SELECTION=\"INTEL-HEX\"/>"
                               + "<DATA>00</DATA></FLASHDATA>";
            // The {0} slot comes before the ADDRDEF filter [0x1000, 0x1FFF]. S1 spans [0x1F00,
            // 0x2100]. A SIZEDEF filter at 0x2000 with 4096 bytes covers [0x2000, 0x2FFF], which
            // joins the first filter into [0x1000, 0x2FFF] and holds S1.
            string block = "<FLASHDATA-REF ID-REF=\"FD1\"/><FILTERS>{0}" + Filter("ADDRDEF", "00001000", "00001FFF") + "</FILTERS><SEGMENTS>"
                           + Segment("S1", "00001F00", "00002100") + "</SEGMENTS>";
            // With only the ADDRDEF filter, S1 runs past 0x1FFF up to 0x2100, so it is reported.
            Assert.Equal(new[] { "SEGMENT 'S1' does not correspond to FILTERs in DATABLOCK" },
                         Odx.Details(Odx.Check(Datablock(string.Format(block, ""), flashdata)), "Asam078"));
            // A second filter, listed first so that the filters must be sorted, merges with the first and covers S1.
            Assert.Empty(Odx.Details(Odx.Check(Datablock(string.Format(block, Filter("SIZEDEF", "00002000", "4096")), flashdata)), "Asam078"));
            // A filter without FILTER-START is left out of the ranges.
            Assert.Equal(new[] { "SEGMENT 'S1' does not correspond to FILTERs in DATABLOCK" },
                         Odx.Details(Odx.Check(Datablock(string.Format(block, "<FILTER xsi:type=\"ADDRDEF-FILTER\"><FILTER-END>00000FFF</FILTER-END></FILTER>"),
                                                         flashdata)), "Asam078"));
        }

        [Fact]
        public void Asam079()
        {
            // A FILTER-SIZE of 0 is reported.
            Assert.Equal(new[] { "FILTER-SIZE '0' within SIZEDEF-FILTER is not greater than zero" },
                         Odx.Details(Odx.Check(Datablock("<FILTERS>" + Filter("SIZEDEF", "00001000", "0") + "</FILTERS>")), "Asam079"));
            // A size of 1 passes.
            Assert.Empty(Odx.Details(Odx.Check(Datablock("<FILTERS>" + Filter("SIZEDEF", "00001000", "1") + "</FILTERS>")), "Asam079"));
        }

        [Fact]
        public void Asam080()
        {
            // The {0} slot holds an optional UNCOMPRESSED-SIZE after the start address.
            string checksum = "<CHECKSUMS><CHECKSUM ID=\"CS1\"><SHORT-NAME>CS1</SHORT-NAME><SOURCE-START-ADDRESS>00001000</SOURCE-START-ADDRESS>"
                              + "{0}</CHECKSUM></CHECKSUMS>";
            // An explicit size of 0 in a CHECKSUM is reported.
            Assert.Equal(new[] { "UNCOMPRESSED-SIZE is 0" },
                         Odx.Details(Odx.Check(Session(string.Format(checksum, "<UNCOMPRESSED-SIZE>0</UNCOMPRESSED-SIZE>"))), "Asam080"));
            // With no UNCOMPRESSED-SIZE element, nothing is reported.
            Assert.Empty(Odx.Details(Odx.Check(Session(string.Format(checksum, ""))), "Asam080"));
        }

        [Fact]
        public void Asam081()
        {
            // Asam081 applies the same zero check to a SEGMENT inside a DATABLOCK.
            string segment = "<SEGMENTS><SEGMENT ID=\"S1\"><SHORT-NAME>S1</SHORT-NAME><SOURCE-START-ADDRESS>00001000</SOURCE-START-ADDRESS>"
                             + "<UNCOMPRESSED-SIZE>{0}</UNCOMPRESSED-SIZE></SEGMENT></SEGMENTS>";
            // A size of 0 is reported.
            Assert.Equal(new[] { "UNCOMPRESSED-SIZE is 0" }, Odx.Details(Odx.Check(Datablock(string.Format(segment, "0"))), "Asam081"));
            // A size of 16 passes.
            Assert.Empty(Odx.Details(Odx.Check(Datablock(string.Format(segment, "16"))), "Asam081"));
        }

        [Fact]
        public void Asam082()
        {
            // Only the SIZE of the SIZEDEF-PHYS-SEGMENT varies.
            string segment = "<START-ADDRESS>00001000</START-ADDRESS><SIZE>{0}</SIZE>";
            // SIZE 0 gives a message that echoes the value as written.
            Assert.Equal(new[] { "SIZE '0' within SIZEDEF-PHYS-SEGMENT is not greater than zero" },
                         Odx.Details(Odx.Check(PhysMem(PhysSegment("SIZEDEF", string.Format(segment, "0")))), "Asam082"));
            // SIZE 16 passes.
            Assert.Empty(Odx.Details(Odx.Check(PhysMem(PhysSegment("SIZEDEF", string.Format(segment, "16")))), "Asam082"));
        }

        [Fact]
        public void Asam083()
        {
            // The fixed ADDRDEF segment covers [0x00001000, 0x00001FFF].
            string addrdef = PhysSegment("ADDRDEF", "<START-ADDRESS>00001000</START-ADDRESS><END-ADDRESS>00001FFF</END-ADDRESS>");
            // SIZE 4096 is 0x1000 bytes.
            string sizedef = "<START-ADDRESS>{0}</START-ADDRESS><SIZE>4096</SIZE>";
            // From 0x1800, 4096 bytes end at 0x1800 + 0x1000 − 1 = 0x27FF, which overlaps the
            // fixed segment.
            Assert.Equal(new[] { "PHYS-SEGMENT [0x00001000, 0x00001FFF] and PHYS-SEGMENT [0x00001800, 0x000027FF] are overlapping." },
                         Odx.Details(Odx.Check(PhysMem(addrdef + PhysSegment("SIZEDEF", string.Format(sizedef, "00001800")))), "Asam083"));
            // From 0x2000, the range is [0x2000, 0x2FFF]. It only touches the fixed segment, so
            // nothing is reported.
            Assert.Empty(Odx.Details(Odx.Check(PhysMem(addrdef + PhysSegment("SIZEDEF", string.Format(sizedef, "00002000")))), "Asam083"));
        }

        [Fact]
        public void Asam084()
        {
            // The DATAFILE name holds a '*', and the {0} slot sets LATEBOUND-DATAFILE.
            string flashdata = "<FLASHDATA xsi:type=\"EXTERN-FLASHDATA\" ID=\"FD1\"><SHORT-NAME>FD1</SHORT-NAME><DATAFORMAT SELECTION=\"BINARY\"/>"
                               + "<DATAFILE LATEBOUND-DATAFILE=\"{0}\">app_*.hex</DATAFILE></FLASHDATA>";
            // With LATEBOUND-DATAFILE false, the wildcard name is reported, quoted in the message.
            Assert.Equal(new[] { "CONTENT is 'app_*.hex'" }, Odx.Details(Odx.Check(Datablock("", string.Format(flashdata, "false"))), "Asam084"));
            // With LATEBOUND-DATAFILE true, the same name passes.
            Assert.Empty(Odx.Details(Odx.Check(Datablock("", string.Format(flashdata, "true"))), "Asam084"));
        }

        [Fact]
        public void Asam092()
        {
            // FC1 is always named "Boot" and the {0} slot names FC2. The download SESSION-DESC
            // references both classes.
            string connector = "<ECU-MEM-CONNECTORS><ECU-MEM-CONNECTOR ID=\"EMC\"><SHORT-NAME>EMC</SHORT-NAME><FLASH-CLASSS>"
                               + "<FLASH-CLASS ID=\"FC1\"><SHORT-NAME>Boot</SHORT-NAME></FLASH-CLASS><FLASH-CLASS ID=\"FC2\"><SHORT-NAME>{0}</SHORT-NAME>"
                               + "</FLASH-CLASS></FLASH-CLASSS><SESSION-DESCS><SESSION-DESC DIRECTION=\"DOWNLOAD\"><SHORT-NAME>SD1</SHORT-NAME>"
                               + "<FLASH-CLASS-REFS><FLASH-CLASS-REF ID-REF=\"FC1\"/><FLASH-CLASS-REF ID-REF=\"FC2\"/></FLASH-CLASS-REFS>"
                               + "</SESSION-DESC></SESSION-DESCS><ECU-MEM-REF ID-REF=\"M1\"/></ECU-MEM-CONNECTOR></ECU-MEM-CONNECTORS>";
            // Two referenced classes that share the name "Boot" yield one message for SD1.
            Assert.Equal(new[] { "Multiple FLASH-CLASSes with same SHORT-NAME 'Boot' are referenced from SESSION-DESC 'SD1'." },
                         Odx.Details(Odx.Check(Flash("", string.Format(connector, "Boot"))), "Asam092"));
            // Distinct names pass.
            Assert.Empty(Odx.Details(Odx.Check(Flash("", string.Format(connector, "App"))), "Asam092"));
        }

        [Fact]
        public void Asam107()
        {
            // The first ref always targets DB1, and the {0} slot sets the second.
            string refs = "<DATABLOCK-REFS><DATABLOCK-REF ID-REF=\"DB1\"/><DATABLOCK-REF ID-REF=\"{0}\"/></DATABLOCK-REFS>";
            // Two refs to DB1 give one message, however many duplicates there are.
            Assert.Equal(new[] { "SESSION 'S1' references DATABLOCK 'DB1' at least twice." },
                         Odx.Details(Odx.Check(Session(string.Format(refs, "DB1"))), "Asam107"));
            // A second ref with a different target gives no duplicate, so Asam107 reports nothing.
            Assert.Empty(Odx.Details(Odx.Check(Session(string.Format(refs, "DB2"))), "Asam107"));
        }
    }
}
