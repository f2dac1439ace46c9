/*
 * Builds diagnostic-layer documents from string helpers, checks them with Odx.Check, and looks at
 * the texts that Odx.Details returns for one rule id. Layer wraps an element in its plural
 * container, Parents writes inheritance links, Service writes one DIAG-SERVICE and LayerRef writes
 * a cross-document reference. Many tests keep a "{0}" slot in the built text and fill it through
 * string.Format, so that a reported and an unreported case differ in only one spot. Some tests use
 * Assert.Contains, which only requires the expected text to be among the results.
 */
using System.Linq;

using Xunit;

namespace Vector.ODX201AsamRuleSet.Tests
{
    public class LayerTests
    {
        /// <summary>
        /// A separate COMPARAM-SPEC document holding COMPARAM "CP_T1". Tests pass it as a second
        /// document to Odx.Check so that ComparamRef has a target.
        /// </summary>
        private const string ComparamSpec = "<ODX " + Odx.Xsi + " MODEL-VERSION=\"2.0.1\"><COMPARAM-SPEC ID=\"CPS_B\"><SHORT-NAME>CPS_B</SHORT-NAME>"
                                            + "<COMPARAMS><COMPARAM ID=\"CP_T1\"><SHORT-NAME>CP_T1</SHORT-NAME></COMPARAM></COMPARAMS></COMPARAM-SPEC></ODX>";

        /// <summary>
        /// The {0} slot after VALUE takes extra content such as a PROTOCOL-SNREF. Formatting it
        /// with "{0}" leaves a new slot to be filled later.
        /// </summary>
        private const string ComparamRef = "<COMPARAM-REF ID-REF=\"CP_T1\" DOCREF=\"CPS_B\" DOCTYPE=\"COMPARAM-SPEC\"><VALUE>1</VALUE>{0}</COMPARAM-REF>";

        /// <summary>A layer element with ID and SHORT-NAME both set to the id, inside its wrapper (tag + "S").</summary>
        private static string Layer(string tag, string id, string content)
        {
            // Layer("PROTOCOL", "P1", "") gives <PROTOCOLS><PROTOCOL
            // ID="P1"><SHORT-NAME>P1</SHORT-NAME></PROTOCOL></PROTOCOLS>.
            return "<" + tag + "S><" + tag + " ID=\"" + id + "\"><SHORT-NAME>" + id + "</SHORT-NAME>" + content + "</" + tag + "></" + tag + "S>";
        }

        /// <summary>PARENT-REFS with one PARENT-REF per "KIND:ID" pair (KIND as in the xsi:type less "-REF").</summary>
        private static string Parents(params string[] refs)
        {
            string result = "<PARENT-REFS>";
            foreach (string item in refs)
            {
                // Each entry must contain a ':'. "PROTOCOL:P1" becomes ID-REF "P1" with xsi:type
                // "PROTOCOL-REF", and an entry without a colon throws when parts[1] is read.
                string[] parts = item.Split(':');
                result += "<PARENT-REF ID-REF=\"" + parts[1] + "\" xsi:type=\"" + parts[0] + "-REF\"/>";
            }
            return result + "</PARENT-REFS>";
        }

        /// <summary>DIAG-COMMS with one DIAG-SERVICE of that name, attributes and content.</summary>
        private static string Service(string name, string attributes, string content)
        {
            // The service ID is "DS_" plus the name, which the RELATED-DIAG-COMM-REF in Asam058
            // relies on. Attributes follow the ID after a space.
            return "<DIAG-COMMS><DIAG-SERVICE ID=\"DS_" + name + "\" " + attributes + "><SHORT-NAME>" + name + "</SHORT-NAME>" + content
                   + "</DIAG-SERVICE></DIAG-COMMS>";
        }

        private static string LayerRef(string id)
        {
            // The same id serves as ID-REF and DOCREF, so the referenced layer's ID must equal its
            // document name.
            return "ID-REF=\"" + id + "\" DOCREF=\"" + id + "\" DOCTYPE=\"LAYER\"";
        }

