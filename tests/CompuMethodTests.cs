/*
 * Unit tests for a set of COMPU-METHOD, constraint and limit rules, each identified by its rule
 * id. Small string builders assemble the ODX XML piece by piece: Limits feeds Scale and Constr,
 * Scale and Compu build the content that Dop wraps into a DATA-OBJECT-PROP "D", and Param builds a
 * PARAM that points back at "D". Details places the DOPs, and optionally a REQUEST and extra
 * content, into one base variant and hands it to Odx.BaseVariant, Odx.Check and Odx.Details with
 * the rule id. Each fact compares that list of detail strings with the expected messages or
 * expects it to be empty.
 */
using System.Collections.Generic;

using Xunit;

namespace Vector.ODX201AsamRuleSet.Tests
{
    public class CompuMethodTests
    {
        /// <summary>
        /// A DATA-OBJECT-PROP "D" with the given COMPU-METHOD content, an 8-bit DIAG-CODED-TYPE and a PHYSICAL-TYPE of
        /// the given base types, and more content (INTERNAL-CONSTR).
        /// </summary>
        private static string Dop(string compu, string coded = "A_UINT32", string physical = "A_UINT32", string more = "")
        {
            // The DIAG-CODED-TYPE always has BIT-LENGTH 8, so an unsigned coded value can only
            // span 0 to 255. The default base type for both the coded and the physical side is
            // A_UINT32, and `more` goes after PHYSICAL-TYPE.
            return "<DATA-OBJECT-PROP ID=\"D\"><SHORT-NAME>D</SHORT-NAME><COMPU-METHOD>" + compu + "</COMPU-METHOD>"
                   + "<DIAG-CODED-TYPE xsi:type=\"STANDARD-LENGTH-TYPE\" BASE-DATA-TYPE=\"" + coded + "\"><BIT-LENGTH>8</BIT-LENGTH>"
                   + "</DIAG-CODED-TYPE><PHYSICAL-TYPE BASE-DATA-TYPE=\"" + physical + "\"/>" + more + "</DATA-OBJECT-PROP>";
        }

        /// <summary>A LOWER-LIMIT / UPPER-LIMIT pair; an empty value leaves that limit out.</summary>
        private static string Limits(string lower, string upper, string lowerType = null)
        {
            // INTERVAL-TYPE goes only on LOWER-LIMIT. For example, Limits("5", "9", "OPEN") gives
            // an OPEN lower limit of 5 and a plain upper limit of 9.
            string type = lowerType == null ? "" : " INTERVAL-TYPE=\"" + lowerType + "\"";
            // Only the empty string leaves a limit out. A null value is not equal to "", so it
            // still emits the element, with empty content.
            return (lower == "" ? "" : "<LOWER-LIMIT" + type + ">" + lower + "</LOWER-LIMIT>")
                   + (upper == "" ? "" : "<UPPER-LIMIT>" + upper + "</UPPER-LIMIT>");
        }

        /// <summary>A COMPU-SCALE with these limits and a text constant.</summary>
        private static string Scale(string limits)
        {
            // Every scale gets the same text constant "x", so only the limits tell the scales
            // apart.
            return "<COMPU-SCALE>" + limits + "<COMPU-CONST><VT>x</VT></COMPU-CONST></COMPU-SCALE>";
        }

        /// <summary>COMPU-METHOD content of that category with the COMPU-INTERNAL-TO-PHYS content.</summary>
        private static string Compu(string category, string internalToPhys, string more = "")
        {
            // `more` lands after COMPU-INTERNAL-TO-PHYS inside COMPU-METHOD, which is where the
            // tests add a COMPU-PHYS-TO-INTERNAL block.
            return "<CATEGORY>" + category + "</CATEGORY><COMPU-INTERNAL-TO-PHYS>" + internalToPhys + "</COMPU-INTERNAL-TO-PHYS>" + more;
        }

