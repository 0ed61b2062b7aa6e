// Stand-in for the maker's library lorrevia.com.Bridge.Common (not available): the code and name
// checkers. Each validates a value and gives back the form to keep (trimmed).
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace lorrevia.com.Bridge.Common
{
    internal static class CodeCheck
    {
        /// <summary>0 = OK, 1 = Empty, 2 = TooLong, 3 = InvalidChar.</summary>
        internal static int Check(string inText, int inMaximumLength, string inPattern, out string outNormalized)
        {
            outNormalized = (inText == null) ? null : inText.Trim();
            if (string.IsNullOrEmpty(outNormalized))
            {
                return 1;
            }
            if (outNormalized.Length > inMaximumLength)
            {
                return 2;
            }
            if (inPattern == null ? outNormalized.Any(char.IsControl) : !Regex.IsMatch(outNormalized, inPattern))
            {
                return 3;
            }
            return 0;
        }
    }

    public static class Code_OwnerCD
    {
        public enum CheckResultCode { OK, Empty, TooLong, InvalidChar }

        public static CheckResultCode Check_All(string inOwnerCD, out string outOwnerCD)
        {
            return (CheckResultCode)CodeCheck.Check(inOwnerCD, 20, "^[A-Za-z0-9_-]+$", out outOwnerCD);
        }

        /// <summary>The owner ID of an owner code: an unformatted GUID made from the code, so every side computes the same one.</summary>
        public static string GetID(string inOwnerCD)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(inOwnerCD.Trim().ToUpperInvariant()));
                return string.Concat(hash.Select(b => b.ToString("X2")));
            }
        }
    }

    public static class Code_DatasetCD
    {
        public enum CheckResultCode { OK, Empty, TooLong, InvalidChar }

        public static CheckResultCode Check(string inDatasetCD, out string outDatasetCD)
        {
            return (CheckResultCode)CodeCheck.Check(inDatasetCD, 50, "^[A-Za-z0-9._-]+$", out outDatasetCD);
        }
    }

    public static class Code_DatasetName
    {
        public enum CheckResultCode { OK, Empty, TooLong, InvalidChar }

        public static CheckResultCode Check(string inDatasetName, out string outDatasetName)
        {
            return (CheckResultCode)CodeCheck.Check(inDatasetName, 100, null, out outDatasetName);
        }
    }

    public static class Code_AWSRegionSystemName
    {
        public enum CheckResultCode { OK, Empty, TooLong, InvalidChar }

        public static CheckResultCode Check(string inRegion, out string outRegion)
        {
            return (CheckResultCode)CodeCheck.Check(inRegion, 30, "^[a-z]{2}(-[a-z]+)+-[0-9]+$", out outRegion);
        }
    }

    public static class Code_AWSS3BucketName
    {
        public enum CheckResultCode { OK, Empty, TooLong, InvalidChar }

        public static CheckResultCode Check(string inBucketName, out string outBucketName)
        {
            // Amazon S3 bucket naming also forbids names in the form of an IP address, such as
            // 192.168.5.4. This stub's pattern and its double-dot test let such names through.
            CheckResultCode result = (CheckResultCode)CodeCheck.Check(inBucketName, 63, "^[a-z0-9][a-z0-9.-]+[a-z0-9]$", out outBucketName);
            return (result == CheckResultCode.OK && outBucketName.Contains("..")) ? CheckResultCode.InvalidChar : result;
        }
    }

    public static class Code_AnonymousDownloadPassword
    {
        public enum CheckResultCode { OK, Empty, TooLong, InvalidChar, TooShort }

        public static CheckResultCode Check(string inPassword, out string outPassword)
        {
            CheckResultCode result = (CheckResultCode)CodeCheck.Check(inPassword, 32, "^[\\x21-\\x7E]+$", out outPassword);
            return (result == CheckResultCode.OK && outPassword.Length < 8) ? CheckResultCode.TooShort : result;
        }
    }

    public static class Code_DTSComments
    {
        public enum CheckResultCode { OK, Empty, TooLong, InvalidChar }

        public static CheckResultCode Check(string inComments, out string outComments)
        {
            return (CheckResultCode)CodeCheck.Check(inComments, 1000, null, out outComments);
        }
    }
}
