/*
 * Tests the ASAM rules on PDU layout, parameter kinds, jobs, diag variables and variant matching
 * by assembling base-variant content from small string builders. Dops supplies the 8-bit and
 * 16-bit DATA-OBJECT-PROPs D8 and D16 that the VALUE params use to get a size. Coded and Value
 * produce params at a byte position, Pdus wraps REQUEST or POS-RESPONSE lists, and Service and Job
 * produce DIAG-COMMS entries. Matching and DiagVariable build the larger scenarios. Details wraps
 * content in base variant BV, while tests that need several layers or a second document call
 * Odx.Check and Odx.Details directly.
 */
using System.Collections.Generic;

using Xunit;

namespace Vector.ODX201AsamRuleSet.Tests
{
    /// <summary>
    /// The helpers share no state, and every test builds its documents fresh.
    /// </summary>
    public class PduTests
    {
        /// <summary>A DIAG-DATA-DICTIONARY-SPEC with DATA-OBJECT-PROPs "D8" and "D16" (8 and 16 bits), then the given content.</summary>
        private static string Dops(string more = "")
        {
            // {0} is both the ID and the SHORT-NAME, and {1} is the bit length, so D8 spans one
            // byte and D16 spans two.
            string dop = "<DATA-OBJECT-PROP ID=\"{0}\"><SHORT-NAME>{0}</SHORT-NAME><COMPU-METHOD><CATEGORY>IDENTICAL</CATEGORY></COMPU-METHOD>"
                         + "<DIAG-CODED-TYPE xsi:type=\"STANDARD-LENGTH-TYPE\" BASE-DATA-TYPE=\"A_UINT32\"><BIT-LENGTH>{1}</BIT-LENGTH></DIAG-CODED-TYPE>"
                         + "<PHYSICAL-TYPE BASE-DATA-TYPE=\"A_UINT32\"/></DATA-OBJECT-PROP>";
            // The extra content goes inside the DIAG-DATA-DICTIONARY-SPEC after the
            // DATA-OBJECT-PROPS, where structures, tables and env data belong. The returned string
            // contains no braces, so callers can still string.Format it.
            return "<DIAG-DATA-DICTIONARY-SPEC><DATA-OBJECT-PROPS>" + string.Format(dop, "D8", 8) + string.Format(dop, "D16", 16)
                   + "</DATA-OBJECT-PROPS>" + more + "</DIAG-DATA-DICTIONARY-SPEC>";
        }

        /// <summary>A CODED-CONST of 8 bits at that BYTE-POSITION.</summary>
        private static string Coded(string name, int bytePosition)
        {
            // Every CODED-CONST has coded value 34 and the 8-bit Coded8 type, so it takes exactly
            // the one byte at bytePosition.
            return Odx.Param("CODED-CONST", name, "<BYTE-POSITION>" + bytePosition + "</BYTE-POSITION><CODED-VALUE>34</CODED-VALUE>" + Odx.Coded8);
        }

        /// <summary>A VALUE at that BYTE-POSITION with a DOP-REF.</summary>
        private static string Value(string name, int bytePosition, string dop)
        {
            // A VALUE gets its size only from the referenced DOP. For example, Value("Id", 1,
            // "D16") covers bytes 1 and 2.
            return Odx.Param("VALUE", name, "<BYTE-POSITION>" + bytePosition + "</BYTE-POSITION><DOP-REF ID-REF=\"" + dop + "\"/>");
        }

        /// <summary>PDUs of one kind (REQUEST, POS-RESPONSE, NEG-RESPONSE) in their wrapper: SHORT-NAME (and ID), PARAMS, SHORT-NAME, PARAMS...</summary>
        private static string Pdus(string tag, params string[] namesAndParams)
        {
            // The array alternates name and params. An odd length makes namesAndParams[i + 1]
            // throw IndexOutOfRangeException.
            string pdus = "";
            for (int i = 0; i < namesAndParams.Length; i += 2)
            {
                // The name serves as both ID and SHORT-NAME, so REQUEST-REF and POS-RESPONSE-REF
                // IDs match the names the tests use.
                pdus += "<" + tag + " ID=\"" + namesAndParams[i] + "\"><SHORT-NAME>" + namesAndParams[i] + "</SHORT-NAME><PARAMS>" + namesAndParams[i + 1]
                        + "</PARAMS></" + tag + ">";
            }
            // The wrapper tag is the element tag plus "S", for example REQUESTS or POS-RESPONSES.
            return "<" + tag + "S>" + pdus + "</" + tag + "S>";
        }

