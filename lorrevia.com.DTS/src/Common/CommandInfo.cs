/*
 * Holds the settings of a command to run after download and converts them to and from a single
 * text line. The main constructor turns null strings into empty ones and parses the accepted
 * return codes. The string constructor decodes eight Base64 fields and passes them to the main
 * constructor, so both paths give the same result. EncodeString and the string constructor must
 * keep the same field order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace lorrevia.com.DTS.Common
{
    /// <summary>
    /// ダウンロード後に実行するコマンドの情報
    /// </summary>
    public class CommandInfo
    {
        /// <summary>
        /// コマンドを実行するか
        /// </summary>
        public bool UseCommand { get; private set; }
        /// <summary>
        /// コマンドパス
        /// </summary>
        public string CommandPath { get; private set; }
        /// <summary>
        /// 作業フォルダ
        /// </summary>
        public string WorkingDirectoryPath { get; private set; }
        /// <summary>
        /// 引数 (キーワード置換済み)
        /// </summary>
        public string Arguments { get; private set; }
        /// <summary>
        /// 標準エラー出力があればエラーとするか
        /// </summary>
        public bool CheckStandardErrorOutput { get; private set; }
        /// <summary>
        /// 標準出力のエンコーディング
        /// </summary>
        public Encoding RedirectEncoding_StandardOutput { get; private set; }
        /// <summary>
        /// 標準エラー出力のエンコーディング
        /// </summary>
        public Encoding RedirectEncoding_StandardError { get; private set; }
        /// <summary>
        /// 正常とする戻り値 (カンマ区切り、"0-5" のような範囲も可)
        /// </summary>
        public string AcceptReturnCDString { get; private set; }
        /// <summary>
        /// 正常とする戻り値 (空:すべて正常)
        /// </summary>
        public int[] AcceptReturnCDs { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CommandInfo(bool inUseCommand, string inCommandPath, string inWorkingDirectoryPath, string inArguments, bool inCheckStandardErrorOutput, Encoding inRedirectEncoding_StandardOutput, Encoding inRedirectEncoding_StandardError, string inAcceptReturnCDString)
        {
            UseCommand = inUseCommand;
            // Null strings become empty, so the string fields can always be encoded and tested for
            // emptiness.
            CommandPath = inCommandPath ?? string.Empty;
            WorkingDirectoryPath = inWorkingDirectoryPath ?? string.Empty;
            Arguments = inArguments ?? string.Empty;
            CheckStandardErrorOutput = inCheckStandardErrorOutput;
            RedirectEncoding_StandardOutput = inRedirectEncoding_StandardOutput;
            RedirectEncoding_StandardError = inRedirectEncoding_StandardError;
            AcceptReturnCDString = inAcceptReturnCDString ?? string.Empty;
            // Parsed once here; malformed text makes construction throw from int.Parse.
            AcceptReturnCDs = doParseReturnCDs(AcceptReturnCDString);
        }

        /// <summary>
        /// EncodeString からの復元
        /// </summary>
        /// <param name="inEncodeString">EncodeString</param>
        public CommandInfo(string inEncodeString)
            : this(doDecode(inEncodeString, 0) == bool.TrueString, doDecode(inEncodeString, 1), doDecode(inEncodeString, 2), doDecode(inEncodeString, 3),
                  doDecode(inEncodeString, 4) == bool.TrueString, Encoding.GetEncoding(int.Parse(doDecode(inEncodeString, 5))), Encoding.GetEncoding(int.Parse(doDecode(inEncodeString, 6))), doDecode(inEncodeString, 7))
        {
        }

        /// <summary>
        /// 1行の文字列表現 (各項目を UTF-8 の Base64 にしてカンマで連結)
        /// </summary>
        public string EncodeString
        {
            get
            {
                // Booleans are written with bool.ToString, giving "True" or "False", which the
                // decoding constructor compares with bool.TrueString; encodings are stored as
                // their code page numbers.
                string[] fields = { UseCommand.ToString(), CommandPath, WorkingDirectoryPath, Arguments, CheckStandardErrorOutput.ToString(),
                    RedirectEncoding_StandardOutput.CodePage.ToString(), RedirectEncoding_StandardError.CodePage.ToString(), AcceptReturnCDString };
                // Base64 output contains no commas, so a comma inside a path or argument can't
                // split a field.
                return string.Join(",", fields.Select(f => Convert.ToBase64String(Encoding.UTF8.GetBytes(f))));
            }
        }

        /// <summary>
        /// 作業フォルダ (未指定はコマンドのフォルダ)
        /// </summary>
        public string GetWorkingDirectoryPath()
        {
            // Example: with no working folder and the command C:\tools\run.bat, the result is
            // C:\tools.
            if (!string.IsNullOrEmpty(WorkingDirectoryPath))
            {
                return WorkingDirectoryPath;
            }
            return Path.GetDirectoryName(CommandPath);
        }

        private static string doDecode(string inEncodeString, int inIndex)
        {
            // The whole string is split again for each field; a missing field index throws
            // IndexOutOfRangeException.
            return Encoding.UTF8.GetString(Convert.FromBase64String(inEncodeString.Split(',')[inIndex]));
        }

        /// <summary>
        /// "0,2,10-12" → 0,2,10,11,12
        /// </summary>
        private static int[] doParseReturnCDs(string inText)
        {
            List<int> returnCDs = new List<int>();
            // Items are trimmed and blank ones skipped, so " 0, ,2" gives 0,2.
            foreach (string item in inText.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0))
            {
                // Searching from index 1 lets a leading minus act as a sign: "-1" has no separator
                // and parses as -1, while "-3--1" splits at index 2 into -3 and -1.
                int separator = item.IndexOf('-', 1);
                if (separator < 0)
                {
                    returnCDs.Add(int.Parse(item));
                    continue;
                }
                int first = int.Parse(item.Substring(0, separator));
                int last = int.Parse(item.Substring(separator + 1));
                // A reversed range such as "5-3" adds nothing; duplicates are kept, so "1,1-2"
                // gives 1,1,2.
                for (int returnCD = first; returnCD <= last; returnCD++)
                {
                    returnCDs.Add(returnCD);
                }
            }
            return returnCDs.ToArray();
        }
    }
}