        /// <summary>An INTERNAL-CONSTR with these limits and SCALE-CONSTRs of the given limits.</summary>
        private static string Constr(string limits, params string[] scaleLimits)
        {
            // Called with "" as its own limits, it builds an INTERNAL-CONSTR that carries only
            // SCALE-CONSTRs.
            string scales = "";
            foreach (string scale in scaleLimits)
            {
                // Every SCALE-CONSTR is marked NOT-VALID.
                scales += "<SCALE-CONSTR VALIDITY=\"NOT-VALID\">" + scale + "</SCALE-CONSTR>";
            }
            // With no scale limits given, the SCALE-CONSTRS wrapper is left out entirely.
            return "<INTERNAL-CONSTR>" + limits + (scales == "" ? "" : "<SCALE-CONSTRS>" + scales + "</SCALE-CONSTRS>") + "</INTERNAL-CONSTR>";
        }

        /// <summary>The issue details of a rule for a base variant with these DOPs and a REQUEST "RQ" with these PARAMs.</summary>
        private static List<string> Details(string ruleId, string dops, string parameters = "", string more = "")
        {
            // With no parameters, no REQUESTS block is written, so there is no PARAM that the
            // PARAM-related rules could check.
            string request = parameters == "" ? "" : "<REQUESTS><REQUEST ID=\"RQ\"><SHORT-NAME>RQ</SHORT-NAME><PARAMS>" + parameters
                                                     + "</PARAMS></REQUEST></REQUESTS>";
            // `more` follows DATA-OBJECT-PROPS inside DIAG-DATA-DICTIONARY-SPEC. Asam122 uses it
            // to add MUXS.
            return Odx.Details(Odx.Check(Odx.BaseVariant("<DIAG-DATA-DICTIONARY-SPEC><DATA-OBJECT-PROPS>" + dops + "</DATA-OBJECT-PROPS>" + more
                                                         + "</DIAG-DATA-DICTIONARY-SPEC>" + request)), ruleId);
        }

        /// <summary>A PARAM of that kind with SHORT-NAME "P", a DOP-REF to "D" and more content.</summary>
        private static string Param(string kind, string more)
        {
            // The DOP-REF is fixed to ID "D", which matches the ID that Dop writes, so each PARAM
            // resolves to the DOP under test.
            return "<PARAM xsi:type=\"" + kind + "\"><SHORT-NAME>P</SHORT-NAME><BYTE-POSITION>0</BYTE-POSITION><DOP-REF ID-REF=\"D\"/>"
                   + more + "</PARAM>";
        }

        /// <summary>
        /// A COMPU-METHOD that holds only its CATEGORY and has neither COMPU-INTERNAL-TO-PHYS nor
        /// COMPU-PHYS-TO-INTERNAL.
        /// </summary>
        private const string Identical = "<CATEGORY>IDENTICAL</CATEGORY>";

        [Fact]
        public void Asam014()
        {
            const string overlap = "The SCALE-CONSTR of the DATA-OBJECT-PROP's 'D' INTERNAL-CONSTRAINTS are overlapping.";
            // The closed ranges 0–10 and 5–20 share the span 5–10, so one overlap message is
            // expected.
            Assert.Equal(new[] { overlap }, Details("Asam014", Dop(Identical, more: Constr("", Limits("0", "10"), Limits("5", "20")))));
            // The ranges 0–5 and 5–9 touch at 5 with both limits closed, and this still counts as
            // overlapping.
            Assert.Equal(new[] { overlap }, Details("Asam014", Dop(Identical, more: Constr("", Limits("0", "5"), Limits("5", "9")))));
            // The ranges 0–4 and 5–9 are disjoint.
            Assert.Empty(Details("Asam014", Dop(Identical, more: Constr("", Limits("0", "4"), Limits("5", "9")))));
            // Making the second lower limit OPEN excludes the shared value 5, so no overlap is
            // expected.
            Assert.Empty(Details("Asam014", Dop(Identical, more: Constr("", Limits("0", "5"), Limits("5", "9", "OPEN")))));
        }

