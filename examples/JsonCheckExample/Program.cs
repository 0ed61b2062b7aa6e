/*
 * Command-line check of dataset values. It runs each JsonCommon check in turn and prints either
 * the result or the JsonCheckException message. The exit code is 0 when all checks pass, 1 when
 * any fails, and 2 when there are too few arguments.
 */
using System;
using lorrevia.com.DTS.Json;

namespace JsonCheckExample
{
    /// <summary>
    /// Checks a dataset's values with JsonCommon:
    /// JsonCheckExample.exe DatasetCD DatasetName [DatasetType [StorageType]]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: JsonCheckExample.exe DatasetCD DatasetName [DatasetType [StorageType]]");
                return 2;
            }
            int failures = 0;
            DatasetTypeCode datasetType = DatasetTypeCode.Standard;
            failures += Check("DatasetCD", () => JsonCommon.CheckDatasetCD(args[0]));
            failures += Check("DatasetName", () => JsonCommon.CheckDatasetName(args[1]));
            // The lambda stores the checked type in datasetType, so the storage check must run
            // after this one; if this check throws, the storage check uses Standard.
            failures += Check("DatasetType", () => (datasetType = JsonCommon.CheckDatasetType(args.Length > 2 ? (DatasetTypeCode?)int.Parse(args[2]) : null)).ToString());
            failures += Check("StorageType", () => Convert.ToString(JsonCommon.CheckStorageType(datasetType, args.Length > 3 ? (StorageTypeCode?)int.Parse(args[3]) : null)));
            return failures == 0 ? 0 : 1;
        }

        /// <summary>
        /// Only JsonCheckException counts as a failure; any other exception, such as one from
        /// int.Parse, ends the program.
        /// </summary>
        private static int Check(string inName, Func<string> inCheck)
        {
            try
            {
                Console.WriteLine(inName + ": " + inCheck());
                return 0;
            }
            catch (JsonCheckException exception)
            {
                Console.WriteLine(inName + ": JsonCheckException: " + exception.Message);
                return 1;
            }
        }
    }
}
