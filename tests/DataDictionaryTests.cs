/*
 * Exercises the data-dictionary rules of the ASAM ODX 2.0.1 rule set with xUnit facts. Each fact
 * builds a small ODX fragment as a string, runs the checker over a base variant made from it and
 * asserts on the detail messages of one rule. Private builders produce the pieces: DOPs, MUXs with
 * CASEs, TABLEs with rows, ENV-DATA-DESCs, requests and responses. Check then concatenates them
 * into one dictionary, so every fact relies on the IDs the builders fix, such as DOP "D", MUX "M"
 * and STRUCTURE "S". Most facts pair a document that must yield a given message with a near copy,
 * differing in one value, that must yield none for that rule.
 */
using System.Collections.Generic;

using Vector.ODX201Rules;

using Xunit;

namespace Vector.ODX201AsamRuleSet.Tests
{
    /// <summary>
    /// Each fact is named after the rule ID whose details it reads back, so adding a rule means
    /// adding a fact with a matching name and ID string.
    /// </summary>
    public class DataDictionaryTests
    {
        /// <summary>Checks a BASE-VARIANT "BV" whose DIAG-DATA-DICTIONARY-SPEC holds dataDictionary, followed by rest.</summary>
        private static IList<Issue> Check(string dataDictionary, string rest = "")
        {
            // The optional rest carries requests, responses or a DYN-DEFINED-SPEC that point at
            // IDs defined in the dictionary part, so both strings must agree on those IDs.
            return Odx.Check(Odx.Spec(dataDictionary, rest));
        }

        /// <summary>DATA-OBJECT-PROPS with one DOP of that physical BASE-DATA-TYPE.</summary>
        private static string Dops(string id, string physicalType)
        {
            // The coded side is fixed to an 8-bit A_UINT32 STANDARD-LENGTH-TYPE with an IDENTICAL
            // compu method, so only the physical base type varies between facts. The ID is also
            // used as the SHORT-NAME.
            return "<DATA-OBJECT-PROPS><DATA-OBJECT-PROP ID=\"" + id + "\"><SHORT-NAME>" + id + "</SHORT-NAME>"
                   + "<COMPU-METHOD><CATEGORY>IDENTICAL</CATEGORY></COMPU-METHOD>"
                   + "<DIAG-CODED-TYPE " + Odx.Xsi + " xsi:type=\"STANDARD-LENGTH-TYPE\" BASE-DATA-TYPE=\"A_UINT32\"><BIT-LENGTH>8</BIT-LENGTH></DIAG-CODED-TYPE>"
                   + "<PHYSICAL-TYPE BASE-DATA-TYPE=\"" + physicalType + "\"/></DATA-OBJECT-PROP></DATA-OBJECT-PROPS>";
        }

        /// <summary>MUXS with MUX "M" switching on DOP "D" and the given CASES content.</summary>
        private static string Mux(string cases)
        {
            // The MUX and its switch key both sit at byte 0, and the key always refers to DOP "D",
            // so callers must also supply Dops("D", ...) for that reference to resolve. Passing an
            // empty string gives a MUX with neither CASES nor DEFAULT-CASE.
            return "<MUXS><MUX ID=\"M\"><SHORT-NAME>M</SHORT-NAME><BYTE-POSITION>0</BYTE-POSITION>"
                   + "<SWITCH-KEY><BYTE-POSITION>0</BYTE-POSITION><DATA-OBJECT-PROP-REF ID-REF=\"D\"/></SWITCH-KEY>" + cases + "</MUX></MUXS>";
        }

        /// <summary>
        /// Limits are inserted as raw text, so reversed, non-numeric or string limits reach the
        /// checker unchanged. When structureRef is given, it is placed between SHORT-NAME and the
        /// limits.
        /// </summary>
        private static string Case(string name, string lower, string upper, string structureRef = "")
        {
            return "<CASE><SHORT-NAME>" + name + "</SHORT-NAME>" + structureRef + "<LOWER-LIMIT>" + lower + "</LOWER-LIMIT><UPPER-LIMIT>" + upper + "</UPPER-LIMIT></CASE>";
        }

        /// <summary>
        /// The attributes text must begin with a space, as in " SEMANTIC=\"DYN-ID\"", because it is
        /// appended directly after the closing quote of the ID attribute.
        /// </summary>
        private static string Table(string name, string content, string attributes = "")
        {
            return "<TABLE ID=\"" + name + "\"" + attributes + "><SHORT-NAME>" + name + "</SHORT-NAME>" + content + "</TABLE>";
        }

