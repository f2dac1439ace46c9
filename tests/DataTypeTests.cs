/*
 * Covers the data-type rules of the rule set with xUnit facts. Each fact builds DATA-OBJECT-PROPs,
 * DTC-DOPs, units or request parameters from small string builders, checks a document made from
 * them and asserts on the detail strings of one rule. DopDetails places DOPs straight into a
 * DIAG-DATA-DICTIONARY-SPEC, while ParamDetails adds a request whose PARAM refers to DOP "DOP".
 * Coded, Physical and Compu compose the typed parts of a DOP. Each fact sets at least one reported
 * case against a near copy, differing in one value, that must report nothing for that rule.
 */
using System.Collections.Generic;

using Vector.ODX201Rules;

using Xunit;

namespace Vector.ODX201AsamRuleSet.Tests
{
    /// <summary>
    /// Fact names match the rule IDs passed to the details helpers, and each fact reads only that
    /// rule's messages.
    /// </summary>
    public class DataTypeTests
    {
        /// <summary>A DATA-OBJECT-PROP with the given ID (also its SHORT-NAME) and content.</summary>
        private static string Dop(string id, string content)
        {
            // The content is inserted after SHORT-NAME exactly as given, so callers decide the
            // order of COMPU-METHOD, DIAG-CODED-TYPE, PHYSICAL-TYPE and UNIT-REF.
            return "<DATA-OBJECT-PROP ID=\"" + id + "\"><SHORT-NAME>" + id + "</SHORT-NAME>" + content + "</DATA-OBJECT-PROP>";
        }

        /// <summary>The issue details of one rule for a base variant holding these DATA-OBJECT-PROPs.</summary>
        private static List<string> DopDetails(string ruleId, params string[] dops)
        {
            // All DOPs go into a single DATA-OBJECT-PROPS. This lets a fact assert that none of
            // several DOPs triggers the rule, or count the reports across them as Asam009 does.
            return Odx.Details(Odx.Check(Odx.Spec("<DATA-OBJECT-PROPS>" + string.Concat(dops) + "</DATA-OBJECT-PROPS>")), ruleId);
        }

        private static string Coded(string kind, string baseDataType, string content = "", string attributes = "")
        {
            // kind becomes the xsi:type that selects the length type. The attributes text must
            // begin with a space because it follows the BASE-DATA-TYPE quote directly. It may
            // contain "{0}" for a later string.Format.
            return "<DIAG-CODED-TYPE xsi:type=\"" + kind + "\" BASE-DATA-TYPE=\"" + baseDataType + "\"" + attributes + ">" + content + "</DIAG-CODED-TYPE>";
        }

        private static string Physical(string baseDataType, string content = "", string attributes = "")
        {
            // The content carries child elements such as PRECISION, and the attributes text, such
            // as DISPLAY-RADIX, is appended with a leading space as in Coded.
            return "<PHYSICAL-TYPE BASE-DATA-TYPE=\"" + baseDataType + "\"" + attributes + ">" + content + "</PHYSICAL-TYPE>";
        }

        private static string Compu(string category)
        {
            // Emits a COMPU-METHOD holding only a CATEGORY, with no scales or text tables.
            return "<COMPU-METHOD><CATEGORY>" + category + "</CATEGORY></COMPU-METHOD>";
        }

        /// <summary>A base variant with one DOP "DOP" of that PHYSICAL-TYPE and a REQUEST holding the given PARAM.</summary>
        private static List<string> ParamDetails(string ruleId, string param, string physicalType)
        {
            // The coded side is always Odx.Coded8, and only the physical part varies. An empty
            // physicalType gives a DOP without any PHYSICAL-TYPE, which the second Asam116 case
            // uses.
            string dop = Dop("DOP", Odx.Coded8 + physicalType);
            string request = "<REQUESTS><REQUEST ID=\"RQ\"><SHORT-NAME>RQ</SHORT-NAME><PARAMS>" + param + "</PARAMS></REQUEST></REQUESTS>";
            return Odx.Details(Odx.Check(Odx.Spec("<DATA-OBJECT-PROPS>" + dop + "</DATA-OBJECT-PROPS>", request)), ruleId);
        }