        [Fact]
        public void Asam052()
        {
            // Scale 1 has only a lower limit, scale 2 has the non-numeric lower limit "abc", and
            // scale 3 has both limits. The two expected messages name scales 2 and 3.
            string scales = "<COMPU-SCALES>" + Scale(Limits("0", "")) + Scale(Limits("abc", "")) + Scale(Limits("0", "10")) + "</COMPU-SCALES>";
            Assert.Equal(new[]
                         {
                             "COMPU-SCALE No. 2 of compu method internal to physical of type TAB-INTP is invalid. The content of LOWER-LIMIT is not numeric.",
                             "COMPU-SCALE No. 3 of compu method internal to physical of type TAB-INTP is invalid"
                         },
                         Details("Asam052", Dop(Compu("TAB-INTP", scales))));
            // A single scale with only a numeric lower limit is expected to pass.
            Assert.Empty(Details("Asam052", Dop(Compu("TAB-INTP", "<COMPU-SCALES>" + Scale(Limits("0", "")) + "</COMPU-SCALES>"))));
        }

        [Fact]
        public void Asam053()
        {
            // A PROG-CODE block for the COMPUCODE category.
            const string progCode = "<PROG-CODE><CODE-FILE>f.java</CODE-FILE><SYNTAX>JAVA</SYNTAX><ENTRYPOINT>e</ENTRYPOINT></PROG-CODE>";
            // For COMPUCODE, COMPU-SCALES in place of PROG-CODE is expected to be rejected as an
            // invalid COMPU-INTERNAL-TO-PHYS.
            Assert.Equal(new[] { "Invalid COMPU-METHOD/COMPU-INTERNAL-TO-PHYS" },
                         Details("Asam053", Dop(Compu("COMPUCODE", "<COMPU-SCALES>" + Scale(Limits("0", "")) + "</COMPU-SCALES>"))));
            // Adding a COMPU-DEFAULT-VALUE next to PROG-CODE is expected to be reported.
            Assert.Equal(new[] { "COMPU-DEFAULT-VALUE is not allowed for PROG-CODE" },
                         Details("Asam053", Dop(Compu("COMPUCODE", progCode + "<COMPU-DEFAULT-VALUE><V>0</V></COMPU-DEFAULT-VALUE>"))));
            Assert.Empty(Details("Asam053", Dop(Compu("COMPUCODE", progCode))));
        }

        [Fact]
        public void Asam057()
        {
            // The SCALE-CONSTR upper limit 200 lies past the INTERNAL-CONSTR upper limit 100.
            Assert.Equal(new[] { "The DATA-OBJECT-PROP's 'D' INTERNAL-CONSTR/SCALE-CONSTR No. 1 has an invalid UPPER-LIMIT" },
                         Details("Asam057", Dop(Identical, more: Constr(Limits("0", "100"), Limits("50", "200")))));
            // An upper limit equal to the INTERNAL-CONSTR's 100 is accepted.
            Assert.Empty(Details("Asam057", Dop(Identical, more: Constr(Limits("0", "100"), Limits("50", "100")))));
        }

        [Fact]
        public void Asam062()
        {
            // A TEXTTABLE with a single scale from 0 to 0.
            string textTable = Compu("TEXTTABLE", "<COMPU-SCALES>" + Scale(Limits("0", "0")) + "</COMPU-SCALES>");
            // A TEXTTABLE over an A_FLOAT32 coded type is expected to be reported, naming the
            // coded base type.
            Assert.Equal(new[] { "COMPU-METHOD in DATA-OBJECT-PROP 'D' has invalid DIAG-CODED-TYPE / BASE-DATA-TYPE 'A_FLOAT32'" },
                         Details("Asam062", Dop(textTable, "A_FLOAT32", "A_UNICODE2STRING")));
            // The same table over A_UINT32 passes.
            Assert.Empty(Details("Asam062", Dop(textTable, "A_UINT32", "A_UNICODE2STRING")));
        }

        [Fact]
        public void Asam063()
        {
            // An IDENTICAL method that still carries COMPU-INTERNAL-TO-PHYS and
            // COMPU-PHYS-TO-INTERNAL. Each element gets its own expected message, internal-to-phys
            // first.
            string compu = Compu("IDENTICAL", "<COMPU-SCALES/>", "<COMPU-PHYS-TO-INTERNAL><COMPU-SCALES/></COMPU-PHYS-TO-INTERNAL>");
            Assert.Equal(new[]
                         {
                             "COMPU-METHOD in DATA-OBJECT-PROP 'D' has invalid object COMPU-INTERNAL-TO-PHYS",
                             "COMPU-METHOD in DATA-OBJECT-PROP 'D' has invalid object COMPU-PHYS-TO-INTERNAL"
                         },
                         Details("Asam063", Dop(compu)));
            Assert.Empty(Details("Asam063", Dop(Identical)));
        }

