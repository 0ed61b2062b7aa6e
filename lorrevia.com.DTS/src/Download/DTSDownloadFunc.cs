/*
 * Builds download file paths and command-argument strings by replacing keywords in templates. Each
 * method starts from the time-based dictionary returned by
 * DTSCommonFunc.GetFilePathReplaceDictionary for the given time and adds %UPLOADFILENAME%. The
 * command-argument methods also add %DOWNLOADFILEPATH%, filled with a path resolved by the same
 * rules. The public constants name the two download pipes and the prefixes of two pipe messages.
 */
using System.Collections.Generic;
using System.IO;
using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Common;

namespace lorrevia.com.DTS.Download
{
    /// <summary>
    /// 定数や汎用的な static関数群
    /// </summary>
    public class DTSDownloadFunc
    {
        /// <summary>
        /// 受信側の名前付きパイプの名称
        /// </summary>
        public const string c_DownloadNamedPipeReceiver = "lorrevia.com.DTS.Download.NamedPipe.Receiver";
        /// <summary>
        /// 送信側の名前付きパイプの名称
        /// </summary>
        public const string c_DownloadNamedPipeSender = "lorrevia.com.DTS.Download.NamedPipe.Sender";
        /// <summary>
        /// 名前付きパイプメッセージ - ダウンロード使用可否
        /// </summary>
        public const string c_DownloadNamedPipe_Enable = "DownloadEnable:";
        /// <summary>
        /// 名前付きパイプメッセージ - 現在の実行数
        /// </summary>
        public const string c_DownloadNamedPipe_CurrentDownloadCount = "CurrentCount:";
        /// <summary>
        /// 置き換えキーワード
        /// </summary>
        private const string c_Keyword_UploadFileName = "%UPLOADFILENAME%";
        /// <summary>
        /// 置き換えキーワード
        /// </summary>
        private const string c_Keyword_DownloadFilePath = "%DOWNLOADFILEPATH%";

        /// <summary>
        /// ダウンロードするファイルパスを取得する
        /// </summary>
        /// <param name="inNow">実行時間</param>
        /// <param name="inFolderPath">フォルダのパス</param>
        /// <param name="inFileName">ファイル名(置き換えキーワード付)</param>
        /// <param name="inUploadFileName">アップロード元のファイル名</param>
        /// <returns>ダウンロードするファイルパス</returns>
        public static string GetDownloadFilePath(UTCDateTime inNow, string inFolderPath, string inFileName, string inUploadFileName)
        {
            // The folder and file name are joined before replacement, so keywords in the folder
            // part are replaced as well. A rooted inFileName makes Path.Combine ignore the folder.
            string filePath = Path.Combine(inFolderPath, inFileName);
            return GetDownloadFilePath(inNow, filePath, inUploadFileName);
        }
        /// <summary>
        /// ダウンロードするファイルパスを取得する
        /// </summary>
        /// <param name="inNow">実行時間</param>
        /// <param name="inFilePath">ファイルのパス(置き換えキーワード付)</param>
        /// <param name="inUploadFileName">アップロード元のファイル名</param>
        /// <returns>ダウンロードするファイルパス</returns>
        public static string GetDownloadFilePath(UTCDateTime inNow, string inFilePath, string inUploadFileName)
        {
            // Both the path and the arguments are built from the same inNow in the five-argument
            // GetCommandArguments, so their time keywords agree.
            Dictionary<string, string> replaceDictionary = DTSCommonFunc.GetFilePathReplaceDictionary(inNow);
            // Dictionary.Add throws ArgumentException if the dictionary from
            // GetFilePathReplaceDictionary already holds this keyword; the same applies to both
            // Add calls below.
            replaceDictionary.Add(c_Keyword_UploadFileName, inUploadFileName);
            return ConvertMethod.StringReplace(inFilePath, replaceDictionary, true);
        }
        /// <summary>
        /// コマンド引数を取得する
        /// </summary>
        /// <param name="inNow">実行時間</param>
        /// <param name="inCommandArguments">コマンド引数</param>
        /// <param name="inFolderPath">フォルダのパス</param>
        /// <param name="inFileName">ファイル名(置き換えキーワード付)</param>
        /// <param name="inUploadFileName">アップロード元のファイル名</param>
        /// <returns>コマンド引数</returns>
        public static string GetCommandArguments(UTCDateTime inNow, string inCommandArguments, string inFolderPath, string inFileName, string inUploadFileName)
        {
            // The path is resolved first and then becomes the %DOWNLOADFILEPATH% value. Example:
            // folder C:\in, file name %UPLOADFILENAME%.bak and upload name a.csv give
            // C:\in\a.csv.bak, so the arguments "/f %DOWNLOADFILEPATH%" become "/f
            // C:\in\a.csv.bak".
            string filePath = GetDownloadFilePath(inNow, inFolderPath, inFileName, inUploadFileName);
            return GetCommandArguments(inNow, inCommandArguments, filePath, inUploadFileName);
        }
        /// <summary>
        /// コマンド引数を取得する
        /// </summary>
        /// <param name="inNow">実行時間</param>
        /// <param name="inCommandArguments">コマンド引数(置き換えキーワード付)</param>
        /// <param name="inFilePath">ダウンロードファイルパス</param>
        /// <param name="inUploadFileName">アップロード元のファイル名</param>
        /// <returns>コマンド引数</returns>
        public static string GetCommandArguments(UTCDateTime inNow, string inCommandArguments, string inFilePath, string inUploadFileName)
        {
            Dictionary<string, string> replaceDictionary = DTSCommonFunc.GetFilePathReplaceDictionary(inNow);
            replaceDictionary.Add(c_Keyword_UploadFileName, inUploadFileName);
            replaceDictionary.Add(c_Keyword_DownloadFilePath, inFilePath);
            return ConvertMethod.StringReplace(inCommandArguments, replaceDictionary, true);
        }
    }
}