        private static string Row(string name, string key)
        {
            // The key text is inserted verbatim, so a caller can pass "{0}" and fill it later with
            // string.Format to vary one row between the failing and passing case.
            return "<TABLE-ROW ID=\"" + name + "\"><SHORT-NAME>" + name + "</SHORT-NAME><KEY>" + key + "</KEY></TABLE-ROW>";
        }

        [Fact]
        public void Asam015()
        {
            // MAX-NUMBER-OF-ITEMS is fixed at 3 and the minimum is formatted in. A minimum of 4
            // exceeds the maximum and must be reported, while 3 equals it and is accepted.
            string field = "<END-OF-PDU-FIELDS><END-OF-PDU-FIELD ID=\"F\"><SHORT-NAME>F</SHORT-NAME><BASIC-STRUCTURE-REF ID-REF=\"S\"/>"
                           + "<MAX-NUMBER-OF-ITEMS>3</MAX-NUMBER-OF-ITEMS><MIN-NUMBER-OF-ITEMS>{0}</MIN-NUMBER-OF-ITEMS></END-OF-PDU-FIELD></END-OF-PDU-FIELDS>";
            Assert.Contains("END-OF-PDU-FIELD/MIN-NUMBER-OF-ITEMS = 4, END-OF-PDU-FIELD/MAX-NUMBER-OF-ITEMS = 3",
                            Odx.Details(Check(string.Format(field, 4)), "Asam015"));
            Assert.Empty(Odx.Details(Check(string.Format(field, 3)), "Asam015"));
        }

        [Fact]
        public void Asam016()
        {
            // Lower limit 5 above upper limit 2 is reported, while the ordered limits 2..5 pass.
            // Fractional limits 1.0..3.5 also pass when the switch key's physical type is
            // A_FLOAT32.
            Assert.Contains("MUX's 'M' CASE 'C1' has invalid Limits", Odx.Details(Check(Dops("D", "A_UINT32") + Mux("<CASES>" + Case("C1", "5", "2") + "</CASES>")), "Asam016"));
            Assert.Empty(Odx.Details(Check(Dops("D", "A_UINT32") + Mux("<CASES>" + Case("C1", "2", "5") + "</CASES>")), "Asam016"));
            Assert.Empty(Odx.Details(Check(Dops("D", "A_FLOAT32") + Mux("<CASES>" + Case("C1", "1.0", "3.5") + "</CASES>")), "Asam016"));
        }

        [Fact]
        public void Asam017()
        {
            // The number of items is read through DOP "D" at byte 0. The rule rejects the signed
            // A_INT32 physical type, while A_UINT32 passes.
            string field = "<DYNAMIC-LENGTH-FIELDS><DYNAMIC-LENGTH-FIELD ID=\"F\"><SHORT-NAME>F</SHORT-NAME><BASIC-STRUCTURE-REF ID-REF=\"S\"/>"
                           + "<OFFSET>1</OFFSET><DETERMINE-NUMBER-OF-ITEMS><BYTE-POSITION>0</BYTE-POSITION><DATA-OBJECT-PROP-REF ID-REF=\"D\"/>"
                           + "</DETERMINE-NUMBER-OF-ITEMS></DYNAMIC-LENGTH-FIELD></DYNAMIC-LENGTH-FIELDS>";
            Assert.Contains("PHYSICAL-TYPE/@BASE-DATA-TYPE is A_INT32", Odx.Details(Check(Dops("D", "A_INT32") + field), "Asam017"));
            Assert.Empty(Odx.Details(Check(Dops("D", "A_UINT32") + field), "Asam017"));
        }