        [Fact]
        public void Asam064()
        {
            // One COMPU-SCALE with numerator coefficients 0 and 1. It is used twice to exceed the
            // single scale these categories allow.
            string scale = "<COMPU-SCALE><COMPU-RATIONAL-COEFFS><COMPU-NUMERATOR><V>0</V><V>1</V></COMPU-NUMERATOR></COMPU-RATIONAL-COEFFS></COMPU-SCALE>";
            // The expected wording differs by category: "TYPE LINEAR" here and "type RATIONAL
            // FUNCTION" for RAT-FUNC.
            Assert.Equal(new[] { "COMPU-METHOD of TYPE LINEAR in DATA-OBJECT-PROP 'D' has 2 COMPU-SCALEs but allowed is only 1" },
                         Details("Asam064", Dop(Compu("LINEAR", "<COMPU-SCALES>" + scale + scale + "</COMPU-SCALES>"))));
            Assert.Equal(new[] { "COMPU-METHOD of type RATIONAL FUNCTION in DATA-OBJECT-PROP 'D' has 2 COMPU-SCALEs but allowed is only 1" },
                         Details("Asam064", Dop(Compu("RAT-FUNC", "<COMPU-SCALES>" + scale + scale + "</COMPU-SCALES>"))));
            Assert.Empty(Details("Asam064", Dop(Compu("LINEAR", "<COMPU-SCALES>" + scale + "</COMPU-SCALES>"))));
        }

        [Fact]
        public void Asam093()
        {
            // string.Format puts the argument in place of {0}, the second of the two numerator
            // coefficients. The first coefficient is always 5.
            const string linear = "<COMPU-SCALES><COMPU-SCALE><COMPU-RATIONAL-COEFFS><COMPU-NUMERATOR><V>5</V><V>{0}</V></COMPU-NUMERATOR>"
                                  + "</COMPU-RATIONAL-COEFFS></COMPU-SCALE></COMPU-SCALES>";
            string value = Param("VALUE", "");
            // For RAT-FUNC with coefficients 5 and 1, the message names the REQUEST's VALUE param
            // "P" and DOP "D".
            Assert.Equal(new[] { "REQUEST's param VALUE 'P' is referencing the DATA-OBJECT-PROP 'D' having a not invertable COMPU-INTERNAL-TO-PHYS" },
                         Details("Asam093", Dop(Compu("RAT-FUNC", string.Format(linear, "1"))), value));
            // LINEAR with second coefficient 0 is expected to give exactly one detail. Its text is
            // not checked.
            Assert.Single(Details("Asam093", Dop(Compu("LINEAR", string.Format(linear, "0"))), value));
            // LINEAR with second coefficient 2 is expected to pass.
            Assert.Empty(Details("Asam093", Dop(Compu("LINEAR", string.Format(linear, "2"))), value));
        }

        [Fact]
        public void Asam117()
        {
            // Scale 1 is the single point A–A, and scale 2 spans A to C.
            string scales = "<COMPU-SCALES>" + Scale(Limits("A", "A")) + Scale(Limits("A", "C")) + "</COMPU-SCALES>";
            // With a string coded type, only scale 2, the one that spans a range, is reported.
            Assert.Equal(new[] { "Within COMPU-INTERNAL-TO-PHYS, COMPU-SCALE No. 2 has limits defining a range although the data type is of string type." },
                         Details("Asam117", Dop(Compu("TEXTTABLE", scales), "A_ASCIISTRING", "A_UNICODE2STRING")));
            // The same scales over A_UINT32 coded data give no detail.
            Assert.Empty(Details("Asam117", Dop(Compu("TEXTTABLE", scales), "A_UINT32", "A_UNICODE2STRING")));
        }