        /// <summary>A DIAG-SERVICE with that SHORT-NAME (ID the same), attributes and REQUEST-REF and POS-RESPONSE-REFs.</summary>
        private static string Service(string name, string attributes, string request, params string[] posResponses)
        {
            // One POS-RESPONSE-REF is added per response ID, in the order given.
            string refs = "";
            foreach (string posResponse in posResponses)
            {
                refs += "<POS-RESPONSE-REF ID-REF=\"" + posResponse + "\"/>";
            }
            // The attributes string must start with a space. A null request omits REQUEST-REF,
            // while POS-RESPONSE-REFS is always written, even when empty.
            return "<DIAG-SERVICE ID=\"" + name + "\"" + attributes + "><SHORT-NAME>" + name + "</SHORT-NAME>"
                   + (request == null ? "" : "<REQUEST-REF ID-REF=\"" + request + "\"/>") + "<POS-RESPONSE-REFS>" + refs + "</POS-RESPONSE-REFS></DIAG-SERVICE>";
        }

        /// <summary>A SINGLE-ECU-JOB "Job1" with the given PROG-CODEs (SYNTAX, then ENTRYPOINT element or none) and OUTPUT-PARAMs.</summary>
        private static string Job(string[] progCodes, string outputParams = "")
        {
            // progCodes alternates SYNTAX text and an optional ENTRYPOINT element, so its length
            // must be even, as in Pdus.
            string codes = "";
            for (int i = 0; i < progCodes.Length; i += 2)
            {
                // Every PROG-CODE uses the same CODE-FILE, so only SYNTAX and ENTRYPOINT differ
                // between cases.
                codes += "<PROG-CODE><CODE-FILE>job.jar</CODE-FILE><SYNTAX>" + progCodes[i] + "</SYNTAX>" + progCodes[i + 1] + "</PROG-CODE>";
            }
            // OUTPUT-PARAMS is always written, even when empty.
            return "<SINGLE-ECU-JOB ID=\"Job1\"><SHORT-NAME>Job1</SHORT-NAME><PROG-CODES>" + codes + "</PROG-CODES><OUTPUT-PARAMS>" + outputParams
                   + "</OUTPUT-PARAMS></SINGLE-ECU-JOB>";
        }

        /// <summary>The details of a rule's issues for a BASE-VARIANT "BV" with that content.</summary>
        private static List<string> Details(string ruleId, string content)
        {
            // All content lands in the single BASE-VARIANT "BV" of container "DLC".
            return Odx.Details(Odx.Check(Odx.BaseVariant(content)), ruleId);
        }

        [Fact]
        public void Asam005()
        {
            // Lower-case "java" is reported.
            Assert.Equal(new[] { "PROG-CODE/SYNTAX is java" }, Details("Asam005", "<DIAG-COMMS>" + Job(new[] { "java", "" }) + "</DIAG-COMMS>"));
            // Upper-case "JAVA" passes.
            Assert.Empty(Details("Asam005", "<DIAG-COMMS>" + Job(new[] { "JAVA", "" }) + "</DIAG-COMMS>"));
        }

        [Fact]
        public void Asam006()
        {
            // There are four PROG-CODEs: JAR with no ENTRYPOINT, JAR with an empty ENTRYPOINT,
            // JAVA with none, and JAR with "Main".
            string jobs = "<DIAG-COMMS>" + Job(new[] { "JAR", "", "JAR", "<ENTRYPOINT></ENTRYPOINT>", "JAVA", "", "JAR", "<ENTRYPOINT>Main</ENTRYPOINT>" })
                          + "</DIAG-COMMS>";
            // Only the two JAR codes are reported, in document order. The JAVA code without
            // ENTRYPOINT and the JAR with "Main" are not.
            Assert.Equal(new[] { "PROG-CODE/ENTRYPOINT does not exist", "PROG-CODE/ENTRYPOINT is empty" }, Details("Asam006", jobs));
        }

        [Fact]
        public void Asam007()
        {
            // The request is SID at byte 0 (1 byte) plus Id as D16 at byte 1 (2 bytes), which
            // makes 3 bytes. Echo copies BYTE-LENGTH 2 starting at REQUEST-BYTE-POS {0}.
            string layer = Dops() + "<DIAG-COMMS>" + Service("DS", "", "RQ", "PR") + "</DIAG-COMMS>" + Pdus("REQUEST", "RQ", Coded("SID", 0) + Value("Id", 1, "D16"))
                           + Pdus("POS-RESPONSE", "PR", Coded("SID", 0) + Odx.Param("MATCHING-REQUEST-PARAM", "Echo",
                                 "<BYTE-POSITION>1</BYTE-POSITION><REQUEST-BYTE-POS>{0}</REQUEST-BYTE-POS><BYTE-LENGTH>2</BYTE-LENGTH>"));
            // With position 2, 2 + 2 = 4 exceeds the 3-byte request, which is reported.
            Assert.Equal(new[] { "MATCHING-REQUEST-PARAM's 'Echo' REQUEST-BYTE-POS (= 2) added to BYTE-LENGTH (= 2) is not less than or equal to the REQUEST's 'RQ' bytelength (= 3)." },
                         Details("Asam007", string.Format(layer, 2)));
            // With position 1, 1 + 2 = 3 fits exactly, so the limit is inclusive.
            Assert.Empty(Details("Asam007", string.Format(layer, 1)));
        }

