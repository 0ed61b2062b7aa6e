/*
 * Keeps the resume state of one download in a two-line UTF-8 continue file under the download temp
 * folder, named from the owner and download IDs. The six-argument constructor records a new
 * transfer and picks an unused GUID-named .tmp path beside the output file. The other two
 * constructors read an existing file, either from an explicit path or from a path derived from a
 * DownloadControl. Line one holds the version and line two packs seven fields through
 * Record2ndString. Save rewrites the whole file, and Delete removes the key, temp and continue
 * files. The written byte count may be updated by several threads.
 */
using System;
using System.Text;

namespace lorrevia.com.DTS.Download {
	/// <summary>ダウンロードファイルの転送時、利用される継続ファイルクラス</summary>
	public class DownloadContinueFile {
		/// <summary>ダウンロードファイルの転送時、利用される継続ファイルの拡張子</summary>
		public const string c_ContinueFileExtension = ".downloadcontinue";
		/// <summary>継続ファイルのバージョン</summary>
		private const string c_CurrentFileVersion = "010000";
		/// <summary>ダウンロードファイルの転送時、利用される継続ファイルのパス</summary>
		public string DownloadContinueFilePath { get; private set; }
		/// <summary>鍵ファイルパス</summary>
		public string KeyFilePath { get; private set; }
		/// <summary>指定情報</summary>
		public Common.SpecifiedInfo SpecifiedInfo { get; private set; }
		/// <summary>コマンド情報</summary>
		public Common.CommandInfo CommandInfo { get; private set; }
		/// <summary>出力ファイルパス</summary>
		public string WriteFilePath { get; private set; }
		/// <summary>上書きフラグ</summary>
		public bool Rewrite { get; private set; }
		/// <summary>テンポラリーファイルパス</summary>
		public string TempFilePath { get; private set; }
		/// <summary>書き出しバイト数</summary>
		private Int64 m_WriteLength;
		/// <summary>書き出しバイト数</summary>
		public Int64 WriteLength {
			// Interlocked.Read keeps the 64-bit count whole while download threads add to it.
			get {
				return System.Threading.Interlocked.Read(ref m_WriteLength);
			}
		}
		/// <summary>書き出しバイト数</summary>
		public void AddWriteLength(Int64 inWriteLength) {
			// The total returned by Interlocked.Add is discarded. Save persists whatever total the
			// field holds at the moment it runs, so it must be called after the adds that should
			// survive a restart.
			System.Threading.Interlocked.Add(ref m_WriteLength, inWriteLength);
		}
		/// <summary>ダウンロードファイルの転送時、利用される継続ファイルクラス</summary>
		/// <param name="inDownloadControl">ダウンロード情報</param>
		/// <param name="inKeyFilePath">鍵ファイルパス</param>
		/// <param name="inSpecifiedInfo">指定情報</param>
		/// <param name="inCommandInfo">コマンド情報</param>
		/// <param name="inWriteFilePath">出力ファイルパス</param>
		/// <param name="inRewrite">上書きフラグ</param>
		public DownloadContinueFile(DownloadControl inDownloadControl, string inKeyFilePath, Common.SpecifiedInfo inSpecifiedInfo, Common.CommandInfo inCommandInfo, string inWriteFilePath, bool inRewrite) {
			//ファイルパスの取得
			doGetContinueFilePath(inDownloadControl);
			//引数の記録
			KeyFilePath = inKeyFilePath;
			// These are kept as references, and Record2ndString later reads their EncodeString, so
			// they must not be null by the time Save runs.
			SpecifiedInfo = inSpecifiedInfo;
			CommandInfo = inCommandInfo;
			WriteFilePath = inWriteFilePath;
			Rewrite = inRewrite;
			// The temp file goes in the same folder as the output file. If WriteFilePath has no
			// directory part, GetDirectoryName returns null and Path.Combine then throws
			// ArgumentNullException.
			string workPath = System.IO.Path.GetDirectoryName(WriteFilePath);
			// The loop draws new GUID names until one does not exist yet. It only tests for
			// existence; the file itself is not created here.
			do {
				TempFilePath = System.IO.Path.Combine(workPath, Bridge.Common.GUID.GetGUID() + ".tmp");
			} while(System.IO.File.Exists(TempFilePath));
			// A newly recorded transfer starts from zero written bytes.
			m_WriteLength = 0;
		}
		/// <summary>ダウンロードファイルの転送時、利用される継続ファイルのパス取得</summary>
		/// <param name="inDownloadControl">ダウンロード情報</param>
		private void doGetContinueFilePath(DownloadControl inDownloadControl) {
			// The path depends only on OwnerID and DownloadID, so the loading constructor finds
			// the same file that Save wrote for that download.
			DownloadContinueFilePath = GetContinueFilePath(inDownloadControl.OwnerID, inDownloadControl.DownloadID);
		}
		/// <summary>ダウンロードファイルの転送時、利用される継続ファイルのパス取得</summary>
		/// <param name="inOwnerID">ユーザーID</param>
		/// <param name="inDownloadID">ダウンロードID</param>
		public static string GetContinueFilePath(string inOwnerID, string inDownloadID) {
			// Example: owner "u1" and download "d7" give "u1_d7.downloadcontinue" inside the temp
			// folder of the download settings. Reading INIInstance creates that settings singleton
			// if it does not exist yet.
			return System.IO.Path.Combine(INIDownload.INIInstance.TempFolderInfo.FullName, inOwnerID + "_" + inDownloadID + c_ContinueFileExtension);
		}
		/// <summary>ダウンロードファイルの転送時、利用される継続ファイルクラス</summary>
		/// <param name="inFilePath">継続ファイルパス</param>
		public DownloadContinueFile(string inFilePath) {
			//ファイルパスの取得
			DownloadContinueFilePath = inFilePath;
			//継続情報読込
			doLoad();
		}
		/// <summary>ダウンロードファイルの転送時、利用される継続ファイルクラス</summary>
		/// <param name="inDownloadControl">ダウンロード情報</param>
		public DownloadContinueFile(DownloadControl inDownloadControl) {
			//ファイルパスの取得
			doGetContinueFilePath(inDownloadControl);
			//継続情報読込
			doLoad();
		}
		/// <summary>継続情報読込</summary>
		private void doLoad() {
			//継続情報の読込
			using (Bridge.Common.TextReader inContinueFileReader = new Bridge.Common.TextReader(DownloadContinueFilePath, System.IO.FileShare.Read | System.IO.FileShare.Write | System.IO.FileShare.Delete, Encoding.UTF8)) {
				//ファイルバージョンの読込
				if (!inContinueFileReader.Read()) {
					// An empty file fails here.
					throw new Bridge.Common.UserException("Continue File 1st Read Error : " + DownloadContinueFilePath);
				}
				//ファイルバージョンのチェック
				if (inContinueFileReader.Line != c_CurrentFileVersion) {
					// The version line must equal c_CurrentFileVersion exactly; any other version
					// is refused rather than parsed.
					throw new Bridge.Common.UserException("Continue File Version Error : " + DownloadContinueFilePath);
				}
				//2行目読込
				if (!inContinueFileReader.Read()) {
					throw new Bridge.Common.UserException("Continue File 2nd Read Error : " + DownloadContinueFilePath);
				}
				//2行目解釈
				Record2ndString = inContinueFileReader.Line;
			}
		}
		/// <summary>継続ファイル2行目の文字列表現、入出力</summary>
		private string Record2ndString {
			// The getter fills slots 0 to 6 in a fixed order, and the setter reads the same
			// indices, so a change to one side needs the matching change on the other.
			get {
				Bridge.Common.BSTRX reader = new Bridge.Common.BSTRX(7);
				//鍵ファイルパス
				reader[0] = KeyFilePath;
				//指定情報
				reader[1] = SpecifiedInfo.EncodeString;
				//コマンド情報
				reader[2] = CommandInfo.EncodeString;
				//出力ファイルパス
				reader[3] = WriteFilePath;
				//上書きフラグ
				reader[4] = Rewrite.ToString();
				//テンポラリーファイルパス
				reader[5] = TempFilePath;
				//書き出しバイト数
				reader[6] = m_WriteLength.ToString();
				//文字列化
				return reader.Base64Extension;
			}
			// Boolean.Parse and Int64.Parse throw FormatException on malformed text, and that
			// exception escapes from both loading constructors.
			set {
				Bridge.Common.BSTRX writer = new Bridge.Common.BSTRX(value, Bridge.Common.BSTRX.StringStyle.Base64UrlEncode);
				//鍵ファイルパス
				KeyFilePath = writer[0];
				//指定情報
				SpecifiedInfo = new Common.SpecifiedInfo(writer[1]);
				//コマンド情報
				CommandInfo = new Common.CommandInfo(writer[2]);
				//出力ファイルパス
				WriteFilePath = writer[3];
				//上書きフラグ
				Rewrite = Boolean.Parse(writer[4]);
				//テンポラリーファイルパス
				TempFilePath = writer[5];
				//書き出しバイト数
				m_WriteLength = Int64.Parse(writer[6]);
			}
		}
		/// <summary>継続情報の保存</summary>
		public void Save() {
			//継続情報の書込
			using (Bridge.Common.TextWriter inContinueFileWriter = new Bridge.Common.TextWriter(DownloadContinueFilePath, System.IO.FileShare.None, System.IO.FileMode.Create, Encoding.UTF8)) {
				//ファイルバージョンの記録
				inContinueFileWriter.Write(c_CurrentFileVersion);
				//継続情報の記録
				inContinueFileWriter.Write(Record2ndString);
			}
		}
		/// <summary>継続情報の削除</summary>
		public void Delete() {
			//鍵ファイルの削除
			if (System.IO.File.Exists(KeyFilePath)) {
				// Each file is deleted only if it exists, so Delete can run again after partial
				// cleanup. The continue file goes last, so if an earlier delete throws, the
				// continue file still remains to describe the leftovers.
				System.IO.File.Delete(KeyFilePath);
			}
			//テンポラリーファイルの削除
			if (System.IO.File.Exists(TempFilePath)) {
				System.IO.File.Delete(TempFilePath);
			}
			//継続ファイルの削除
			if (System.IO.File.Exists(DownloadContinueFilePath)) {
				System.IO.File.Delete(DownloadContinueFilePath);
			}
		}
	}
}