        [Fact]
        public void Asam004()
        {
            // This reference is the only difference between the two PROTOCOL variants.
            string specRef = "<COMPARAM-SPEC-REF ID-REF=\"CPS_B\" DOCREF=\"CPS_B\" DOCTYPE=\"COMPARAM-SPEC\"/>";
            // The BASE-VARIANT's service uses CP_T1 from CPS_B and inherits from PROTOCOL "P1".
            // The protocol itself fills the leading {0}.
            string layers = "{0}" + Layer("BASE-VARIANT", "BV1", Service("Read", "", "<COMPARAM-REFS>" + string.Format(ComparamRef, "") + "</COMPARAM-REFS>")
                                                                + Parents("PROTOCOL:P1"));
            string issue = "COMPARAM-REF references a COMPARAM 'CP_T1' lying in a COMPARAM-SPEC 'CPS_B' that is not referenced by the supported PROTOCOL(s).";
            // P1 without a COMPARAM-SPEC-REF does not reach CPS_B, so the COMPARAM-REF is
            // reported.
            Assert.Contains(issue, Odx.Details(Odx.Check(Odx.Container(string.Format(layers, Layer("PROTOCOL", "P1", ""))), ComparamSpec), "Asam004"));
            // With the reference to CPS_B, Asam004 reports nothing.
            Assert.Empty(Odx.Details(Odx.Check(Odx.Container(string.Format(layers, Layer("PROTOCOL", "P1", specRef))), ComparamSpec), "Asam004"));
        }

        [Fact]
        public void Asam027()
        {
            // The chain is BV to FG to UDS. BV thus has FG as a direct parent and UDS as an
            // indirect one.
            string layers = Odx.Container(Layer("PROTOCOL", "UDS", "") + Layer("FUNCTIONAL-GROUP", "FG", Parents("PROTOCOL:UDS"))
                                          + Layer("BASE-VARIANT", "BV", Parents("FUNCTIONAL-GROUP:FG")));
            string vehicle = "<ODX " + Odx.Xsi + " MODEL-VERSION=\"2.0.1\"><VEHICLE-INFO-SPEC ID=\"VIS\"><SHORT-NAME>VIS</SHORT-NAME><VEHICLE-INFORMATIONS>"
                             + "<VEHICLE-INFORMATION><SHORT-NAME>VI</SHORT-NAME><LOGICAL-LINKS><LOGICAL-LINK ID=\"LL_BV\"><SHORT-NAME>LL_BV</SHORT-NAME>"
                             + "{0}<BASE-VARIANT-REF " + LayerRef("BV") + "/></LOGICAL-LINK></LOGICAL-LINKS></VEHICLE-INFORMATION>"
                             + "</VEHICLE-INFORMATIONS></VEHICLE-INFO-SPEC></ODX>";
            // The link references only the BASE-VARIANT, so the text about parent layers is
            // expected.
            string issue = "LOGICAL-LINK 'LL_BV' references a BASE-VARIANT 'BV' inheriting from multiple parent DIAG-LAYERs, but none of these is referenced by the LOGICAL-LINK";
            Assert.Contains(issue, Odx.Details(Odx.Check(layers, string.Format(vehicle, "")), "Asam027"));
            // Adding a PROTOCOL-REF to UDS, one of BV's parents, clears the issue.
            Assert.Empty(Odx.Details(Odx.Check(layers, string.Format(vehicle, "<PROTOCOL-REF " + LayerRef("UDS") + "/>")), "Asam027"));
        }

        [Fact]
        public void Asam029()
        {
            string layers = Odx.Container(Layer("PROTOCOL", "UDS", "") + Layer("BASE-VARIANT", "BV", ""));
            string flash = "<ODX " + Odx.Xsi + " MODEL-VERSION=\"2.0.1\"><FLASH ID=\"FL\"><SHORT-NAME>FL</SHORT-NAME><ECU-MEM-CONNECTORS>"
                           + "<ECU-MEM-CONNECTOR ID=\"EMC\"><SHORT-NAME>EMC</SHORT-NAME><LAYER-REFS><LAYER-REF {0}/></LAYER-REFS></ECU-MEM-CONNECTOR>"
                           + "</ECU-MEM-CONNECTORS></FLASH></ODX>";
            // UDS is a PROTOCOL, so a LAYER-REF to it is reported.
            string issue = "Hierarchy element 'UDS' referenced via LAYER-REF within ECU-MEM-Connector 'EMC' is neither of type BASE-VARIANT nor of type ECU-VARIANT";
            Assert.Contains(issue, Odx.Details(Odx.Check(layers, string.Format(flash, LayerRef("UDS"))), "Asam029"));
            // The same connector pointing at the BASE-VARIANT passes.
            Assert.Empty(Odx.Details(Odx.Check(layers, string.Format(flash, LayerRef("BV"))), "Asam029"));
        }

