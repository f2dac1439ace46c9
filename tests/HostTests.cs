/*
 * Runs Program.Main with paths to a missing file, an unfinished XML file and a well-formed file
 * with a non-ODX root, and expects exit code 1 for each. All test files live in a fresh temporary
 * folder that is deleted afterwards.
 */
using System;
using System.IO;

using Vector.ODX201AsamRuleSet.Example;

using Xunit;

namespace Vector.ODX201AsamRuleSet.Tests
{
    public class HostTests
    {
        [Fact]
        public void Program_MissingOrUnreadableFile_ExitsWithOne()
        {
            // The "N" format gives 32 hex digits without hyphens, so every run uses its own
            // folder.
            string folder = Path.Combine(Path.GetTempPath(), "odx-host-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                string notWellFormed = Path.Combine(folder, "broken.odx-d");
                File.WriteAllText(notWellFormed, "<ODX><DIAG-LAYER-CONTAINER>");
                string notOdx = Path.Combine(folder, "other.xml");
                File.WriteAllText(notOdx, "<CATALOG/>");

                Assert.Equal(1, Program.Main(new[] { Path.Combine(folder, "missing.odx-d") }));
                Assert.Equal(1, Program.Main(new[] { notWellFormed }));
                Assert.Equal(1, Program.Main(new[] { notOdx }));
            }
            finally
            {
                // This runs even when an assertion throws, and the recursive flag removes the
                // files written above.
                Directory.Delete(folder, true);
            }
        }
    }
}