        [Fact]
        public void Asam122()
        {
            // The lower limit 10 exceeds the upper limit 5 in the INTERNAL-CONSTR.
            Assert.Equal(new[] { "LIMIT has LOWER-LIMIT/CONTENT '10' being not less or equal to UPPER-LIMIT/CONTENT '5'" },
                         Details("Asam122", Dop(Identical, more: Constr(Limits("10", "5")))));
            Assert.Empty(Details("Asam122", Dop(Identical, more: Constr(Limits("5", "10")))));
            // Decimal limits are accepted when both base types are A_FLOAT64.
            Assert.Empty(Details("Asam122", Dop(Identical, "A_FLOAT64", "A_FLOAT64", Constr(Limits("1.0", "3.5")))));
            // Scale 1 is the point 3–3 with an OPEN lower limit. Scale 2 is the point 4–4 with no
            // INTERVAL-TYPE, and only scale 1 is expected to be reported.
            string scales = "<COMPU-SCALES>" + Scale(Limits("3", "3", "OPEN")) + Scale(Limits("4", "4")) + "</COMPU-SCALES>";
            Assert.Equal(new[] { "LIMIT has equal LIMIT/CONTENTs '3', but at least one INTERVAL-TYPE is not set to CLOSED" },
                         Details("Asam122", Dop(Compu("TEXTTABLE", scales), physical: "A_UNICODE2STRING")));
            // A MUX whose switch key refers to DOP "D". Its CASE carries the limits 7 and 2
            // directly, with lower above upper.
            string mux = "<MUXS><MUX ID=\"M\"><SHORT-NAME>M</SHORT-NAME><BYTE-POSITION>0</BYTE-POSITION><SWITCH-KEY><BYTE-POSITION>0</BYTE-POSITION>"
                         + "<DATA-OBJECT-PROP-REF ID-REF=\"D\"/></SWITCH-KEY><CASES><CASE><SHORT-NAME>C</SHORT-NAME><STRUCTURE-REF ID-REF=\"S\"/>"
                         + Limits("7", "2") + "</CASE></CASES></MUX></MUXS>";
            // The same limit-order message is expected when the limits sit in a MUX CASE rather
            // than in a DOP.
            Assert.Equal(new[] { "LIMIT has LOWER-LIMIT/CONTENT '7' being not less or equal to UPPER-LIMIT/CONTENT '2'" },
                         Details("Asam122", Dop(Identical), more: mux));
        }

        [Fact]
        public void Asam123()
        {
            // "fast" is not a number, so it does not fit the A_UINT32 physical type.
            Assert.Equal(new[] { "Invalid VALUE's 'P' PHYSICAL-DEFAULT-VALUE 'fast' is not of the required DATA-OBJECT-PROP's 'D' PHYSICAL-DATA-TYPE/BASE-DATA-TYPE" },
                         Details("Asam123", Dop(Identical), Param("VALUE", "<PHYSICAL-DEFAULT-VALUE>fast</PHYSICAL-DEFAULT-VALUE>")));
            // 300 is numeric, yet it is reported as invalid. With IDENTICAL and an 8-bit coded
            // type, the largest value is 255.
            Assert.Equal(new[] { "Invalid VALUE's 'P' PHYSICAL-DEFAULT-VALUE '300' is not valid although it's of the required DATA-OBJECT-PROP's 'D' PHYSICAL-DATA-TYPE/BASE-DATA-TYPE" },
                         Details("Asam123", Dop(Identical), Param("VALUE", "<PHYSICAL-DEFAULT-VALUE>300</PHYSICAL-DEFAULT-VALUE>")));
            // 30 fits within 0 to 255.
            Assert.Empty(Details("Asam123", Dop(Identical), Param("VALUE", "<PHYSICAL-DEFAULT-VALUE>30</PHYSICAL-DEFAULT-VALUE>")));
        }

        [Fact]
        public void Asam124()
        {
            // 300 also exceeds the 8-bit coded range: the INTERNAL-CONSTR is checked first, so this rule reports it.
            string dop = Dop(Identical, more: Constr(Limits("", "255")));
            // The INTERNAL-CONSTR has only an upper limit of 255, and 300 exceeds it.
            Assert.Equal(new[] { "Invalid VALUE's 'P' PHYSICAL-DEFAULT-VALUE '300' corresponding internal value is not valid due to DATA-OBJECT-PROP's 'D' INTERNAL-CONSTR/SCALE-CONSTR" },
                         Details("Asam124", dop, Param("VALUE", "<PHYSICAL-DEFAULT-VALUE>300</PHYSICAL-DEFAULT-VALUE>")));
            // 255 equals the upper limit and passes.
            Assert.Empty(Details("Asam124", dop, Param("VALUE", "<PHYSICAL-DEFAULT-VALUE>255</PHYSICAL-DEFAULT-VALUE>")));
        }

