/*
 * Tests the naming and reference rules by building small ODX documents as strings, checking them
 * with every rule, and comparing the details reported under one rule id. Most tests pair a
 * document that must give an exact list of details with a nearly identical one that must give
 * none, so the only difference between the two strings is the case the rule catches. The local
 * Service and Details helpers wrap Odx.BaseVariant, Odx.Check and Odx.Details. Details passes all
 * its documents to one Odx.Check call, so references between documents resolve, and each run must
 * also load without failures.
 */
using System.Collections.Generic;

using Xunit;

namespace Vector.ODX201AsamRuleSet.Tests
{
    /// <summary>
    /// Every test builds fresh documents and shares no fields, so no test depends on another's
    /// files.
    /// </summary>
    public class NameAndReferenceTests
    {
        /// <summary>A BASE-VARIANT "BV" with one DIAG-SERVICE of that SHORT-NAME and extra content.</summary>
        private static string Service(string shortName, string content = "")
        {
            // The DIAG-SERVICE always has ID "DS", and the extra content goes after its
            // SHORT-NAME. One Service per document keeps that ID unique.
            return Odx.BaseVariant("<DIAG-COMMS><DIAG-SERVICE ID=\"DS\"><SHORT-NAME>" + shortName + "</SHORT-NAME>" + content
                                   + "</DIAG-SERVICE></DIAG-COMMS>");
        }

        /// <summary>The details of a rule's issues for the documents.</summary>
        private static List<string> Details(string ruleId, params string[] documents)
        {
            // Issues are filtered by exact rule id, and their order is the order the check reports
            // them, which the Equal assertions depend on.
            return Odx.Details(Odx.Check(documents), ruleId);
        }

        [Fact]
        public void Asam001()
        {
            // The {0} slot receives the LANGUAGE value under test.
            string admin = "<ADMIN-DATA><LANGUAGE>{0}</LANGUAGE></ADMIN-DATA>";
            // Contains is used rather than Equal, so further Asam001 details for this document
            // would not fail the test.
            Assert.Contains("LANGUAGE is 'en'", Odx.Details(Odx.Check(Odx.BaseVariant(string.Format(admin, "en"))), "Asam001"));
            // The value "deu" produces no Asam001 issue, while "en" does.
            Assert.Empty(Odx.Details(Odx.Check(Odx.BaseVariant(string.Format(admin, "deu"))), "Asam001"));
        }

        [Fact]
        public void Asam003()
        {
            // A hyphen in the SHORT-NAME is reported once with the full name. The underscore form
            // below passes.
            Assert.Equal(new[] { "SHORT-NAME 'Read-DTC' does not match the naming convention" }, Details("Asam003", Service("Read-DTC")));
            Assert.Empty(Details("Asam003", Service("Read_DTC")));
            // A COMPARAM-REF with a VALUE inside the service adds no Asam003 detail, although it
            // has no SHORT-NAME. Its target "CP" is not defined, and the run must still load
            // without failures.
            Assert.Empty(Details("Asam003", Service("Read_DTC", "<COMPARAM-REFS><COMPARAM-REF ID-REF=\"CP\"><VALUE>1</VALUE></COMPARAM-REF></COMPARAM-REFS>")));
        }

        /// <summary>An empty SHORT-NAME is reported once; SWITCH-KEY and MEM, which have no SHORT-NAME in ODX, are not reported.</summary>
        [Fact]
        public void Asam003_MissingShortName()
        {
            // The MUX's SWITCH-KEY has no SHORT-NAME element, and the UNIT has an empty one. Only
            // the UNIT is meant to be reported.
            string dictionary = "<DIAG-DATA-DICTIONARY-SPEC><MUXS><MUX ID=\"M\"><SHORT-NAME>M</SHORT-NAME><SWITCH-KEY><BYTE-POSITION>0</BYTE-POSITION>"
                                + "<DATA-OBJECT-PROP-REF ID-REF=\"D\"/></SWITCH-KEY></MUX></MUXS><UNIT-SPEC><UNITS><UNIT ID=\"U\"><SHORT-NAME/>"
                                + "<DISPLAY-NAME>s</DISPLAY-NAME></UNIT></UNITS></UNIT-SPEC></DIAG-DATA-DICTIONARY-SPEC>";
            // This second document declares no xsi namespace because it uses no xsi attributes.
            // Its MEM has no SHORT-NAME.
            string flash = "<ODX MODEL-VERSION=\"2.0.1\"><FLASH ID=\"F\"><SHORT-NAME>F</SHORT-NAME><ECU-MEMS><ECU-MEM ID=\"EM\"><SHORT-NAME>EM</SHORT-NAME>"
                           + "<MEM><SESSIONS/></MEM></ECU-MEM></ECU-MEMS></FLASH></ODX>";
            // Both documents go through one check, and exactly one detail results, from the empty
            // UNIT SHORT-NAME.
            Assert.Equal(new[] { "SHORT-NAME is missing" }, Details("Asam003", Odx.BaseVariant(dictionary), flash));
        }