        [Fact]
        public void Asam008()
        {
            // SYSPARAM is formatted in. TESTERID expects A_BYTEFIELD and TIMESTAMP expects
            // A_UINT32, so the mismatched A_UINT32 and A_ASCIISTRING are reported, while USERID
            // with A_BYTEFIELD passes.
            string system = "<PARAM xsi:type=\"SYSTEM\" SYSPARAM=\"{0}\"><SHORT-NAME>P</SHORT-NAME><BYTE-POSITION>0</BYTE-POSITION><DOP-REF ID-REF=\"DOP\"/></PARAM>";
            Assert.Contains("DATA-OBJECT-PROP/PHYSICAL-TYPE/@BASE-DATA-TYPE is A_UINT32, but A_BYTEFIELD was expected",
                            ParamDetails("Asam008", string.Format(system, "TESTERID"), Physical("A_UINT32")));
            Assert.Contains("DATA-OBJECT-PROP/PHYSICAL-TYPE/@BASE-DATA-TYPE is A_ASCIISTRING, but A_UINT32 was expected",
                            ParamDetails("Asam008", string.Format(system, "TIMESTAMP"), Physical("A_ASCIISTRING")));
            Assert.Empty(ParamDetails("Asam008", string.Format(system, "USERID"), Physical("A_BYTEFIELD")));
        }

        [Fact]
        public void Asam009()
        {
            string reserved = "<PARAM xsi:type=\"RESERVED\"><SHORT-NAME>R</SHORT-NAME><BYTE-POSITION>0</BYTE-POSITION><BIT-LENGTH>{0}</BIT-LENGTH></PARAM>";
            // A RESERVED PARAM with BIT-LENGTH 0 is reported, while 8 passes.
            Assert.Contains("BIT-LENGTH is 0", ParamDetails("Asam009", string.Format(reserved, 0), Physical("A_UINT32")));
            Assert.Empty(ParamDetails("Asam009", string.Format(reserved, 8), Physical("A_UINT32")));
            // The count of 2 shows that a zero BIT-LENGTH is reported once per DOP, for both a
            // STANDARD-LENGTH-TYPE and a LEADING-LENGTH-INFO-TYPE coded type.
            Assert.Equal(2, DopDetails("Asam009",
                                       Dop("D1", Coded("STANDARD-LENGTH-TYPE", "A_UINT32", "<BIT-LENGTH>0</BIT-LENGTH>")),
                                       Dop("D2", Coded("LEADING-LENGTH-INFO-TYPE", "A_ASCIISTRING", "<BIT-LENGTH>0</BIT-LENGTH>"))).Count);
        }

        [Fact]
        public void Asam011A()
        {
            // HEX display radix is reported for signed A_INT32. Unsigned with HEX and signed with
            // DEC, checked together in one base variant, both pass.
            Assert.Contains("PHYSICAL-TYPE is A_INT32", DopDetails("Asam011A", Dop("D", Physical("A_INT32", "", " DISPLAY-RADIX=\"HEX\""))));
            Assert.Empty(DopDetails("Asam011A", Dop("D", Physical("A_UINT32", "", " DISPLAY-RADIX=\"HEX\"")), Dop("E", Physical("A_INT32", "", " DISPLAY-RADIX=\"DEC\""))));
        }

        [Fact]
        public void Asam011B()
        {
            // PRECISION on an integer physical type is reported, while on A_FLOAT64 it passes.
            Assert.Contains("PHYSICAL-TYPE/PRECISION is set while PHYSICAL-TYPE/@BASE-DATA-TYPE is A_UINT32",
                            DopDetails("Asam011B", Dop("D", Physical("A_UINT32", "<PRECISION>2</PRECISION>"))));
            Assert.Empty(DopDetails("Asam011B", Dop("D", Physical("A_FLOAT64", "<PRECISION>2</PRECISION>"))));
        }

