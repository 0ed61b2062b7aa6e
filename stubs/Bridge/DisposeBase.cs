// Stand-in for the maker's library lorrevia.com.Bridge.Common (not available): the disposal base, the user
// exception and small helpers that the product calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>Runs every registered release callback once on Dispose.</summary>
    public abstract class DisposeBase : IDisposable
    {
        private readonly List<Action> m_Releases = new List<Action>();
        private bool m_Disposed;

        public void AddRelease(Action inRelease)
        {
            m_Releases.Add(inRelease);
        }

        public void Dispose()
        {
            if (m_Disposed)
            {
                return;
            }
            m_Disposed = true;
            // Derived classes register after the base, so they are released first.
            for (int i = m_Releases.Count - 1; i >= 0; i--)
            {
                m_Releases[i]();
            }
        }
    }

    /// <summary>An error whose text is meant for the log or the user.</summary>
    public class UserException : Exception
    {
        public UserException(string inMessage) : base(inMessage) { }
        public UserException(string inMessage, Exception inInnerException) : base(inMessage, inInnerException) { }

        /// <summary>Log text of an exception: type, message and stack, then each inner exception.</summary>
        public static string GetExceptionMessage(Exception inException)
        {
            StringBuilder text = new StringBuilder();
            for (Exception e = inException; e != null; e = e.InnerException)
            {
                if (text.Length > 0)
                {
                    text.AppendLine("--- Inner Exception ---");
                }
                text.AppendLine("[" + e.GetType().FullName + "] " + e.Message);
                if (e.StackTrace != null)
                {
                    text.AppendLine(e.StackTrace);
                }
            }
            return text.ToString().TrimEnd();
        }
    }

    public static class GUID
    {
        public static string GetGUID()
        {
            return Guid.NewGuid().ToString("N").ToUpper();
        }

        /// <summary>True for 32 upper-case hex digits with no hyphens or braces.</summary>
        public static bool CheckGUIDString_UnFormat(string inText)
        {
            return inText != null && Regex.IsMatch(inText, "^[0-9A-F]{32}$");
        }
    }

    public static class CheckMethod
    {
        public static bool CompareStrings(string[] inA, string[] inB)
        {
            if (inA == null || inB == null)
            {
                return inA == inB;
            }
            return inA.SequenceEqual(inB);
        }

        public static bool Include_ControlChar(string inText)
        {
            return inText != null && inText.Any(char.IsControl);
        }
    }

    public static class EnumMethod
    {
        public static bool TryParse_Number<T>(int inValue, out T outResult) where T : struct
        {
            outResult = (T)Enum.ToObject(typeof(T), inValue);
            return Enum.IsDefined(typeof(T), outResult);
        }
    }

    public static class ConvertMethod
    {
        /// <summary>Replaces every key found in the text with its value.</summary>
        public static string StringReplace(string inText, Dictionary<string, string> inMap, bool inIgnoreCase)
        {
            if (string.IsNullOrEmpty(inText))
            {
                return inText;
            }
            string pattern = string.Join("|", inMap.Keys.OrderByDescending(k => k.Length).Select(Regex.Escape));
            if (pattern.Length == 0)
            {
                return inText;
            }
            RegexOptions options = inIgnoreCase ? RegexOptions.IgnoreCase : RegexOptions.None;
            StringComparer comparer = inIgnoreCase ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal;
            Dictionary<string, string> map = new Dictionary<string, string>(inMap, comparer);
            return Regex.Replace(inText, pattern, m => map[m.Value] ?? string.Empty, options);
        }

        public static string Base64_UTF82String(string inBase64)
        {
            return string.IsNullOrEmpty(inBase64) ? string.Empty : Encoding.UTF8.GetString(Convert.FromBase64String(inBase64));
        }

        public static string String2Base64_UTF8(string inText)
        {
            return string.IsNullOrEmpty(inText) ? string.Empty : Convert.ToBase64String(Encoding.UTF8.GetBytes(inText));
        }
    }
}