        [Fact]
        public void Asam024()
        {
            // The {0} slot goes inside the COMPARAM's DATA-OBJECT-PROP-REF, so it either adds
            // DOCREF attributes or leaves a plain local reference.
            string spec = "<ODX " + Odx.Xsi + " MODEL-VERSION=\"2.0.1\"><COMPARAM-SPEC ID=\"CPS\"><SHORT-NAME>CPS_A</SHORT-NAME>"
                          + "<COMPARAMS><COMPARAM ID=\"CP\" CPTYPE=\"STANDARD\" PARAM-CLASS=\"TIMING\"><SHORT-NAME>CP_Timeout</SHORT-NAME>"
                          + "<PHYSICAL-DEFAULT-VALUE>5</PHYSICAL-DEFAULT-VALUE><DATA-OBJECT-PROP-REF ID-REF=\"DOP_ms\"{0}/></COMPARAM></COMPARAMS>"
                          + "<DATA-OBJECT-PROPS><DATA-OBJECT-PROP ID=\"DOP_ms\"><SHORT-NAME>DOP_ms</SHORT-NAME></DATA-OBJECT-PROP></DATA-OBJECT-PROPS>"
                          + "</COMPARAM-SPEC></ODX>";
            // The container "DLC" also defines a DOP_ms, so a DOCREF to it resolves outside the
            // COMPARAM-SPEC.
            string other = Odx.BaseVariant("<DIAG-DATA-DICTIONARY-SPEC><DATA-OBJECT-PROPS><DATA-OBJECT-PROP ID=\"DOP_ms\"><SHORT-NAME>DOP_ms</SHORT-NAME>"
                                           + "</DATA-OBJECT-PROP></DATA-OBJECT-PROPS></DIAG-DATA-DICTIONARY-SPEC>");
            // With DOCREF pointing at the container, the target lies outside the spec, and the
            // spec is reported by its SHORT-NAME CPS_A.
            Assert.Equal(new[] { "COMPARAM-SPEC 'CPS_A' does not contain its referenced DATA-OBJECT-PROP 'DOP_ms'" },
                         Details("Asam024", string.Format(spec, " DOCREF=\"DLC\" DOCTYPE=\"CONTAINER\""), other));
            // Without DOCREF, the spec's own DOP_ms is the target, so nothing is reported.
            Assert.Empty(Details("Asam024", string.Format(spec, ""), other));
        }

        [Fact]
        public void Asam031()
        {
            // BV1 refers to DS2, which lives only in the sibling base variant BV2 and is not
            // inherited by BV1.
            string layers = "<BASE-VARIANTS><BASE-VARIANT ID=\"BV1\"><SHORT-NAME>BV1</SHORT-NAME><COMPARAM-REFS><COMPARAM-REF ID-REF=\"DS2\"/>"
                            + "</COMPARAM-REFS></BASE-VARIANT><BASE-VARIANT ID=\"BV2\"><SHORT-NAME>BV2</SHORT-NAME><DIAG-COMMS>"
                            + "<DIAG-SERVICE ID=\"DS2\"><SHORT-NAME>DS2</SHORT-NAME></DIAG-SERVICE></DIAG-COMMS></BASE-VARIANT></BASE-VARIANTS>";
            // The expected text keeps the doubled quote after 'DS2' exactly as the rule emits it.
            Assert.Equal(new[] { "Target of odx-link 'ID-REF 'DS2'' is not contained in the data pool of the current layer 'BV1'" },
                         Details("Asam031", Odx.Container(layers)));
            // EV inherits from BV2, so DS2 is in its pool, and its own identical reference must
            // add no detail.
            string child = "<ECU-VARIANTS><ECU-VARIANT ID=\"EV\"><SHORT-NAME>EV</SHORT-NAME><COMPARAM-REFS><COMPARAM-REF ID-REF=\"DS2\"/>"
                           + "</COMPARAM-REFS><PARENT-REFS><PARENT-REF xsi:type=\"BASE-VARIANT-REF\" ID-REF=\"BV2\"/></PARENT-REFS></ECU-VARIANT></ECU-VARIANTS>";
            // The result is still the single BV1 detail, which shows that EV's reference passes.
            Assert.Equal(new[] { "Target of odx-link 'ID-REF 'DS2'' is not contained in the data pool of the current layer 'BV1'" },
                         Details("Asam031", Odx.Container(layers + child)));
        }

