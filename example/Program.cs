// The host's part: checks the ODX files named on the command line with the ASAM rule set.
using System;
using System.Collections.Generic;

using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet.Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Without file arguments, prints usage to standard error and exits with 1.
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: dotnet run --project example -- FILE...");
                return 1;
            }

            VOdxModel model;
            try
            {
                // All named files load into one model; a load failure prints its message and exits
                // with 1 before any check runs.
                model = VOdxModel.Load(args);
            }
            catch (VOdxLoadException e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }

            // Rule failures go to standard error and issues to standard output; the exit code is 0
            // even when issues are found.
            IList<Issue> issues = OdxChecker.Check(model, new AsamRuleSetProvider(), Console.Error.WriteLine);
            foreach (Issue issue in issues)
            {
                Console.WriteLine(OdxChecker.Format(issue));
            }
            Console.WriteLine("{0} issue(s)", issues.Count);
            return 0;
        }
    }
}