        [Fact]
        public void Asam018()
        {
            // DD1 holds D1 with trouble code 4660 inline and reaches D2 only through a DTC-REF
            // into DD2, so the duplicate check must follow the reference across DTC-DOPs. 4660 is
            // 0x1234, the form the message prints, and 4661 makes the two codes distinct.
            string dtcDops = "<DTC-DOPS><DTC-DOP ID=\"DD1\"><SHORT-NAME>DD1</SHORT-NAME><DTCS>"
                             + "<DTC ID=\"D1\"><SHORT-NAME>D1</SHORT-NAME><TROUBLE-CODE>4660</TROUBLE-CODE></DTC><DTC-REF ID-REF=\"D2\"/></DTCS></DTC-DOP>"
                             + "<DTC-DOP ID=\"DD2\"><SHORT-NAME>DD2</SHORT-NAME><DTCS><DTC ID=\"D2\"><SHORT-NAME>D2</SHORT-NAME><TROUBLE-CODE>{0}</TROUBLE-CODE></DTC>"
                             + "</DTCS></DTC-DOP></DTC-DOPS>";
            Assert.Contains("DTC-DOP 'DD1' has set of DTC's with duplicate DTC/TROUBLE-CODE '0x1234'",
                            Odx.Details(Check(string.Format(dtcDops, 4660)), "Asam018"));
            Assert.Empty(Odx.Details(Check(string.Format(dtcDops, 4661)), "Asam018"));
        }

        /// <summary>
        /// A POS-RESPONSE "PR" with PARAM "DtcParam" (DTC-DOP "DD" of that physical type) and PARAM "Env" (ENV-DATA-DESC "ED" naming
        /// paramSnref), or with both inside STRUCTURE "S" that an END-OF-PDU-FIELD of the response's PARAM "Records" holds.
        /// </summary>
        private static IList<Issue> CheckEnvDataDesc(string physicalType, string paramSnref, string envDop = "ED", string fields = "", bool inStructure = false)
        {
            // The ENV-DATA-DESC names its parameter by SHORT-NAME, so paramSnref decides whether
            // the reference resolves. "DtcParam" matches the DTC parameter, and any other name,
            // such as "Nope", leaves it unresolved.
            string dictionary = "<DTC-DOPS><DTC-DOP ID=\"DD\"><SHORT-NAME>DD</SHORT-NAME><PHYSICAL-TYPE BASE-DATA-TYPE=\"" + physicalType + "\"/>"
                                + "<DTCS/></DTC-DOP></DTC-DOPS><ENV-DATA-DESCS><ENV-DATA-DESC ID=\"ED\"><SHORT-NAME>ED</SHORT-NAME>"
                                + "<PARAM-SNREF SHORT-NAME=\"" + paramSnref + "\"/><ENV-DATAS/></ENV-DATA-DESC></ENV-DATA-DESCS>" + fields;
            // DtcParam sits at byte 0 and Env at byte 2. The envDop argument lets a caller point
            // Env at another DOP, such as an END-OF-PDU-FIELD passed in through fields, instead of
            // at "ED" directly.
            string parameters = Odx.Param("VALUE", "DtcParam", "<BYTE-POSITION>0</BYTE-POSITION><DOP-REF ID-REF=\"DD\"/>")
                                + Odx.Param("VALUE", "Env", "<BYTE-POSITION>2</BYTE-POSITION><DOP-REF ID-REF=\"" + envDop + "\"/>");
            // With inStructure set, both parameters move into STRUCTURE "S", reached through
            // END-OF-PDU-FIELD "R". The response keeps only "Records", so the SHORT-NAME must be
            // found one level down.
            if (inStructure)
            {
                dictionary += Odx.Structures("S", parameters) + "<END-OF-PDU-FIELDS><END-OF-PDU-FIELD ID=\"R\"><SHORT-NAME>R</SHORT-NAME>"
                              + "<BASIC-STRUCTURE-REF ID-REF=\"S\"/></END-OF-PDU-FIELD></END-OF-PDU-FIELDS>";
                parameters = Odx.Param("VALUE", "Records", "<BYTE-POSITION>0</BYTE-POSITION><DOP-REF ID-REF=\"R\"/>");
            }
            // The response goes in as rest, and the dictionary built above holds every DOP that
            // its parameters reference.
            string response = "<POS-RESPONSES><POS-RESPONSE ID=\"PR\"><SHORT-NAME>PR</SHORT-NAME><PARAMS>" + parameters + "</PARAMS></POS-RESPONSE></POS-RESPONSES>";
            return Check(dictionary, response);
        }