        [Fact]
        public void Asam010()
        {
            // The MUX SWITCH-KEY and the DETERMINE-NUMBER-OF-ITEMS of the field share the {0} bit
            // position. The request param below uses it too, giving three places.
            string mux = "<MUXS><MUX ID=\"M\"><SHORT-NAME>M</SHORT-NAME><BYTE-POSITION>0</BYTE-POSITION><SWITCH-KEY><BYTE-POSITION>0</BYTE-POSITION>"
                         + "<BIT-POSITION>{0}</BIT-POSITION><DATA-OBJECT-PROP-REF ID-REF=\"D8\"/></SWITCH-KEY></MUX></MUXS><DYNAMIC-LENGTH-FIELDS>"
                         + "<DYNAMIC-LENGTH-FIELD ID=\"F\"><SHORT-NAME>F</SHORT-NAME><OFFSET>1</OFFSET><DETERMINE-NUMBER-OF-ITEMS><BYTE-POSITION>0</BYTE-POSITION>"
                         + "<BIT-POSITION>{0}</BIT-POSITION><DATA-OBJECT-PROP-REF ID-REF=\"D8\"/></DETERMINE-NUMBER-OF-ITEMS></DYNAMIC-LENGTH-FIELD></DYNAMIC-LENGTH-FIELDS>";
            // The VALUE param in the request is the third place that takes the bit position.
            string request = Pdus("REQUEST", "RQ", Odx.Param("VALUE", "P", "<BYTE-POSITION>0</BYTE-POSITION><BIT-POSITION>{0}</BIT-POSITION><DOP-REF ID-REF=\"D8\"/>"));
            // Dops formats only its own template, so {0} survives to this call. Bit position 8 is
            // reported once at each of the three places.
            Assert.Equal(new[] { "BITPOSITION is 8", "BITPOSITION is 8", "BITPOSITION is 8" }, Details("Asam010", string.Format(Dops(mux) + request, 8)));
            // Bit position 7 is accepted everywhere.
            Assert.Empty(Details("Asam010", string.Format(Dops(mux) + request, 7)));
        }

        /// <summary>A BASE-VARIANT with DIAG-SERVICE "ReadX" (REQUEST "RQ" with PARAM "SID") and a DIAG-VARIABLE with the given COMM-RELATIONs.</summary>
        private static string DiagVariable(string relations, string requestParams = "")
        {
            // ReadX refers to request RQ and has no positive responses. The optional request
            // params follow SID inside RQ.
            return "<DIAG-COMMS>" + Service("ReadX", "", "RQ") + "</DIAG-COMMS>" + Pdus("REQUEST", "RQ", Coded("SID", 0) + requestParams)
                   + "<DIAG-VARIABLES><DIAG-VARIABLE ID=\"DV\"><SHORT-NAME>DV</SHORT-NAME><COMM-RELATIONS>" + relations
                   + "</COMM-RELATIONS></DIAG-VARIABLE></DIAG-VARIABLES>";
        }

        [Fact]
        public void Asam022()
        {
            // {0} is the parameter name the COMM-RELATION's IN-PARAM-IF-SNREF points at.
            string relation = "<COMM-RELATION><RELATION-TYPE>CURRENT</RELATION-TYPE><DIAG-COMM-REF ID-REF=\"ReadX\"/><IN-PARAM-IF-SNREF SHORT-NAME=\"{0}\"/></COMM-RELATION>";
            // Foo is not a param of ReadX's request, so it is reported.
            Assert.Equal(new[] { "By IN-PARAM-IF referenced parameter 'Foo' does not exist in the DIAG-SERVICE's 'ReadX' REQUEST" },
                         Details("Asam022", DiagVariable(string.Format(relation, "Foo"))));
            // SID exists in the request, so nothing is reported.
            Assert.Empty(Details("Asam022", DiagVariable(string.Format(relation, "SID"))));
            // Structure S holds Foo, and the request reaches it through param Rec, whose DOP is S.
            string structure = Dops(Odx.Structures("S", Value("Foo", 0, "D8")));
            // A name found inside a structure referenced by the request satisfies the rule.
            Assert.Empty(Details("Asam022", structure + DiagVariable(string.Format(relation, "Foo"), Value("Rec", 1, "S"))));
        }

