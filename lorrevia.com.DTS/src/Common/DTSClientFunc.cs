/*
 * Deletes old log files from a system's Log folder, checking a cancel callback before each file.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.DTS.Common
{
    /// <summary>
    /// DTS クライアント共通関数
    /// </summary>
    public static class DTSClientFunc
    {
        /// <summary>
        /// システムのログフォルダから、保存日数を過ぎた名前の合うファイルを削除する
        /// </summary>
        /// <param name="inCancelCheck">true で中止</param>
        /// <param name="inKeepDays">保存日数</param>
        /// <param name="inSystemCD">システムCD</param>
        /// <param name="inFileNameRegex">ファイル名の正規表現</param>
        public static void RemoveBridgeFile(Func<bool> inCancelCheck, int inKeepDays, string inSystemCD, string inFileNameRegex)
        {
            // Example: with 30 keep days, only files last written more than 30 days before now are
            // removed.
            DateTime limit = DateTime.Now.AddDays(-inKeepDays);
            foreach (FileInfo logFile in BRGEnvironments.GetSystemFolder(inSystemCD, "Log").GetFiles())
            {
                // A cancel stops at once, leaving the remaining files unexamined.
                if (inCancelCheck())
                {
                    return;
                }
                // Regex.IsMatch matches the pattern anywhere in the name unless the pattern itself
                // is anchored.
                if (Regex.IsMatch(logFile.Name, inFileNameRegex) && logFile.LastWriteTime < limit)
                {
                    logFile.Delete();
                }
            }
        }
    }
}