        [Fact]
        public void Asam019()
        {
            // An A_BYTEFIELD physical type on the referenced DTC-DOP is reported, and the unknown
            // name "Nope" is reported as unresolvable. A_UINT32 with a matching name passes. The
            // last assert repeats the first case with the parameters nested in a structure.
            Assert.Contains("Referenced DTC-DOP/PHYSICAL-TYPE/@BASE-DATA-TYPE = A_BYTEFIELD from PARAM 'DtcParam' in ENV-DATA-DESC 'ED' is not valid",
                            Odx.Details(CheckEnvDataDesc("A_BYTEFIELD", "DtcParam"), "Asam019"));
            Assert.Contains("PARAM-SNREF from ENV-DATA-DESC 'ED' cannot be resolved", Odx.Details(CheckEnvDataDesc("A_UINT32", "Nope"), "Asam019"));
            Assert.Empty(Odx.Details(CheckEnvDataDesc("A_UINT32", "DtcParam"), "Asam019"));
            Assert.Contains("Referenced DTC-DOP/PHYSICAL-TYPE/@BASE-DATA-TYPE = A_BYTEFIELD from PARAM 'DtcParam' in ENV-DATA-DESC 'ED' is not valid",
                            Odx.Details(CheckEnvDataDesc("A_BYTEFIELD", "DtcParam", inStructure: true), "Asam019"));
        }

        [Fact]
        public void Asam019_EnvDataDescBehindField()
        {
            // Env refers to END-OF-PDU-FIELD "F" rather than to "ED", and F references ED. The
            // rule must therefore reach the ENV-DATA-DESC through the field to report the
            // unresolved "Nope".
            string field = "<END-OF-PDU-FIELDS><END-OF-PDU-FIELD ID=\"F\"><SHORT-NAME>F</SHORT-NAME><ENV-DATA-DESC-REF ID-REF=\"ED\"/>"
                           + "</END-OF-PDU-FIELD></END-OF-PDU-FIELDS>";
            Assert.Contains("PARAM-SNREF from ENV-DATA-DESC 'ED' cannot be resolved", Odx.Details(CheckEnvDataDesc("A_UINT32", "Nope", "F", field), "Asam019"));
        }

        /// <summary>ENV-DATA-DESC "ED" with an inline ENV-DATA "E1" and an ENV-DATA-REF to "E2", given their ALL-VALUE or DTC-VALUES.</summary>
        private static IList<Issue> CheckEnvDatas(string values1, string values2)
        {
            // E1 is defined inline in the ENV-DATA-DESC, while E2 lives in the dictionary's own
            // ENV-DATAS and is only referenced. Both rules that use this builder must therefore
            // combine inline and referenced entries.
            return Check("<ENV-DATA-DESCS><ENV-DATA-DESC ID=\"ED\"><SHORT-NAME>ED</SHORT-NAME><PARAM-SNREF SHORT-NAME=\"P\"/><ENV-DATAS>"
                         + "<ENV-DATA ID=\"E1\"><SHORT-NAME>E1</SHORT-NAME>" + values1 + "<PARAMS/></ENV-DATA><ENV-DATA-REF ID-REF=\"E2\"/>"
                         + "</ENV-DATAS></ENV-DATA-DESC></ENV-DATA-DESCS>"
                         + "<ENV-DATAS><ENV-DATA ID=\"E2\"><SHORT-NAME>E2</SHORT-NAME>" + values2 + "<PARAMS/></ENV-DATA></ENV-DATAS>");
        }

        [Fact]
        public void Asam020()
        {
            string dtcValues = "<DTC-VALUES><DTC-VALUE>16</DTC-VALUE></DTC-VALUES>";
            // One inline and one referenced ALL-VALUE are counted together and reported as 2.
            // Replacing the second with a DTC-VALUE leaves a single ALL-VALUE, which passes.
            Assert.Contains("2 ENV-DATAs with subelement ALL-VALUES within ENV-DATA-DESC 'ED'",
                            Odx.Details(CheckEnvDatas("<ALL-VALUE/>", "<ALL-VALUE/>"), "Asam020"));
            Assert.Empty(Odx.Details(CheckEnvDatas("<ALL-VALUE/>", dtcValues), "Asam020"));
        }

        [Fact]
        public void Asam021()
        {
            // E1 holds 16 and 32, and E2 holds 16 again, so 16 appears in two ENV-DATAs and is
            // reported in hex as 0x10. Changing E2 to 17 makes every value distinct.
            string values = "<DTC-VALUES><DTC-VALUE>16</DTC-VALUE><DTC-VALUE>32</DTC-VALUE></DTC-VALUES>";
            Assert.Contains("DTC-VALUE '0x10' is not unique among ENV-DATAs of ENV-DATA-DESC 'ED'",
                            Odx.Details(CheckEnvDatas(values, "<DTC-VALUES><DTC-VALUE>16</DTC-VALUE></DTC-VALUES>"), "Asam021"));
            Assert.Empty(Odx.Details(CheckEnvDatas(values, "<DTC-VALUES><DTC-VALUE>17</DTC-VALUE></DTC-VALUES>"), "Asam021"));
        }