        [Fact]
        public void Asam022_RelationWithoutParamIfDoesNotEndTheCheck()
        {
            // {0} is either empty or an IN-PARAM-IF-SNREF, so one relation can lack the reference.
            string relation = "<COMM-RELATION><RELATION-TYPE>CURRENT</RELATION-TYPE><DIAG-COMM-REF ID-REF=\"ReadX\"/>{0}</COMM-RELATION>";
            // The first relation has no IN-PARAM-IF, and the second relation's missing Foo is
            // still reported.
            Assert.Equal(new[] { "By IN-PARAM-IF referenced parameter 'Foo' does not exist in the DIAG-SERVICE's 'ReadX' REQUEST" },
                         Details("Asam022", DiagVariable(string.Format(relation, "") + string.Format(relation, "<IN-PARAM-IF-SNREF SHORT-NAME=\"Foo\"/>"))));
        }

        /// <summary>
        /// BASE-VARIANT "BV" with DIAG-SERVICE "ReadVIN" (attributes) answered by POS-RESPONSEs "PR_A" and "PR_B" with the given PARAMs,
        /// and ECU-VARIANT "EV" (PARENT-REF to BV) whose MATCHING-PARAMETER names ReadVIN and OUT-PARAM-IF "VIN".
        /// </summary>
        private static string Matching(string attributes, string paramsA, string paramsB, string structures = "")
        {
            // ReadVIN has no request, only responses PR_A and PR_B. Attributes such as
            // DIAGNOSTIC-CLASS go on the service, and any structures go into the dictionary spec.
            string baseVariant = "<BASE-VARIANTS><BASE-VARIANT ID=\"BV\"><SHORT-NAME>BV</SHORT-NAME>" + Dops(structures) + "<DIAG-COMMS>"
                                 + Service("ReadVIN", attributes, null, "PR_A", "PR_B") + "</DIAG-COMMS>"
                                 + Pdus("POS-RESPONSE", "PR_A", paramsA, "PR_B", paramsB) + "</BASE-VARIANT></BASE-VARIANTS>";
            // EV inherits from BV, and its single matching parameter names ReadVIN with output
            // param VIN and expected value 1.
            string ecuVariant = "<ECU-VARIANTS><ECU-VARIANT ID=\"EV\"><SHORT-NAME>EV</SHORT-NAME><PARENT-REFS><PARENT-REF xsi:type=\"BASE-VARIANT-REF\" ID-REF=\"BV\"/>"
                                + "</PARENT-REFS><ECU-VARIANT-PATTERNS><ECU-VARIANT-PATTERN><MATCHING-PARAMETERS><MATCHING-PARAMETER><EXPECTED-VALUE>1</EXPECTED-VALUE>"
                                + "<DIAG-COMM-SNREF SHORT-NAME=\"ReadVIN\"/><OUT-PARAM-IF-SNREF SHORT-NAME=\"VIN\"/></MATCHING-PARAMETER></MATCHING-PARAMETERS>"
                                + "</ECU-VARIANT-PATTERN></ECU-VARIANT-PATTERNS></ECU-VARIANT></ECU-VARIANTS>";
            // Both layers sit in one container, so EV's SNREF can resolve ReadVIN through its
            // parent.
            return Odx.Container(baseVariant + ecuVariant);
        }

        [Fact]
        public void Asam023()
        {
            // VIN exists only in PR_A, so only PR_B is reported.
            Assert.Equal(new[] { "Referenced parameter 'VIN' does not exist in the positive response 'PR_B'" },
                         Odx.Details(Odx.Check(Matching("", Coded("SID", 0) + Value("VIN", 1, "D16"), Coded("SID", 0))), "Asam023"));
            // VIN in both responses passes.
            Assert.Empty(Odx.Details(Odx.Check(Matching("", Value("VIN", 1, "D16"), Value("VIN", 1, "D16"))), "Asam023"));
            // An OUT-PARAM-IF-SNREF in ODX-LINK form is skipped.
            Assert.Empty(Odx.Details(Odx.Check(Matching("", Coded("SID", 0), Coded("SID", 0)).Replace("SNREF SHORT-NAME=\"VIN\"", "SNREF ID-REF=\"VIN\"")), "Asam023"));
        }