        [Fact]
        public void Asam032()
        {
            // Two slots hold two STRUCTURE elements side by side.
            string structures = "<DIAG-DATA-DICTIONARY-SPEC><STRUCTURES>{0}{1}</STRUCTURES></DIAG-DATA-DICTIONARY-SPEC>";
            // {0} is both the ID and the SHORT-NAME of the structure, and {1} is the DOP-REF
            // target of its one VALUE param.
            string structure = "<STRUCTURE ID=\"{0}\"><SHORT-NAME>{0}</SHORT-NAME><PARAMS><PARAM xsi:type=\"VALUE\"><SHORT-NAME>P</SHORT-NAME>"
                               + "<BYTE-POSITION>0</BYTE-POSITION><DOP-REF ID-REF=\"{1}\"/></PARAM></PARAMS></STRUCTURE>";
            // S1 refers to S2 and S2 refers to S1, so the cycle closes after two steps.
            string cyclic = string.Format(structures, string.Format(structure, "S1", "S2"), string.Format(structure, "S2", "S1"));
            // Each structure in the cycle is reported once, in document order.
            Assert.Equal(new[] { "STRUCTURE 'S1' is cyclic referenced by itself", "STRUCTURE 'S2' is cyclic referenced by itself" },
                         Details("Asam032", Odx.BaseVariant(cyclic)));
            // S1 → S2 → D has no cycle. D is defined nowhere, yet Asam032 stays empty for this
            // chain.
            string chain = string.Format(structures, string.Format(structure, "S1", "S2"), string.Format(structure, "S2", "D"));
            Assert.Empty(Details("Asam032", Odx.BaseVariant(chain)));
        }

        [Fact]
        public void Asam033()
        {
            // {0} is the COMPARAM-REF target. The layer also defines UNIT "U", which gives the
            // second case a target of the wrong kind.
            string layer = "<COMPARAM-REFS><COMPARAM-REF ID-REF=\"{0}\"/></COMPARAM-REFS><DIAG-DATA-DICTIONARY-SPEC><UNIT-SPEC><UNITS>"
                           + "<UNIT ID=\"U\"><SHORT-NAME>U</SHORT-NAME><DISPLAY-NAME>s</DISPLAY-NAME></UNIT></UNITS></UNIT-SPEC></DIAG-DATA-DICTIONARY-SPEC>";
            // A target that does not exist at all is reported as referencing nothing.
            Assert.Equal(new[] { "odx-link: ID-REF 'CP_DoesNotExist'' references no target" },
                         Details("Asam033", Odx.BaseVariant(string.Format(layer, "CP_DoesNotExist"))));
            // A target that exists but is a UNIT is reported as an incompatible kind, not as
            // missing.
            Assert.Equal(new[] { "odx-link: ID-REF 'U'' references a UNIT. But this is not a compatible target." },
                         Details("Asam033", Odx.BaseVariant(string.Format(layer, "U"))));
        }

        [Fact]
        public void Asam036()
        {
            // 128 characters is one more than the maximum of 127 quoted in the detail.
            string name = new string('A', 128);
            Assert.Equal(new[] { "SHORT-NAME '" + name + "' has the length 128, but maximum is 127" }, Details("Asam036", Service(name)));
            // Removing one character gives 127 characters, which passes.
            Assert.Empty(Details("Asam036", Service(name.Substring(1))));
            // The same long name goes on three element kinds: FUNCT-CLASS, NEG-RESPONSE and
            // GLOBAL-NEG-RESPONSE.
            string layer = "<FUNCT-CLASSS><FUNCT-CLASS ID=\"FC\"><SHORT-NAME>{0}</SHORT-NAME></FUNCT-CLASS></FUNCT-CLASSS><NEG-RESPONSES>"
                           + "<NEG-RESPONSE ID=\"NR\"><SHORT-NAME>{0}</SHORT-NAME></NEG-RESPONSE></NEG-RESPONSES><GLOBAL-NEG-RESPONSES>"
                           + "<GLOBAL-NEG-RESPONSE ID=\"GR\"><SHORT-NAME>{0}</SHORT-NAME></GLOBAL-NEG-RESPONSE></GLOBAL-NEG-RESPONSES>";
            // Three details mean each of the three elements is reported, even though the names are
            // identical.
            Assert.Equal(3, Details("Asam036", Odx.BaseVariant(string.Format(layer, name))).Count);
        }