        /// <summary>A REQUEST "RQ" with the given PARAMS, after STRUCTURE "S" (holding structureParams) and DOP "D".</summary>
        private static IList<Issue> CheckRequest(string parameters, string structureParams = "")
        {
            // DOP "D" and STRUCTURE "S" are always present, so request parameters can reference
            // either. structureParams defaults to empty, which gives a structure with no
            // parameters.
            return Check(Dops("D", "A_UINT32") + Odx.Structures("S", structureParams),
                         "<REQUESTS><REQUEST ID=\"RQ\"><SHORT-NAME>RQ</SHORT-NAME><PARAMS>" + parameters + "</PARAMS></REQUEST></REQUESTS>");
        }

        [Fact]
        public void Asam035()
        {
            // The same PARAM with PHYSICAL-DEFAULT-VALUE 5 references either structure "S", which
            // is reported as not a simple DOP, or DOP "D", which passes.
            string value = "<BYTE-POSITION>0</BYTE-POSITION><PHYSICAL-DEFAULT-VALUE>5</PHYSICAL-DEFAULT-VALUE><DOP-REF ID-REF=\"{0}\"/>";
            Assert.Contains("The PARAM 'Data' of Type VALUE has a PHYSICAL-DEFAULT-VALUE but referenced DOP is not a SimpleData.",
                            Odx.Details(CheckRequest(Odx.Param("VALUE", "Data", string.Format(value, "S"))), "Asam035"));
            Assert.Empty(Odx.Details(CheckRequest(Odx.Param("VALUE", "Data", string.Format(value, "D"))), "Asam035"));
        }

        [Fact]
        public void Asam046()
        {
            // Both a MUX without a CASES element and one with an empty CASES are reported. A
            // DEFAULT-CASE alone is enough to pass.
            Assert.Contains("MUX has neither a CASE nor a DEFAULT-CASE.", Odx.Details(Check(Dops("D", "A_UINT32") + Mux("")), "Asam046"));
            Assert.Contains("MUX has neither a CASE nor a DEFAULT-CASE.", Odx.Details(Check(Dops("D", "A_UINT32") + Mux("<CASES/>")), "Asam046"));
            string defaultCase = "<DEFAULT-CASE><SHORT-NAME>DC</SHORT-NAME></DEFAULT-CASE>";
            Assert.Empty(Odx.Details(Check(Dops("D", "A_UINT32") + Mux(defaultCase)), "Asam046"));
        }

        [Fact]
        public void Asam085()
        {
            // The table's KEY-DOP-REF is formatted in. Pointing it at DTC-DOP "DD" is reported,
            // while DATA-OBJECT-PROP "D" passes.
            string dictionary = Dops("D", "A_UINT32") + "<DTC-DOPS><DTC-DOP ID=\"DD\"><SHORT-NAME>DD</SHORT-NAME><DTCS/></DTC-DOP></DTC-DOPS>"
                                + "<TABLES>" + Table("T1", "<KEY-DOP-REF ID-REF=\"{0}\"/>") + "</TABLES>";
            Assert.Contains("The KEY-DOP of the Table 'T1' doesn`t refer a simple DATA-OBJECT-PROP", Odx.Details(Check(string.Format(dictionary, "DD")), "Asam085"));
            Assert.Empty(Odx.Details(Check(string.Format(dictionary, "D")), "Asam085"));
        }

        [Fact]
        public void Asam086()
        {
            // The row key text is checked against the KEY-DOP's A_UINT32 physical type. "abc"
            // cannot be read as an integer and is reported, while "12" passes.
            string tables = "<TABLES>" + Table("T1", "<KEY-DOP-REF ID-REF=\"D\"/>" + Row("R1", "{0}")) + "</TABLES>";
            Assert.Contains("KEY 'abc' within TABLE-ROW does not match the physical data type 'A_UINT32' of TABLE's 'T1' KEY-DOP 'D'",
                            Odx.Details(Check(Dops("D", "A_UINT32") + string.Format(tables, "abc")), "Asam086"));
            Assert.Empty(Odx.Details(Check(Dops("D", "A_UINT32") + string.Format(tables, "12")), "Asam086"));
        }