        [Fact]
        public void Asam012()
        {
            // MIN-LENGTH is fixed at 10. A MAX-LENGTH of 4 is lower and reported, while 10 equals
            // it and passes.
            string lengths = "<MAX-LENGTH>{0}</MAX-LENGTH><MIN-LENGTH>10</MIN-LENGTH>";
            Assert.Contains("DIAG-CODED-TYPE/MAX-LENGTH '4' is lower than DIAG-CODED-TYPE/MIN-LENGTH '10'",
                            DopDetails("Asam012", Dop("D", Coded("MIN-MAX-LENGTH-TYPE", "A_ASCIISTRING", string.Format(lengths, 4), " TERMINATION=\"ZERO\""))));
            Assert.Empty(DopDetails("Asam012", Dop("D", Coded("MIN-MAX-LENGTH-TYPE", "A_ASCIISTRING", string.Format(lengths, 10), " TERMINATION=\"ZERO\""))));
        }

        [Fact]
        public void Asam030()
        {
            // The document is built here rather than through Odx.Spec so that the dictionary
            // belongs to a MULTIPLE-ECU-JOB-SPEC.
            string job = "<ODX " + Odx.Xsi + " MODEL-VERSION=\"2.0.1\"><MULTIPLE-ECU-JOB-SPEC ID=\"MEJS\"><SHORT-NAME>MEJS</SHORT-NAME>"
                         + "<DIAG-DATA-DICTIONARY-SPEC><DATA-OBJECT-PROPS>{0}</DATA-OBJECT-PROPS></DIAG-DATA-DICTIONARY-SPEC></MULTIPLE-ECU-JOB-SPEC></ODX>";
            // The byte-order "{0}" survives the Coded call. The inner string.Format fills it with
            // "false" or "true" before the outer one places the DOP into the job.
            string dop = Dop("D", Coded("STANDARD-LENGTH-TYPE", "A_UINT32", "<BIT-LENGTH>8</BIT-LENGTH>", " IS-HIGHLOW-BYTE-ORDER=\"{0}\""));
            Assert.Contains("IS-HIGHLOW-BYTE-ORDER is set to False", Odx.Details(Odx.Check(string.Format(job, string.Format(dop, "false"))), "Asam030"));
            Assert.Empty(Odx.Details(Odx.Check(string.Format(job, string.Format(dop, "true"))), "Asam030"));
            // Outside a MULTIPLE-ECU-JOB-SPEC the same coded type is not reported.
            Assert.Empty(DopDetails("Asam030", string.Format(dop, "false")));
        }

        [Fact]
        public void Asam038()
        {
            string dtcDop = "<DTC-DOPS><DTC-DOP ID=\"DTCs\"><SHORT-NAME>DTCs</SHORT-NAME>" + Coded("STANDARD-LENGTH-TYPE", "A_UINT32", "<BIT-LENGTH>24</BIT-LENGTH>")
                            + "{0}" + Compu("IDENTICAL") + "<DTCS/></DTC-DOP></DTC-DOPS>";
            // Assert.Single requires exactly one Asam038 issue. Its details must match exactly,
            // and its XPath must end at the PHYSICAL-TYPE of the DTC-DOP selected by SHORT-NAME.
            Issue issue = Assert.Single(Odx.Check(Odx.Spec(string.Format(dtcDop, Physical("A_UNICODE2STRING")))), found => found.Id == "Asam038");
            Assert.Equal("DTC-DOP/PHYSICAL-TYPE/@BASE-DATA-TYPE is A_UNICODE2STRING", issue.Details);
            Assert.EndsWith("/DTC-DOP[SHORT-NAME='DTCs']/PHYSICAL-TYPE", issue.XPath);
            Assert.Empty(Odx.Details(Odx.Check(Odx.Spec(string.Format(dtcDop, Physical("A_UINT32")))), "Asam038"));
        }