        [Fact]
        public void Asam125()
        {
            // "abc" does not parse for A_FLOAT64.
            Assert.Equal(new[] { "Invalid PHYS-CONSTANT-VALUE's 'P' value 'abc' is not of the required DATA-OBJECT-PROP's 'D' PHYSICAL-DATA-TYPE/BASE-DATA-TYPE" },
                         Details("Asam125", Dop(Identical, "A_FLOAT64", "A_FLOAT64"), Param("PHYS-CONST", "<PHYS-CONSTANT-VALUE>abc</PHYS-CONSTANT-VALUE>")));
            // 1.5 is a valid A_FLOAT64 constant.
            Assert.Empty(Details("Asam125", Dop(Identical, "A_FLOAT64", "A_FLOAT64"), Param("PHYS-CONST", "<PHYS-CONSTANT-VALUE>1.5</PHYS-CONSTANT-VALUE>")));
        }

        [Fact]
        public void Asam126()
        {
            // Signed base types with an INTERNAL-CONSTR from 0 to 100.
            string dop = Dop(Identical, "A_INT32", "A_INT32", Constr(Limits("0", "100")));
            // -5 lies below the lower limit 0, so it is reported through the constraint rule
            // rather than as a type mismatch.
            Assert.Equal(new[] { "Invalid PHYS-CONSTANT-VALUE's 'P' value '-5' corresponding internal value is not valid due to DATA-OBJECT-PROP's 'D' INTERNAL-CONSTR/SCALE-CONSTR" },
                         Details("Asam126", dop, Param("PHYS-CONST", "<PHYS-CONSTANT-VALUE>-5</PHYS-CONSTANT-VALUE>")));
            // 5 lies inside 0–100.
            Assert.Empty(Details("Asam126", dop, Param("PHYS-CONST", "<PHYS-CONSTANT-VALUE>5</PHYS-CONSTANT-VALUE>")));
        }

        [Fact]
        public void Asam130()
        {
            // Scale 1 lacks a lower limit, scale 2 has an OPEN lower limit of 3 and no upper
            // limit, and scale 3 has a lower limit of 4 with no INTERVAL-TYPE and no upper limit.
            string scales = "<COMPU-SCALES>" + Scale(Limits("", "5")) + Scale(Limits("3", "", "OPEN")) + Scale(Limits("4", "")) + "</COMPU-SCALES>";
            string physToInternal = "<COMPU-PHYS-TO-INTERNAL><COMPU-SCALES>" + Scale(Limits("", "5")) + "</COMPU-SCALES></COMPU-PHYS-TO-INTERNAL>";
            // Only scales 1 and 2 of COMPU-INTERNAL-TO-PHYS are expected to be reported, plus
            // scale 1 of COMPU-PHYS-TO-INTERNAL. Scale 3 is not reported.
            Assert.Equal(new[]
                         {
                             "Within COMPU-INTERNAL-TO-PHYS, COMPU-SCALE No. 1 has no LOWER-LIMIT",
                             "Within COMPU-INTERNAL-TO-PHYS, COMPU-SCALE No. 2 has no UPPER-LIMIT and INTERVAL-TYPE for LOWER-LIMIT is not CLOSED",
                             "Within COMPU-PHYS-TO-INTERNAL, COMPU-SCALE No. 1 has no LOWER-LIMIT"
                         },
                         Details("Asam130", Dop(Compu("TEXTTABLE", scales, physToInternal), physical: "A_UNICODE2STRING")));
            // The same scales under a LINEAR category with the default A_UINT32 types give no
            // detail, so this test expects the check to depend on the category or the base type.
            Assert.Empty(Details("Asam130", Dop(Compu("LINEAR", scales, physToInternal))));
        }
    }
}