        [Fact]
        public void Asam087()
        {
            string dictionary = "<TABLES>" + Table("T", Row("ROW1", "1")) + "</TABLES>";
            // The response's ID is PR but its SHORT-NAME is PR1, and the message names PR1. A
            // TABLE-KEY pointing at a row instead of a table is reported, while a TABLE-REF to "T"
            // passes.
            string response = "<POS-RESPONSES><POS-RESPONSE ID=\"PR\"><SHORT-NAME>PR1</SHORT-NAME><PARAMS>"
                              + Odx.Param("TABLE-KEY", "TK", "<BYTE-POSITION>0</BYTE-POSITION>{0}", "TK1") + "</PARAMS></POS-RESPONSE></POS-RESPONSES>";
            Assert.Contains("TABLE-KEY 'TK' in POS-RESPONSE 'PR1' does not reference a TABLE",
                            Odx.Details(Check(dictionary, string.Format(response, "<TABLE-ROW-REF ID-REF=\"ROW1\"/>")), "Asam087"));
            Assert.Empty(Odx.Details(Check(dictionary, string.Format(response, "<TABLE-REF ID-REF=\"T\"/>")), "Asam087"));
        }

        [Fact]
        public void Asam089()
        {
            string tableKey = Odx.Param("TABLE-KEY", "TK", "<BYTE-POSITION>0</BYTE-POSITION><TABLE-REF ID-REF=\"T\"/>", "TK9");
            string tableStruct = Odx.Param("TABLE-STRUCT", "TS", "<BYTE-POSITION>1</BYTE-POSITION><TABLE-KEY-REF ID-REF=\"TK9\"/>");
            // TS names its key by "TK9", the value given as the last Param argument of the
            // TABLE-KEY. With the key inside structure S and only TS in the request, the key is
            // not in the same REQUEST and is reported. Placing both in the request passes.
            Assert.Contains("The TABLE-STRUCT 'TS' references no TABLE-KEY within the same REQUEST.",
                            Odx.Details(CheckRequest(tableStruct, tableKey), "Asam089"));
            Assert.Empty(Odx.Details(CheckRequest(tableKey + tableStruct), "Asam089"));
        }

        [Fact]
        public void Asam090()
        {
            string tableEntry = Odx.Param("TABLE-ENTRY", "TE", "<TARGET>KEY</TARGET><TABLE-ROW-REF ID-REF=\"R\"/>");
            string value = Odx.Param("VALUE", "V", "<BYTE-POSITION>0</BYTE-POSITION><DOP-REF ID-REF=\"S\"/>");
            // The TABLE-ENTRY is only placed into structure S. A VALUE parameter referencing S is
            // reported when S holds the entry and passes when S is empty.
            Assert.Contains("VALUE element references the STRUCTURE 'S' containing a TABLE-ENTRY",
                            Odx.Details(CheckRequest(value, tableEntry), "Asam090"));
            Assert.Empty(Odx.Details(CheckRequest(value), "Asam090"));
        }

        [Fact]
        public void Asam097()
        {
            // LOWER-LIMIT "abc" cannot be read as a value of the A_UINT32 switch key type and is
            // reported, while "1" passes.
            Assert.Contains("CONTENT 'abc' of CASE's 'C1' LOWER-LIMIT cannot be interpreted as an A_UINT32 value",
                            Odx.Details(Check(Dops("D", "A_UINT32") + Mux("<CASES>" + Case("C1", "abc", "5") + "</CASES>")), "Asam097"));
            Assert.Empty(Odx.Details(Check(Dops("D", "A_UINT32") + Mux("<CASES>" + Case("C1", "1", "5") + "</CASES>")), "Asam097"));
        }

        [Fact]
        public void Asam098()
        {
            // For an A_UNICODE2STRING switch key a CASE must select one exact string. AB..AC is
            // reported, while AB..AB passes.
            Assert.Contains("CONTENT of CASE's 'C1' LOWER-LIMIT and UPPER-LIMIT must be identical for A_UNICODE2STRING datatype",
                            Odx.Details(Check(Dops("D", "A_UNICODE2STRING") + Mux("<CASES>" + Case("C1", "AB", "AC") + "</CASES>")), "Asam098"));
            Assert.Empty(Odx.Details(Check(Dops("D", "A_UNICODE2STRING") + Mux("<CASES>" + Case("C1", "AB", "AB") + "</CASES>")), "Asam098"));
        }