        [Fact]
        public void Asam042()
        {
            // A 32-bit A_ASCIISTRING with IS-HIGHLOW-BYTE-ORDER false is reported, while true
            // passes.
            string coded = Coded("STANDARD-LENGTH-TYPE", "A_ASCIISTRING", "<BIT-LENGTH>32</BIT-LENGTH>", " IS-HIGHLOW-BYTE-ORDER=\"{0}\"");
            Assert.Contains("IS-HIGHLOW-BYTE-ORDER is set to false. This is not allowed for A_BYTEFIELD, A_ASCIISTRING or A_UTF8STRING with STANDARD-LENGTH-TYPE/MIN-MAX-LENGTH-TYPE",
                            DopDetails("Asam042", Dop("D", string.Format(coded, "false"))));
            Assert.Empty(DopDetails("Asam042", Dop("D", string.Format(coded, "true"))));
        }

        [Fact]
        public void Asam043()
        {
            string constr = "<INTERNAL-CONSTR><LOWER-LIMIT>A</LOWER-LIMIT><UPPER-LIMIT>Z</UPPER-LIMIT></INTERNAL-CONSTR>";
            // The same INTERNAL-CONSTR, with letters as limits, is reported on an A_ASCIISTRING
            // coded type but accepted on A_BYTEFIELD.
            Assert.Contains("DATA-OBJECT-PROP/DIAG-CODED-TYPE/@BASE-DATA-TYPE is A_ASCIISTRING",
                            DopDetails("Asam043", Dop("D", Coded("STANDARD-LENGTH-TYPE", "A_ASCIISTRING", "<BIT-LENGTH>8</BIT-LENGTH>") + constr)));
            Assert.Empty(DopDetails("Asam043", Dop("D", Coded("STANDARD-LENGTH-TYPE", "A_BYTEFIELD", "<BIT-LENGTH>8</BIT-LENGTH>") + constr)));
        }

        [Fact]
        public void Asam044()
        {
            // The MUX switches on DOP_Key. A MIN-MAX-LENGTH-TYPE key with END-OF-PDU termination
            // is reported, while Odx.Coded8 passes.
            string mux = "<MUXS><MUX ID=\"M1\"><SHORT-NAME>M1</SHORT-NAME><BYTE-POSITION>0</BYTE-POSITION><SWITCH-KEY><BYTE-POSITION>0</BYTE-POSITION>"
                         + "<DATA-OBJECT-PROP-REF ID-REF=\"DOP_Key\"/></SWITCH-KEY><CASES/></MUX></MUXS>";
            string key = "<DATA-OBJECT-PROPS>" + Dop("DOP_Key", "{0}") + "</DATA-OBJECT-PROPS>";
            string minMax = Coded("MIN-MAX-LENGTH-TYPE", "A_BYTEFIELD", "<MAX-LENGTH>2</MAX-LENGTH><MIN-LENGTH>1</MIN-LENGTH>", " TERMINATION=\"END-OF-PDU\"");
            Assert.Contains("SWITCH-KEY of a DATA-OBJECT-PROP is 'MIN-MAX-LENGTH-TYPE'", Odx.Details(Odx.Check(Odx.Spec(string.Format(key, minMax) + mux)), "Asam044"));
            Assert.Empty(Odx.Details(Odx.Check(Odx.Spec(string.Format(key, Odx.Coded8) + mux)), "Asam044"));
        }

