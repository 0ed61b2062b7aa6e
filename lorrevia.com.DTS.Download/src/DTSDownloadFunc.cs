/*
 * Turns path and command-line templates into concrete strings by keyword substitution. Each
 * overload that takes a folder and a file name joins them with Path.Combine, then hands off to the
 * overload that takes one path, so substitution always runs after the join. Each substituting
 * overload asks DTSCommonFunc for a fresh replacement dictionary built from the given UTC
 * timestamp. It adds %UPLOADFILENAME%, plus %DOWNLOADFILEPATH% for arguments, and passes the
 * dictionary to ConvertMethod.StringReplace. The five-argument GetCommandArguments expands the
 * path first with the same timestamp, so %DOWNLOADFILEPATH% receives an already expanded path.
 */
using System;
using System.Collections.Generic;

using lorrevia.com.Bridge.Common;

namespace lorrevia.com.DTS.Download {
	/// <summary>
	/// Every member is static or const. Dictionary.Add throws ArgumentException if the dictionary
	/// from GetFilePathReplaceDictionary already holds one of the keywords added here, so that
	/// dictionary must not define them. If the file name passed in is an absolute path,
	/// Path.Combine returns it unchanged and the folder is dropped.
	/// </summary>
	public class DTSDownloadFunc {
		/// <summary>名前付きパイプ名：ダウンロードサーバからサーバ管理サービスへの通知用受領側</summary>
		public const String c_DownloadNamedPipeReceiver = "lorrevia.com.DTS.Download.NamedPipe.Receiver";
		/// <summary>名前付きパイプ名：ダウンロードサーバからサーバ管理サービスへの通知用送信側</summary>
		public const String c_DownloadNamedPipeSender = "lorrevia.com.DTS.Download.NamedPipe.Sender";
		/// <summary>名前付きパイプ保留通知文字列接頭語</summary>
		public const String c_DownloadNamedPipe_Enable = "DownloadEnable:";
		/// <summary>名前付きパイプ現在通知文字列接頭語</summary>
		public const String c_DownloadNamedPipe_CurrentDownloadCount = "CurrentCount:";
#region コマンドライン置換
		/// <summary>置換文字列：アップロードファイル名</summary>
		private const String c_Keyword_UploadFileName = "%UPLOADFILENAME%";
		/// <summary>置換文字列：ダウンロードファイルのパス</summary>
		private const string c_Keyword_DownloadFilePath = "%DOWNLOADFILEPATH%";
		/// <summary>ダウンロードファイルのパス文字列取得</summary>
		///<param name="inNow">UTCタイムスタンプ</param>
		///<param name="inFolderPath">保存先フォルダパス</param>
		///<param name="inFileName">保存先ファイル名</param>
		///<param name="inUploadFileName">アップロードファイル名</param>
		public static String GetDownloadFilePath(UTCDateTime inNow, String inFolderPath, String inFileName, String inUploadFileName) {
			//ファイルパス
			string filePath = System.IO.Path.Combine(inFolderPath, inFileName);
			//結果を返す
			return GetDownloadFilePath(inNow, filePath, inUploadFileName);
		}
		/// <summary>ダウンロードファイルのパス文字列取得</summary>
		///<param name="inNow">UTCタイムスタンプ</param>
		///<param name="inFilePath">保存先ファイルパス</param>
		///<param name="inUploadFileName">アップロードファイル名</param>
		public static String GetDownloadFilePath(UTCDateTime inNow, String inFilePath, String inUploadFileName) {
			//置換辞書取得
			Dictionary<String, String> reserveDictionary = Common.DTSCommonFunc.GetFilePathReplaceDictionary(inNow);
			//"%UPLOADFILENAME%"の設定
			reserveDictionary.Add(c_Keyword_UploadFileName, inUploadFileName);
			//ファイル出力先フォルダパスの置換
			return ConvertMethod.StringReplace(inFilePath, reserveDictionary, true);
		}
		/// <summary>コマンド実行引数取得</summary>
		///<param name="inNow">UTCタイムスタンプ</param>
		///<param name="inCommandArguments">コマンド引数</param>
		///<param name="inFolderPath">保存先フォルダパス</param>
		///<param name="inFileName">保存先ファイル名</param>
		///<param name="inUploadFileName">アップロードファイル名</param>
		public static String GetCommandArguments(UTCDateTime inNow, String inCommandArguments, String inFolderPath, String inFileName, String inUploadFileName) {
			//ファイルパス文字列の取得
			String downloadFilePath = GetDownloadFilePath(inNow, inFolderPath, inFileName, inUploadFileName);
			//結果を返す
			return GetCommandArguments(inNow, inCommandArguments, downloadFilePath, inUploadFileName);
		}
		/// <summary>コマンド実行引数取得</summary>
		///<param name="inNow">UTCタイムスタンプ</param>
		///<param name="inCommandArguments">コマンド引数</param>
		///<param name="inFilePath">保存先ファイルパス</param>
		///<param name="inUploadFileName">アップロードファイル名</param>
		public static String GetCommandArguments(UTCDateTime inNow, String inCommandArguments, String inFilePath, String inUploadFileName) {
			//置換辞書取得
			Dictionary<String, String> reserveDictionary = Common.DTSCommonFunc.GetFilePathReplaceDictionary(inNow);
			//"%UPLOADFILENAME%"の設定
			reserveDictionary.Add(c_Keyword_UploadFileName, inUploadFileName);
			//"%DOWNLOADFILEPATH%"の設定
			reserveDictionary.Add(c_Keyword_DownloadFilePath, inFilePath);
			//コマンドの置換
			return ConvertMethod.StringReplace(inCommandArguments, reserveDictionary, true);
		}
		#endregion
		/// <summary>
		/// The class holds no instance fields, so callers use the static members without
		/// constructing one.
		/// </summary>
		public DTSDownloadFunc() {
		}
	}
}
