/*
 * Gives the whole test run one fresh temporary product root and points LORREVIA_ROOT at it on
 * first use. Test parallelization is turned off, so tests share that root and the environment
 * variable one at a time.
 */
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Points the product root (LORREVIA_ROOT) at a fresh folder once per test run.</summary>
    public static class TestRoot
    {
        /// <summary>
        /// Null until the first read of Path, then fixed for the rest of the process.
        /// </summary>
        private static string s_Path;

        public static string Path
        {
            get
            {
                if (s_Path == null)
                {
                    // A new GUID in "N" format gives each test run a different folder under the
                    // temp path.
                    s_Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "lorrevia-tests-" + Guid.NewGuid().ToString("N"));
                    Directory.CreateDirectory(s_Path);
                    // Setting the variable here points product code that runs inside the tests at
                    // the same root.
                    Environment.SetEnvironmentVariable("LORREVIA_ROOT", s_Path);
                }
                return s_Path;
            }
        }
    }
}