        [Fact]
        public void Asam025()
        {
            // {0} is the output param name. {1} is the DIAG-COMM-REF target, resolved through
            // DOCREF in container "DLC".
            string vehicle = "<ODX " + Odx.Xsi + " MODEL-VERSION=\"2.0.1\"><VEHICLE-INFO-SPEC ID=\"VIS\"><SHORT-NAME>VIS</SHORT-NAME><INFO-COMPONENTS>"
                             + "<INFO-COMPONENT xsi:type=\"VEHICLE-TYPE\" ID=\"VT\"><SHORT-NAME>VT</SHORT-NAME><MATCHING-COMPONENTS><MATCHING-COMPONENT>"
                             + "<EXPECTED-VALUE>1</EXPECTED-VALUE><OUT-PARAM-IF-SNREF SHORT-NAME=\"{0}\"/><DIAG-COMM-REF ID-REF=\"{1}\" DOCREF=\"DLC\" DOCTYPE=\"CONTAINER\"/>"
                             + "</MATCHING-COMPONENT></MATCHING-COMPONENTS></INFO-COMPONENT></INFO-COMPONENTS></VEHICLE-INFO-SPEC></ODX>";
            // PR_A has SwVer as a VALUE, while PR_B has a CODED-CONST of the same SHORT-NAME.
            string layer = Matching("", Value("SwVer", 1, "D16"), Coded("SwVer", 0));
            // The CODED-CONST named SwVer in PR_B does not count, so only PR_B is reported.
            Assert.Equal(new[] { "Referenced parameter 'SwVer' does not exist in the positive response 'PR_B'" },
                         Odx.Details(Odx.Check(layer, string.Format(vehicle, "SwVer", "ReadVIN")), "Asam025"));
            // A name missing from both responses gives one detail per response, in response order.
            Assert.Equal(new[] { "Referenced parameter 'NoSuch' does not exist in the positive response 'PR_A'",
                                 "Referenced parameter 'NoSuch' does not exist in the positive response 'PR_B'" },
                         Odx.Details(Odx.Check(layer, string.Format(vehicle, "NoSuch", "ReadVIN")), "Asam025"));
            // The formatted text injects an ID-REF attribute into the OUT-PARAM-IF-SNREF, and that
            // form yields no Asam025 issue.
            Assert.Empty(Odx.Details(Odx.Check(layer, string.Format(vehicle, "NoSuch\" ID-REF=\"X", "ReadVIN")), "Asam025"));
            // The job's only output param has SHORT-NAME "Res" and DOP D8.
            string job = Odx.BaseVariant("<DIAG-COMMS>" + Job(new[] { "JAVA", "" }, "<OUTPUT-PARAM ID=\"OP\"><SHORT-NAME>Res</SHORT-NAME><DOP-BASE-REF ID-REF=\"D8\"/></OUTPUT-PARAM>")
                                         + "</DIAG-COMMS>" + Dops());
            // When the component targets the job, the name is looked up among its output params,
            // and "Result" is missing.
            Assert.Equal(new[] { "Referenced parameter 'Result' does not exist at the SINGLE-ECU-JOB 'Job1'" },
                         Odx.Details(Odx.Check(job, string.Format(vehicle, "Result", "Job1")), "Asam025"));
            // The matching name "Res" passes.
            Assert.Empty(Odx.Details(Odx.Check(job, string.Format(vehicle, "Res", "Job1")), "Asam025"));
        }

        [Fact]
        public void Asam041()
        {
            // Replace gives both PARAMs a SEMANTIC={0} attribute. This works because Odx.Param
            // always starts with "<PARAM ".
            string request = Pdus("REQUEST", "RQ", Coded("SID", 0) + Coded("SID2", 1)).Replace("<PARAM ", "<PARAM SEMANTIC=\"{0}\" ");
            // Two params with SERVICE-ID give one detail for the request.
            Assert.Equal(new[] { "More than one PARAM with the SEMANTIC=SERVICE-ID available in the REQUEST." }, Details("Asam041", string.Format(request, "SERVICE-ID")));
            // Two params with another semantic raise nothing.
            Assert.Empty(Details("Asam041", string.Format(request, "ID")));
            // Replacing "REQUEST" turns the wrapper and element tags into POS-RESPONSE, which
            // shows that responses are checked the same way.
            Assert.Equal(new[] { "More than one PARAM with the SEMANTIC=SERVICE-ID available in the POS-RESPONSE." },
                         Details("Asam041", string.Format(request, "SERVICE-ID").Replace("REQUEST", "POS-RESPONSE")));
        }

        [Fact]
        public void Asam051()
        {
            // SID and P2 (D8) both take byte 0, so P2 overlaps.
            Assert.Equal(new[] { "PARAM 'P2' have overlapping bit(s) within REQUEST 'R1'" }, Details("Asam051", Dops() + Pdus("REQUEST", "R1", Coded("SID", 0) + Value("P2", 0, "D8"))));
            // P2 at byte 2 leaves byte 1 unused, which is reported as a gap.
            Assert.Equal(new[] { "Request 'R1' has a gap in BYTE at BYTE-POSITION '1'" }, Details("Asam051", Dops() + Pdus("REQUEST", "R1", Coded("SID", 0) + Value("P2", 2, "D8"))));
            // SID at byte 0 and P2 at byte 1 are contiguous, so nothing is reported.
            Assert.Empty(Details("Asam051", Dops() + Pdus("REQUEST", "R1", Coded("SID", 0) + Value("P2", 1, "D8"))));
        }