        [Fact]
        public void Asam039()
        {
            // FG gets no parent unless {0} is filled, so BV's hierarchy through FG lacks a
            // PROTOCOL.
            string layers = Layer("PROTOCOL", "P", "") + Layer("FUNCTIONAL-GROUP", "FG", "{0}") + Layer("BASE-VARIANT", "BV", Parents("FUNCTIONAL-GROUP:FG"));
            Assert.Equal(new[] { "DIAG-LAYER 'BV' has no PROTOCOL in its inheritance hierarchy" },
                         Odx.Details(Odx.Check(Odx.Container(string.Format(layers, ""))), "Asam039"));
            // Giving FG the parent P puts a PROTOCOL into BV's hierarchy.
            Assert.Empty(Odx.Details(Odx.Check(Odx.Container(string.Format(layers, Parents("PROTOCOL:P")))), "Asam039"));
        }

        [Fact]
        public void Asam047()
        {
            // The first ref gets empty content. The second keeps a "{0}" slot, so the later format
            // touches only the second ref.
            string refs = "<COMPARAM-REFS>" + string.Format(ComparamRef, "") + string.Format(ComparamRef, "{0}") + "</COMPARAM-REFS>";
            string issue = "COMPARAM-REF referencing COMPARAM 'CP_T1', referencing no PROTOCOL, is assigned multiple values";
            // Two values for CP_T1 with no PROTOCOL-SNREF on either ref are reported.
            Assert.Contains(issue, Odx.Details(Odx.Check(Odx.BaseVariant(string.Format(refs, "")), ComparamSpec), "Asam047"));
            string withProtocol = string.Format(refs, "<PROTOCOL-SNREF SHORT-NAME=\"P\"/>");
            // Only the second ref names protocol "P", so the two values no longer share the
            // no-protocol case. This case needs P in the document, hence Odx.Container with both
            // layers instead of Odx.BaseVariant.
            Assert.Empty(Odx.Details(Odx.Check(Odx.Container(Layer("PROTOCOL", "P", "") + Layer("BASE-VARIANT", "BV", withProtocol)), ComparamSpec), "Asam047"));
        }

        [Fact]
        public void Asam048()
        {
            // EV's PARENT-REF to BV excludes "EcuReset" from inheritance.
            string notInherited = "<PARENT-REFS><PARENT-REF ID-REF=\"BV\" xsi:type=\"BASE-VARIANT-REF\"><NOT-INHERITED-DIAG-COMMS><NOT-INHERITED-DIAG-COMM>"
                                  + "<DIAG-COMM-SNREF SHORT-NAME=\"EcuReset\"/></NOT-INHERITED-DIAG-COMM></NOT-INHERITED-DIAG-COMMS></PARENT-REF></PARENT-REFS>";
            string layers = Layer("BASE-VARIANT", "BV", Service("EcuReset", "IS-MANDATORY=\"{0}\"", "")) + Layer("ECU-VARIANT", "EV", notInherited);
            // Excluding a service whose IS-MANDATORY is "true" is reported.
            Assert.Contains("The NOT-INHERITED-DIAG-COMM's 'EcuReset' IS-MANDATORY flag is set to true",
                            Odx.Details(Odx.Check(Odx.Container(string.Format(layers, "true"))), "Asam048"));
            // With IS-MANDATORY "false", the exclusion passes.
            Assert.Empty(Odx.Details(Odx.Check(Odx.Container(string.Format(layers, "false"))), "Asam048"));
        }

        [Fact]
        public void Asam049()
        {
            // EV inherits from BV and defines its own "ReadDTC", the same name as BV's service,
            // which carries the IS-FINAL slot.
            string layers = Layer("BASE-VARIANT", "BV", Service("ReadDTC", "IS-FINAL=\"{0}\"", "")) + Layer("ECU-VARIANT", "EV", Service("ReadDTC", "", "") + Parents("BASE-VARIANT:BV"));
            var issues = Odx.Check(Odx.Container(string.Format(layers, "true")));
            // Exactly one Asam049 issue is reported, and the XPath assertion below places it in
            // the ECU-VARIANT.
            Assert.Single(Odx.Details(issues, "Asam049"));
            Assert.StartsWith("IS-FINAL = true although inheriting DIAG-COMMs exist", Odx.Details(issues, "Asam049")[0]);
            Assert.Contains("ECU-VARIANT", issues.First(issue => issue.Id == "Asam049").XPath);
            // IS-FINAL "false" allows the redefinition.
            Assert.Empty(Odx.Details(Odx.Check(Odx.Container(string.Format(layers, "false"))), "Asam049"));
        }