        [Fact]
        public void Asam099()
        {
            // The second row's key is formatted in. "1" repeats R1's key and is reported, while
            // "01" passes, so "01" and "1" must not count as the same key.
            string tables = "<TABLES>" + Table("T", Row("R1", "1") + Row("R2", "{0}")) + "</TABLES>";
            Assert.Contains("Multiple TABLE-ROWs with same KEY '1' exist respective are referenced in TABLE 'T'.",
                            Odx.Details(Check(string.Format(tables, "1")), "Asam099"));
            Assert.Empty(Odx.Details(Check(string.Format(tables, "01")), "Asam099"));
        }

        [Fact]
        public void Asam119()
        {
            // Both tables carry SEMANTIC DYN-ID and are selected by one DYN-ID-DEF-MODE-INFO. R7
            // taking R1's key 0xF2 is reported with both tables and both rows named, while 0xF3
            // passes.
            string semantic = " SEMANTIC=\"DYN-ID\"";
            string tables = "<TABLES>" + Table("T1", Row("R1", "0xF2"), semantic) + Table("T2", Row("R7", "{0}"), semantic) + "</TABLES>";
            string spec = "<DYN-DEFINED-SPEC><DYN-ID-DEF-MODE-INFOS><DYN-ID-DEF-MODE-INFO><DEF-MODE>M</DEF-MODE><SELECTION-TABLE-REFS>"
                          + "<SELECTION-TABLE-REF ID-REF=\"T1\"/><SELECTION-TABLE-REF ID-REF=\"T2\"/></SELECTION-TABLE-REFS>"
                          + "</DYN-ID-DEF-MODE-INFO></DYN-ID-DEF-MODE-INFOS></DYN-DEFINED-SPEC>";
            Assert.Contains("Within one DYN-DEFINED-SPEC the TABLE(s) 'T1', 'T2' with SEMANTIC 'DYN-ID' are referenced having mutliple TABLE-ROWs 'R1', 'R7' with KEY '0xF2'",
                            Odx.Details(Check(string.Format(tables, "0xF2"), spec), "Asam119"));
            Assert.Empty(Odx.Details(Check(string.Format(tables, "0xF3"), spec), "Asam119"));
            // T1 is selected from two mode infos of one DYN-DEFINED-SPEC. It must not be reported
            // as clashing with its own row R1, which the final assert checks.
            string twice = "<DYN-DEFINED-SPEC><DYN-ID-DEF-MODE-INFOS><DYN-ID-DEF-MODE-INFO><DEF-MODE>M</DEF-MODE><SELECTION-TABLE-REFS>"
                           + "<SELECTION-TABLE-REF ID-REF=\"T1\"/></SELECTION-TABLE-REFS></DYN-ID-DEF-MODE-INFO><DYN-ID-DEF-MODE-INFO><DEF-MODE>N</DEF-MODE>"
                           + "<SELECTION-TABLE-REFS><SELECTION-TABLE-REF ID-REF=\"T1\"/></SELECTION-TABLE-REFS></DYN-ID-DEF-MODE-INFO></DYN-ID-DEF-MODE-INFOS></DYN-DEFINED-SPEC>";
            Assert.Empty(Odx.Details(Check(string.Format(tables, "0xF3"), twice), "Asam119"));
        }

        [Fact]
        public void Asam129()
        {
            // The "{0}" passed to Structures is filled with attribute text for S1. An empty string
            // leaves IS-VISIBLE unset, and the structure referenced from CASE C1 is then reported.
            // IS-VISIBLE="false" passes.
            string dictionary = Odx.Structures("S1", "", "{0}") + Dops("D", "A_UINT32")
                                + Mux("<CASES>" + Case("C1", "1", "1", "<STRUCTURE-REF ID-REF=\"S1\"/>") + "</CASES>");
            Assert.Contains("The referenced STRUCTUREs 'S1' in CASE 'C1' of MUX 'M' IS-VISIBLE attribute is not set to false",
                            Odx.Details(Check(string.Format(dictionary, "")), "Asam129"));
            Assert.Empty(Odx.Details(Check(string.Format(dictionary, " IS-VISIBLE=\"false\"")), "Asam129"));
        }
    }
}