        [Fact]
        public void Asam091()
        {
            // The service refers to FC_A named "Diag" and FC_B named {0}.
            string layer = "<FUNCT-CLASSS><FUNCT-CLASS ID=\"FC_A\"><SHORT-NAME>Diag</SHORT-NAME></FUNCT-CLASS><FUNCT-CLASS ID=\"FC_B\"><SHORT-NAME>{0}</SHORT-NAME>"
                           + "</FUNCT-CLASS></FUNCT-CLASSS><DIAG-COMMS><DIAG-SERVICE ID=\"DS1\"><SHORT-NAME>DS1</SHORT-NAME><FUNCT-CLASS-REFS>"
                           + "<FUNCT-CLASS-REF ID-REF=\"FC_A\"/><FUNCT-CLASS-REF ID-REF=\"FC_B\"/></FUNCT-CLASS-REFS></DIAG-SERVICE></DIAG-COMMS>";
            // Two referenced classes sharing "Diag" are reported by that name and the service's
            // SHORT-NAME.
            Assert.Equal(new[] { "Multiple FUNCT-CLASSes with same SHORT-NAME 'Diag' are referenced from DIAG-COMM 'DS1'." },
                         Details("Asam091", string.Format(layer, "Diag")));
            // Distinct names pass.
            Assert.Empty(Details("Asam091", string.Format(layer, "Other")));
        }

        [Fact]
        public void Asam100()
        {
            // The attribute lands on ReadVIN, which EV's matching parameter references. Empty
            // response params are enough for this rule.
            Assert.Equal(new[] { "DIAGNOSTIC-CLASS of referenced DIAG-COMM 'ReadVIN' is 'STARTCOMM' instead of 'VARIANTIDENTIFICATION'" },
                         Odx.Details(Odx.Check(Matching(" DIAGNOSTIC-CLASS=\"STARTCOMM\"", "", "")), "Asam100"));
            // VARIANTIDENTIFICATION is the class the rule expects.
            Assert.Empty(Odx.Details(Odx.Check(Matching(" DIAGNOSTIC-CLASS=\"VARIANTIDENTIFICATION\"", "", "")), "Asam100"));
        }

        /// <summary>A REQUEST "Req1" with a CODED-CONST "SID" and a PARAM of that xsi:type named "Echo".</summary>
        private static string RequestWith(string type)
        {
            // Echo keeps the same content whatever its type, so only the xsi:type changes between
            // cases.
            return Dops() + Pdus("REQUEST", "Req1", Coded("SID", 0) + Odx.Param(type, "Echo", "<BYTE-POSITION>1</BYTE-POSITION><REQUEST-BYTE-POS>0</REQUEST-BYTE-POS>"
                                                                              + "<BYTE-LENGTH>1</BYTE-LENGTH><DOP-REF ID-REF=\"D8\"/>"));
        }

        [Fact]
        public void Asam108B()
        {
            // MATCHING-REQUEST-PARAM inside a REQUEST is reported.
            Assert.Equal(new[] { "PARAM 'Echo' of type MATCHING-REQUEST-PARAM in REQUEST 'Req1' is not allowed" },
                         Details("Asam108B", RequestWith("MATCHING-REQUEST-PARAM")));
            // VALUE passes.
            Assert.Empty(Details("Asam108B", RequestWith("VALUE")));
        }

        [Fact]
        public void Asam108B_TableRowsAndReferences()
        {
            // Structure S holds a DYNAMIC param, and table T's row TR refers to S.
            string dops = Odx.Structures("S", Odx.Param("DYNAMIC", "Dyn", ""))
                          + "<TABLES><TABLE ID=\"T\"><SHORT-NAME>T</SHORT-NAME><KEY-DOP-REF ID-REF=\"D8\"/><TABLE-ROW ID=\"TR\"><SHORT-NAME>TR</SHORT-NAME>"
                          + "<KEY>1</KEY><STRUCTURE-REF ID-REF=\"S\"/></TABLE-ROW></TABLE></TABLES>";
            // The request reaches S twice: through the TABLE-KEY on table T, and through a
            // PHYS-CONST whose DOP-REF points at the structure.
            string request = Pdus("REQUEST", "RQ", Odx.Param("TABLE-KEY", "TK", "<BYTE-POSITION>0</BYTE-POSITION><TABLE-REF ID-REF=\"T\"/>")
                                                   + Odx.Param("PHYS-CONST", "PC", "<PHYS-CONSTANT-VALUE>1</PHYS-CONSTANT-VALUE><DOP-REF ID-REF=\"S\"/>"));
            // The detail for the param reached through the table names the row path. The
            // PHYS-CONST is reported for referring to a STRUCTURE.
            Assert.Equal(new[] { "PARAM 'Dyn' of type DYNAMIC in TABLE-ROW 'TR' in REQUEST 'RQ' is not allowed",
                                 "PARAM 'PC' of type PHYS-CONST in REQUEST 'RQ' has invalid reference to a STRUCTURE" },
                         Details("Asam108B", Dops(dops) + request));
        }