        [Fact]
        public void Asam054()
        {
            string unit = "<UNIT-SPEC><UNITS><UNIT ID=\"km\"><SHORT-NAME>km</SHORT-NAME><DISPLAY-NAME>km</DISPLAY-NAME>{0}</UNIT></UNITS></UNIT-SPEC>";
            string dimension = "<PHYSICAL-DIMENSION-REF ID-REF=\"PD_length\"/>";
            // Assert.Equal pins the whole detail list. A missing offset alone gives one message,
            // and a missing dimension reference together with a missing factor gives one combined
            // message. A unit with factor, offset and dimension reports nothing.
            Assert.Equal(new[] { "OFFSET-SI-TO-UNIT is missing" },
                         Odx.Details(Odx.Check(Odx.Spec(string.Format(unit, "<FACTOR-SI-TO-UNIT>1000</FACTOR-SI-TO-UNIT>" + dimension))), "Asam054"));
            Assert.Equal(new[] { "PHYSICAL-DIMENSION-REF and FACTOR-SI-TO-UNIT is missing" },
                         Odx.Details(Odx.Check(Odx.Spec(string.Format(unit, "<OFFSET-SI-TO-UNIT>0</OFFSET-SI-TO-UNIT>"))), "Asam054"));
            Assert.Empty(Odx.Details(Odx.Check(Odx.Spec(string.Format(unit, "<FACTOR-SI-TO-UNIT>1000</FACTOR-SI-TO-UNIT><OFFSET-SI-TO-UNIT>0</OFFSET-SI-TO-UNIT>" + dimension))), "Asam054"));
        }

        [Fact]
        public void Asam059()
        {
            // With an IDENTICAL compu method the coded and physical base types must correspond, so
            // an A_UINT32 coded type with an A_FLOAT64 physical type is reported.
            Assert.Contains("DIAG-CODED-TYPE / BASE-DATA-TYPE is 'A_UINT32' but PHYSICAL-TYPE / BASE-DATA-TYPE is 'A_FLOAT64'",
                            DopDetails("Asam059", Dop("D", Compu("IDENTICAL") + Odx.Coded8 + Physical("A_FLOAT64"))));
            // A string is A_UNICODE2STRING on the physical side: A_ASCIISTRING is no ODX 2.0.1 PHYSICAL-TYPE data type.
            string ascii = Coded("STANDARD-LENGTH-TYPE", "A_ASCIISTRING", "<BIT-LENGTH>32</BIT-LENGTH>");
            Assert.Contains("DIAG-CODED-TYPE / BASE-DATA-TYPE is 'A_ASCIISTRING' but PHYSICAL-TYPE / BASE-DATA-TYPE is 'A_ASCIISTRING'",
                            DopDetails("Asam059", Dop("D", Compu("IDENTICAL") + ascii + Physical("A_ASCIISTRING"))));
            Assert.Empty(DopDetails("Asam059", Dop("D", Compu("IDENTICAL") + Odx.Coded8 + Physical("A_UINT32")),
                                    Dop("E", Compu("IDENTICAL") + ascii + Physical("A_UNICODE2STRING"))));
        }

        [Fact]
        public void Asam060()
        {
            string bytefield = Coded("STANDARD-LENGTH-TYPE", "A_BYTEFIELD", "<BIT-LENGTH>8</BIT-LENGTH>");
            // A LINEAR compu method over a byte field coded type with a string physical type
            // yields two details, coded side first. SCALE-LINEAR from the 8-bit coded type to
            // A_FLOAT64 passes.
            Assert.Equal(new[] { "DIAG-CODED-TYPE / BASE-DATA-TYPE is 'A_BYTEFIELD'", "PHYSICAL-TYPE / BASE-DATA-TYPE is 'A_UNICODE2STRING'" },
                         DopDetails("Asam060", Dop("D", Compu("LINEAR") + bytefield + Physical("A_UNICODE2STRING"))));
            Assert.Empty(DopDetails("Asam060", Dop("D", Compu("SCALE-LINEAR") + Odx.Coded8 + Physical("A_FLOAT64"))));
        }

        [Fact]
        public void Asam061()
        {
            // A TEXTTABLE compu method needs a string physical type. A_UINT32 is reported, while
            // A_UNICODE2STRING passes.
            Assert.Contains("PHYSICAL-TYPE / BASE-DATA-TYPE is 'A_UINT32'", DopDetails("Asam061", Dop("D", Compu("TEXTTABLE") + Odx.Coded8 + Physical("A_UINT32"))));
            Assert.Empty(DopDetails("Asam061", Dop("D", Compu("TEXTTABLE") + Odx.Coded8 + Physical("A_UNICODE2STRING"))));
        }

