/*
 * Builds the keyword table used to insert date and time parts into file paths.
 */
using System.Collections.Generic;
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.DTS.Common
{
    /// <summary>
    /// DTS 共通関数
    /// </summary>
    public static class DTSCommonFunc
    {
        /// <summary>
        /// ファイルパスの日時キーワードの置換辞書 (新しい辞書を返す)
        /// </summary>
        /// <param name="inNow">日時</param>
        /// <returns>キーワード → 値</returns>
        public static Dictionary<string, string> GetFilePathReplaceDictionary(UTCDateTime inNow)
        {
            // A new dictionary is made on each call, so a caller may add or change entries without
            // affecting others.
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add("%YYYYMMDD%", inNow.DateTime.ToString("yyyyMMdd"));
            // HH is the 24-hour clock and mm is minutes, unlike MM for the month; at 09:05:03,
            // %HHMISS% gives 090503 and %MI% gives 05.
            dictionary.Add("%HHMISS%", inNow.DateTime.ToString("HHmmss"));
            dictionary.Add("%YYYY%", inNow.DateTime.ToString("yyyy"));
            dictionary.Add("%MM%", inNow.DateTime.ToString("MM"));
            dictionary.Add("%DD%", inNow.DateTime.ToString("dd"));
            dictionary.Add("%HH%", inNow.DateTime.ToString("HH"));
            dictionary.Add("%MI%", inNow.DateTime.ToString("mm"));
            dictionary.Add("%SS%", inNow.DateTime.ToString("ss"));
            return dictionary;
        }
    }
}