        [Fact]
        public void Asam108B_ReferencedEnvData()
        {
            // ENV-DATA-DESC ED selects by param V and lists env data E, which holds an NRC-CONST.
            string envData = "<ENV-DATA-DESCS><ENV-DATA-DESC ID=\"ED\"><SHORT-NAME>ED</SHORT-NAME><PARAM-SNREF SHORT-NAME=\"V\"/><ENV-DATAS>"
                             + "<ENV-DATA-REF ID-REF=\"E\"/></ENV-DATAS></ENV-DATA-DESC></ENV-DATA-DESCS><ENV-DATAS><ENV-DATA ID=\"E\"><SHORT-NAME>E</SHORT-NAME>"
                             + "<PARAMS>" + Odx.Param("NRC-CONST", "Nrc", "") + "</PARAMS></ENV-DATA></ENV-DATAS>";
            // The response's Env param uses ED as its DOP, which pulls in E's params.
            string response = Pdus("POS-RESPONSE", "PR", Value("V", 0, "D8") + Value("Env", 1, "ED"));
            // The NRC-CONST reached through env data is reported against the POS-RESPONSE.
            Assert.Equal(new[] { "PARAM 'Nrc' of type NRC-CONST in POS-RESPONSE 'PR' is not allowed" }, Details("Asam108B", Dops(envData) + response));
        }

        [Fact]
        public void Asam108()
        {
            // Asam108 reports the same MATCHING-REQUEST-PARAM case as Asam108B.
            Assert.Equal(new[] { "PARAM 'Echo' of type MATCHING-REQUEST-PARAM in REQUEST 'Req1' is not allowed" },
                         Details("Asam108", RequestWith("MATCHING-REQUEST-PARAM")));
            // DYNAMIC directly in the request is also reported.
            Assert.Equal(new[] { "PARAM 'Echo' of type DYNAMIC in REQUEST 'Req1' is not allowed" }, Details("Asam108", RequestWith("DYNAMIC")));
            // VALUE passes.
            Assert.Empty(Details("Asam108", RequestWith("VALUE")));
        }

        [Fact]
        public void Asam110()
        {
            // Neither response has VIN, which gives one detail naming the service, not one per
            // response.
            Assert.Equal(new[] { "Referenced parameter 'VIN' does not exist in at least one of the DIAG-SERVICE's 'ReadVIN' POS-RESPONSEs" },
                         Odx.Details(Odx.Check(Matching("", Coded("SID", 0), Coded("SID", 0))), "Asam110"));
            // This is the same input for which Asam023 reports PR_B, yet Asam110 stays empty,
            // because VIN exists in PR_A.
            Assert.Empty(Odx.Details(Odx.Check(Matching("", Coded("SID", 0) + Value("VIN", 1, "D16"), Coded("SID", 0))), "Asam110"));
            // VIN nested in structure S, reached from PR_A through Rec, counts as present.
            Assert.Empty(Odx.Details(Odx.Check(Matching("", Value("Rec", 1, "S"), Coded("SID", 0), Odx.Structures("S", Value("VIN", 0, "D16")))), "Asam110"));
        }

        [Fact]
        public void Asam113()
        {
            // JAVA together with JAR is reported as simultaneous syntaxes.
            Assert.Equal(new[] { "Simultaneous existence of PROG-CODE elements with SYNTAX 'JAVA', 'JAR, 'CLASS'" },
                         Details("Asam113", "<DIAG-COMMS>" + Job(new[] { "JAVA", "", "JAR", "" }) + "</DIAG-COMMS>"));
            // Two JAVA codes are reported with their count.
            Assert.Equal(new[] { "Multiple (2) PROG-CODE elements with SYNTAX 'JAVA'" },
                         Details("Asam113", "<DIAG-COMMS>" + Job(new[] { "JAVA", "", "JAVA", "" }) + "</DIAG-COMMS>"));
            // A single JAVA code passes.
            Assert.Empty(Details("Asam113", "<DIAG-COMMS>" + Job(new[] { "JAVA", "" }) + "</DIAG-COMMS>"));
        }