        [Fact]
        public void Asam050()
        {
            // The {0} slot gives the PROTOCOL a parent.
            string layers = Layer("PROTOCOL", "P1", "{0}") + Layer("FUNCTIONAL-GROUP", "FG1", "");
            // A FUNCTIONAL-GROUP parent of a PROTOCOL is reported.
            Assert.Contains("Only ECU-SHARED-DATA PARENT-REFs are allowed, the PARENT-REF 'FG1' is not valid.",
                            Odx.Details(Odx.Check(Odx.Container(string.Format(layers, Parents("FUNCTIONAL-GROUP:FG1")))), "Asam050"));
            // A PROTOCOL without parents passes.
            Assert.Empty(Odx.Details(Odx.Check(Odx.Container(string.Format(layers, ""))), "Asam050"));
        }

        [Fact]
        public void Asam055()
        {
            // EV inherits from BV, and BV inherits from ESD, so ESD is in EV's hierarchy without
            // an import.
            string layers = Layer("ECU-SHARED-DATA", "ESD", "") + Layer("BASE-VARIANT", "BV", Parents("ECU-SHARED-DATA:ESD"))
                            + Layer("ECU-VARIANT", "EV", "{0}" + Parents("BASE-VARIANT:BV"));
            // An IMPORT-REF to ESD in EV is reported, because ESD is already reached through BV.
            Assert.Contains("DIAG-LAYER 'EV' imports ECU-SHARED-DATA 'ESD' although it's in its inheritance hierarchy",
                            Odx.Details(Odx.Check(Odx.Container(string.Format(layers, "<IMPORT-REFS><IMPORT-REF ID-REF=\"ESD\"/></IMPORT-REFS>"))), "Asam055"));
            // Without the import, nothing is reported.
            Assert.Empty(Odx.Details(Odx.Check(Odx.Container(string.Format(layers, ""))), "Asam055"));
        }

        [Fact]
        public void Asam058()
        {
            string layers = Odx.Container(Layer("BASE-VARIANT", "BV", Service("Flash", "", "")));
            string flash = "<ODX " + Odx.Xsi + " MODEL-VERSION=\"2.0.1\"><FLASH ID=\"FL\"><SHORT-NAME>FL</SHORT-NAME><ECU-MEM-CONNECTORS>"
                           + "<ECU-MEM-CONNECTOR ID=\"EMC\"><SHORT-NAME>EMC</SHORT-NAME><SESSION-DESCS><SESSION-DESC><SHORT-NAME>SD</SHORT-NAME>"
                           + "<DIAG-COMM-SNREF SHORT-NAME=\"{0}\"/></SESSION-DESC></SESSION-DESCS><LAYER-REFS><LAYER-REF " + LayerRef("BV") + "/></LAYER-REFS>"
                           + "</ECU-MEM-CONNECTOR></ECU-MEM-CONNECTORS></FLASH></ODX>";
            // The SESSION-DESC names a DIAG-COMM that BV, the connector's layer, does not hold.
            Assert.Contains("Referenced DIAG-COMM as target of SNREF is not resolveable and not contained in the data pool of the current layer",
                            Odx.Details(Odx.Check(layers, string.Format(flash, "NoSuchService")), "Asam058"));
            // "Flash" is BV's service, so the SNREF resolves.
            Assert.Empty(Odx.Details(Odx.Check(layers, string.Format(flash, "Flash")), "Asam058"));
            // A SESSION-DESC without any DIAG-COMM-SNREF is not reported either.
            Assert.Empty(Odx.Details(Odx.Check(layers, string.Format(flash, "Flash").Replace("<DIAG-COMM-SNREF SHORT-NAME=\"Flash\"/>", "")), "Asam058"));
            // {0} fills both the DOCREF and the "DS_" ID of the target, which matches how Service
            // and Layer name things.
            string related = "<RELATED-DIAG-COMM-REFS><RELATED-DIAG-COMM-REF ID-REF=\"DS_{0}\" DOCREF=\"{0}\" DOCTYPE=\"LAYER\"><RELATION-TYPE>x</RELATION-TYPE>"
                             + "</RELATED-DIAG-COMM-REF></RELATED-DIAG-COMM-REFS>";
            string other = Layer("BASE-VARIANT", "BV2", Service("BV2", "", ""));
            // BV's service links to DS_BV2 in layer BV2, which BV does not inherit, so exactly
            // this message comes back.
            Assert.Equal(new[] { "DIAG-COMM 'BV2' as target of ODX-LINK or SNREF is not contained in the data pool of the current layer 'BV'" },
                         Odx.Details(Odx.Check(Odx.Container(Layer("BASE-VARIANT", "BV", Service("BV", "", string.Format(related, "BV2"))) + other)), "Asam058"));
            // A link to BV's own service DS_BV stays inside BV's data pool.
            Assert.Empty(Odx.Details(Odx.Check(Odx.Container(Layer("BASE-VARIANT", "BV", Service("BV", "", string.Format(related, "BV"))) + other)), "Asam058"));
        }