        [Fact]
        public void Asam112()
        {
            // Unit km_h with factor 3.6 is attached to DOP_Name through UNIT-REF. A string
            // physical type is reported as not numeric, while A_FLOAT32 passes.
            string unit = "<UNIT-SPEC><UNITS><UNIT ID=\"km_h\"><SHORT-NAME>km_h</SHORT-NAME><DISPLAY-NAME>km/h</DISPLAY-NAME>"
                          + "<FACTOR-SI-TO-UNIT>3.6</FACTOR-SI-TO-UNIT></UNIT></UNITS></UNIT-SPEC>";
            string dop = "<DATA-OBJECT-PROPS>" + Dop("DOP_Name", Compu("IDENTICAL") + Odx.Coded8 + "{0}<UNIT-REF ID-REF=\"km_h\"/>") + "</DATA-OBJECT-PROPS>";
            Assert.Contains("The BASE-DATA-TYPE of the DATA-OBJECT-PROP 'DOP_Name' is not numeric.",
                            Odx.Details(Odx.Check(Odx.Spec(string.Format(dop, Physical("A_UNICODE2STRING")) + unit)), "Asam112"));
            Assert.Empty(Odx.Details(Odx.Check(Odx.Spec(string.Format(dop, Physical("A_FLOAT32")) + unit)), "Asam112"));
        }

        [Fact]
        public void Asam114()
        {
            // MIN-MAX-LENGTH-TYPE and LEADING-LENGTH-INFO-TYPE are reported for integer coded
            // types. The same min-max layout passes for A_ASCIISTRING.
            string minMax = "<MAX-LENGTH>4</MAX-LENGTH><MIN-LENGTH>1</MIN-LENGTH>";
            Assert.Contains("Invalid LENGTH-TYPE 'MIN-MAX-LENGTH-TYPE' for numeric DIAG-CODED-TYPE's BASE-DATA-TYPE",
                            DopDetails("Asam114", Dop("D", Coded("MIN-MAX-LENGTH-TYPE", "A_UINT32", minMax, " TERMINATION=\"ZERO\""))));
            Assert.Contains("Invalid LENGTH-TYPE 'LEADING-LENGTH-INFO-TYPE' for numeric DIAG-CODED-TYPE's BASE-DATA-TYPE",
                            DopDetails("Asam114", Dop("D", Coded("LEADING-LENGTH-INFO-TYPE", "A_INT32", "<BIT-LENGTH>8</BIT-LENGTH>"))));
            Assert.Empty(DopDetails("Asam114", Dop("D", Coded("MIN-MAX-LENGTH-TYPE", "A_ASCIISTRING", minMax, " TERMINATION=\"ZERO\""))));
        }

        [Fact]
        public void Asam116()
        {
            // The LENGTH-KEY refers to DOP "DOP" from ParamDetails. Signed A_INT32 is reported,
            // and an empty physical type, which leaves no PHYSICAL-TYPE at all, is reported with a
            // separate message. A_UINT32 passes.
            string lengthKey = "<PARAM xsi:type=\"LENGTH-KEY\" ID=\"LK_ID\"><SHORT-NAME>LK</SHORT-NAME><BYTE-POSITION>0</BYTE-POSITION><DOP-REF ID-REF=\"DOP\"/></PARAM>";
            Assert.Contains("The PARAM 'LK' of Type LENGTH-KEY refer not a DOP with a PHYSICAL-TYPE/BASE-DATA-TYPE = A_UNIT32.",
                            ParamDetails("Asam116", lengthKey, Physical("A_INT32")));
            Assert.Contains("The PARAM 'LK' of Type LENGTH-KEY refer not a DOP with a PHYSICAL-TYPE.", ParamDetails("Asam116", lengthKey, ""));
            Assert.Empty(ParamDetails("Asam116", lengthKey, Physical("A_UINT32")));
        }
    }
}
