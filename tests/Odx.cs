using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Vector.ODX201AsamRuleSet.Example;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

using Xunit;

// The rules are static instances shared by every check, and some keep state: run the checks one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Vector.ODX201AsamRuleSet.Tests
{
    /// <summary>Writes small ODX documents to files and checks them as the example host does.</summary>
    internal static class Odx
    {
        public const string Xsi = "xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"";

        /// <summary>An 8-bit A_UINT32 DIAG-CODED-TYPE of STANDARD-LENGTH-TYPE.</summary>
        public const string Coded8 = "<DIAG-CODED-TYPE xsi:type=\"STANDARD-LENGTH-TYPE\" BASE-DATA-TYPE=\"A_UINT32\"><BIT-LENGTH>8</BIT-LENGTH></DIAG-CODED-TYPE>";

        /// <summary>A DIAG-LAYER-CONTAINER document "DLC" around the given layers.</summary>
        public static string Container(string layers)
        {
            return "<ODX " + Xsi + " MODEL-VERSION=\"2.0.1\"><DIAG-LAYER-CONTAINER ID=\"DLC\"><SHORT-NAME>DLC</SHORT-NAME>" + layers
                   + "</DIAG-LAYER-CONTAINER></ODX>";
        }

        /// <summary>A container with one BASE-VARIANT "BV" holding the given content.</summary>
        public static string BaseVariant(string content)
        {
            return Container("<BASE-VARIANTS><BASE-VARIANT ID=\"BV\"><SHORT-NAME>BV</SHORT-NAME>" + content + "</BASE-VARIANT></BASE-VARIANTS>");
        }

        /// <summary>A base variant whose DIAG-DATA-DICTIONARY-SPEC holds the given content, followed by more layer content.</summary>
        public static string Spec(string content, string more = "")
        {
            return BaseVariant("<DIAG-DATA-DICTIONARY-SPEC>" + content + "</DIAG-DATA-DICTIONARY-SPEC>" + more);
        }

        /// <summary>A PARAM of that xsi:type and SHORT-NAME (and ID, if given) with the given content.</summary>
        public static string Param(string type, string name, string content, string id = null)
        {
            return "<PARAM " + Xsi + " xsi:type=\"" + type + "\"" + (id == null ? "" : " ID=\"" + id + "\"") + "><SHORT-NAME>" + name + "</SHORT-NAME>"
                   + content + "</PARAM>";
        }

        /// <summary>STRUCTURES with one STRUCTURE (ID and SHORT-NAME the id) of these PARAMs.</summary>
        public static string Structures(string id, string parameters, string attributes = "")
        {
            return "<STRUCTURES><STRUCTURE ID=\"" + id + "\"" + attributes + "><SHORT-NAME>" + id + "</SHORT-NAME><PARAMS>" + parameters
                   + "</PARAMS></STRUCTURE></STRUCTURES>";
        }

        /// <summary>Checks the documents with every rule of the ASAM rule set.</summary>
        public static IList<Issue> Check(params string[] documents)
        {
            string folder = Path.Combine(Path.GetTempPath(), "odx-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                List<string> files = new List<string>();
                for (int i = 0; i < documents.Length; i++)
                {
                    string file = Path.Combine(folder, "doc" + i + ".odx");
                    File.WriteAllText(file, documents[i]);
                    files.Add(file);
                }
                List<string> failures = new List<string>();
                IList<Issue> issues = OdxChecker.Check(VOdxModel.Load(files), new AsamRuleSetProvider(), failures.Add);
                Assert.Empty(failures);
                return issues;
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>The details of the issues of one rule.</summary>
        public static List<string> Details(IList<Issue> issues, string ruleId)
        {
            return issues.Where(issue => issue.Id == ruleId).Select(issue => issue.Details).ToList();
        }
    }
}