        [Fact]
        public void Asam096()
        {
            // The {0} slot puts content inside the PROTOCOL's own service.
            string layers = Layer("PROTOCOL", "PR_UDS", Service("DS1", "", "{0}"));
            // A PROTOCOL-SNREF inside a PROTOCOL's service is reported, naming that protocol.
            Assert.Contains("In the PROTOCOL 'PR_UDS' is a PROTOCOL-SNREF not allowed.",
                            Odx.Details(Odx.Check(Odx.Container(string.Format(layers, "<PROTOCOL-SNREFS><PROTOCOL-SNREF SHORT-NAME=\"PR_UDS\"/></PROTOCOL-SNREFS>"))), "Asam096"));
            Assert.Empty(Odx.Details(Odx.Check(Odx.Container(string.Format(layers, ""))), "Asam096"));
        }

        [Fact]
        public void Asam104()
        {
            // BV's "Start1" is always STARTCOMM. P's "Start2", which BV inherits, takes its class
            // from {0}.
            string layers = Layer("PROTOCOL", "P", Service("Start2", "DIAGNOSTIC-CLASS=\"{0}\"", ""))
                            + Layer("BASE-VARIANT", "BV", Service("Start1", "DIAGNOSTIC-CLASS=\"STARTCOMM\"", "") + Parents("PROTOCOL:P"));
            // With both STARTCOMM, BV holds two such DIAG-COMMs while P holds one, so one issue is
            // expected.
            var details = Odx.Details(Odx.Check(Odx.Container(string.Format(layers, "STARTCOMM"))), "Asam104");
            Assert.Single(details);
            // The names may come in either order, so both texts are accepted.
            Assert.Contains(details[0], new[]
                {
                    "Multiple DIAG-COMMs 'Start1', 'Start2' have DIAGNOSTIC-CLASS STARTCOMM within DIAG-LAYER 'BV'",
                    "Multiple DIAG-COMMs 'Start2', 'Start1' have DIAGNOSTIC-CLASS STARTCOMM within DIAG-LAYER 'BV'"
                });
            // STOPCOMM on Start2 leaves only one STARTCOMM in BV.
            Assert.Empty(Odx.Details(Odx.Check(Odx.Container(string.Format(layers, "STOPCOMM"))), "Asam104"));
        }

        [Fact]
        public void Asam105()
        {
            // BV imports ESD and so holds ReadDTC_B next to its own ReadDTC_A, which is always
            // DEFAULT-FAULT-READ.
            string layers = Layer("ECU-SHARED-DATA", "ESD", Service("ReadDTC_B", "SEMANTIC=\"{0}\"", ""))
                            + Layer("BASE-VARIANT", "BV", Service("ReadDTC_A", "SEMANTIC=\"DEFAULT-FAULT-READ\"", "")
                                                          + "<IMPORT-REFS><IMPORT-REF ID-REF=\"ESD\"/></IMPORT-REFS>");
            var details = Odx.Details(Odx.Check(Odx.Container(string.Format(layers, "DEFAULT-FAULT-READ"))), "Asam105");
            Assert.Single(details);
            // The order of the names is not fixed, so each name is checked separately and only the
            // ending of the text is compared exactly.
            Assert.Contains("'ReadDTC_A'", details[0]);
            Assert.Contains("'ReadDTC_B'", details[0]);
            Assert.EndsWith("have SEMANTIC = DEFAULT-FAULT-READ within DIAG-LAYER 'BV'", details[0]);
            // A different SEMANTIC on the imported service leaves one DEFAULT-FAULT-READ service
            // in BV.
            Assert.Empty(Odx.Details(Odx.Check(Odx.Container(string.Format(layers, "FAULT-READ"))), "Asam105"));
        }
    }
}