        [Fact]
        public void Asam115()
        {
            // LenDop takes its length from the LENGTH-KEY param "LK" through
            // PARAM-LENGTH-INFO-TYPE.
            string lenDop = "<DATA-OBJECT-PROP ID=\"LenDop\"><SHORT-NAME>LenDop</SHORT-NAME><COMPU-METHOD><CATEGORY>IDENTICAL</CATEGORY>"
                            + "</COMPU-METHOD><DIAG-CODED-TYPE xsi:type=\"PARAM-LENGTH-INFO-TYPE\" BASE-DATA-TYPE=\"A_BYTEFIELD\"><LENGTH-KEY-REF ID-REF=\"LK\"/>"
                            + "</DIAG-CODED-TYPE><PHYSICAL-TYPE BASE-DATA-TYPE=\"A_BYTEFIELD\"/></DATA-OBJECT-PROP>";
            // LK is a LENGTH-KEY at byte 1 using D8.
            string lengthKey = "<PARAM xsi:type=\"LENGTH-KEY\" ID=\"LK\"><SHORT-NAME>LK</SHORT-NAME><BYTE-POSITION>1</BYTE-POSITION><DOP-REF ID-REF=\"D8\"/></PARAM>";
            // Replace inserts LenDop into the DATA-OBJECT-PROPS. {0} puts LK into the request, and
            // {1} puts it into the response before Data.
            string layer = Dops().Replace("</DATA-OBJECT-PROPS>", lenDop + "</DATA-OBJECT-PROPS>") + Pdus("REQUEST", "Req1", Coded("SID", 0) + "{0}")
                           + Pdus("POS-RESPONSE", "Resp1", Coded("SID", 0) + "{1}" + Value("Data", 2, "LenDop"));
            // LK in the request while LenDop is used in the response is reported.
            Assert.Equal(new[] { "The POS-RESPONSE's 'Resp1' DataObjectProp's 'LenDop' referenced LENGTH-KEY 'LK' is not within the same PDU." },
                         Details("Asam115", string.Format(layer, lengthKey, "")));
            // LK in the same response passes.
            Assert.Empty(Details("Asam115", string.Format(layer, "", lengthKey)));
        }

        [Fact]
        public void Asam118()
        {
            // The RESERVED param has a fixed 8-bit length, and {0} adds a coded value, a coded
            // type, or both.
            string reserved = Pdus("REQUEST", "RQ", Odx.Param("RESERVED", "Res1", "<BYTE-POSITION>0</BYTE-POSITION><BIT-LENGTH>8</BIT-LENGTH>{0}"));
            // A coded type without a value is reported.
            Assert.Equal(new[] { "PARAM 'Res1' of type RESERVED has specified DIAG-CODED-TYPE but no CODED-VALUE" }, Details("Asam118", string.Format(reserved, Odx.Coded8)));
            // A value without a coded type is reported.
            Assert.Equal(new[] { "PARAM 'Res1' of type RESERVED has specified CODED-VALUE but no DIAG-CODED-TYPE" },
                         Details("Asam118", string.Format(reserved, "<CODED-VALUE>0</CODED-VALUE>")));
            // Both together pass.
            Assert.Empty(Details("Asam118", string.Format(reserved, "<CODED-VALUE>0</CODED-VALUE>" + Odx.Coded8)));
        }

        [Fact]
        public void Asam128()
        {
            // {0} is the SYSPARAM value of the SYSTEM param "Date".
            string system = Dops() + Pdus("REQUEST", "RQ", "<PARAM xsi:type=\"SYSTEM\" SYSPARAM=\"{0}\"><SHORT-NAME>Date</SHORT-NAME><BYTE-POSITION>0</BYTE-POSITION>"
                                                             + "<DOP-REF ID-REF=\"D8\"/></PARAM>");
            // Lower-case "year" is reported.
            Assert.Equal(new[] { "Invalid SYSPARAM's 'Date' value 'year' not matching one of the values in the predefined value set" },
                         Details("Asam128", string.Format(system, "year")));
            // Upper-case "YEAR" passes.
            Assert.Empty(Details("Asam128", string.Format(system, "YEAR")));
        }

        [Fact]
        public void Asam131()
        {
            // {0} is the DIAGNOSTIC-CLASS of DS_Clear, which the DYN-ID-DEF-MODE-INFO references
            // through CLEAR-DYN-DEF-MESSAGE-REF.
            string layer = "<DIAG-COMMS><DIAG-SERVICE ID=\"DS_Clear\" DIAGNOSTIC-CLASS=\"{0}\"><SHORT-NAME>DS_Clear</SHORT-NAME></DIAG-SERVICE></DIAG-COMMS>"
                           + "<DYN-DEFINED-SPEC><DYN-ID-DEF-MODE-INFOS><DYN-ID-DEF-MODE-INFO><DEF-MODE>ByIdentifier</DEF-MODE>"
                           + "<CLEAR-DYN-DEF-MESSAGE-REF ID-REF=\"DS_Clear\"/></DYN-ID-DEF-MODE-INFO></DYN-ID-DEF-MODE-INFOS></DYN-DEFINED-SPEC>";
            // Any other class is reported, named through the DEF-MODE "ByIdentifier".
            Assert.Equal(new[] { "DYN-ID-DEF-MODE-INFO 'ByIdentifier' references via CLEAR-DYN-DEF-MESSAGE-REF a service 'DS_Clear' not having DIAGNOSTIC-CLASS CLEAR-DYN-DEF-MESSAGE" },
                         Details("Asam131", string.Format(layer, "READ-DYN-DEFS")));
            // CLEAR-DYN-DEF-MESSAGE passes.
            Assert.Empty(Details("Asam131", string.Format(layer, "CLEAR-DYN-DEF-MESSAGE")));
        }
    }
}