        [Fact]
        public void Asam056()
        {
            // The PARAM has no xsi declaration of its own. It relies on the one Odx.Container puts
            // on the ODX root.
            string param = "<PARAM xsi:type=\"CODED-CONST\"><SHORT-NAME>X</SHORT-NAME><BYTE-POSITION>0</BYTE-POSITION><CODED-VALUE>1</CODED-VALUE>"
                           + Odx.Coded8 + "</PARAM>";
            // The two slots take the two PARAMs of request R1.
            string request = "<REQUESTS><REQUEST ID=\"R1\"><SHORT-NAME>R1</SHORT-NAME><PARAMS>{0}{1}</PARAMS></REQUEST></REQUESTS>";
            // The same PARAM twice gives one detail with the count 2, not one detail per copy.
            Assert.Equal(new[] { "CODED-CONST elements with duplicate (2 appearances) SHORT-NAME 'X' within their context." },
                         Details("Asam056", Odx.BaseVariant(string.Format(request, param, param))));
            // Replacing ">X<" matches only the SHORT-NAME text, which renames the second param to
            // Y and removes the duplicate.
            Assert.Empty(Details("Asam056", Odx.BaseVariant(string.Format(request, param, param.Replace(">X<", ">Y<")))));
        }

        [Fact]
        public void Asam103()
        {
            // The ECU-VARIANT's parent is the PROTOCOL PR_UDS, and {0} sets the xsi:type of the
            // PARENT-REF.
            string layers = "<PROTOCOLS><PROTOCOL ID=\"PR_UDS\"><SHORT-NAME>PR_UDS</SHORT-NAME></PROTOCOL></PROTOCOLS><ECU-VARIANTS><ECU-VARIANT ID=\"EV\">"
                            + "<SHORT-NAME>EV</SHORT-NAME><PARENT-REFS><PARENT-REF xsi:type=\"{0}\" ID-REF=\"PR_UDS\"/></PARENT-REFS></ECU-VARIANT></ECU-VARIANTS>";
            // Typing the reference as BASE-VARIANT-REF while the target is a PROTOCOL is reported.
            Assert.Equal(new[] { "PARENT-REFs xsi:type-attribute is invalid and should be 'PROTOCOL-REF'" },
                         Details("Asam103", Odx.Container(string.Format(layers, "BASE-VARIANT-REF"))));
            // The matching PROTOCOL-REF type gives no issue.
            Assert.Empty(Details("Asam103", Odx.Container(string.Format(layers, "PROTOCOL-REF"))));
        }

        [Fact]
        public void Asam120()
        {
            // The upper-case prefix GEN3D_ is reported.
            Assert.Equal(new[] { "SHORT-NAME 'GEN3D_ReadData' has prefix 'GEN3D_'" }, Details("Asam120", Service("GEN3D_ReadData")));
            // The lower-case prefix is not reported, so the match is case-sensitive.
            Assert.Empty(Details("Asam120", Service("gen3d_ReadData")));
        }

        [Fact]
        public void Asam127()
        {
            // 256 characters is one over the limit of 255.
            string longName = new string('L', 256);
            Assert.Equal(new[] { "LONG-NAME '" + longName + "' with length 256 has more than 255 characters" },
                         Details("Asam127", Service("S", "<LONG-NAME>" + longName + "</LONG-NAME>")));
            // 255 characters passes.
            Assert.Empty(Details("Asam127", Service("S", "<LONG-NAME>" + longName.Substring(1) + "</LONG-NAME>")));
            // A FLASHDATA in a separate FLASH document carries the over-long LONG-NAME.
            string flash = "<ODX " + Odx.Xsi + " MODEL-VERSION=\"2.0.1\"><FLASH ID=\"F\"><SHORT-NAME>F</SHORT-NAME><FLASHDATAS><FLASHDATA xsi:type=\"INTERN-FLASHDATA\" ID=\"FD\">"
                           + "<SHORT-NAME>FD</SHORT-NAME><LONG-NAME>" + longName + "</LONG-NAME></FLASHDATA></FLASHDATAS></FLASH></ODX>";
            // One issue shows that LONG-NAMEs in FLASH documents are checked too.
            Assert.Single(Details("Asam127", flash));
        }
    }
}
