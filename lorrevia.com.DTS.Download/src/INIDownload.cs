/*
 * Defines the download settings file DTSDownload.ini as a process-wide singleton guarded by a
 * named mutex. On top of the base class it adds three integer settings. Load reads each with a
 * default, the setters flag a change, Save writes back only flagged values, and ClearUpdate resets
 * the flags. RemoveContinueFile loads a continue file and then deletes everything it refers to.
 */
using System;

namespace lorrevia.com.DTS.Download {
	/// <summary>ダウンロード定義ファイル</summary>
	public class INIDownload : Common.INIClientBase {
		/// <summary>プロセス間排他用オブジェクト取得文字列</summary>
		private const String c_WaitMutexString = "lorrevia.com.DTS.Download.INIDownload";
		/// <summary>ダウンロード定義情報インスタンス</summary>
		private static INIDownload s_INIDownload;
		/// <summary>ダウンロード定義情報インスタンス</summary>
		public static INIDownload INIInstance {
			get {
				// The outer null test skips the mutex once the instance exists. The inner test
				// stops a second thread that waited on the mutex from building another instance.
				// The constructor is private, so this getter is the only way to get one.
				if (s_INIDownload == null) {
					using (new Bridge.Common.WaitMutex(c_WaitMutexString)) {
						if (s_INIDownload == null) {
							s_INIDownload = new INIDownload();
						}
					}
				}
				return s_INIDownload;
			}
		}
		#region INIファイル定義
		/// <summary>INIファイル名：ダウンロード制御情報</summary>
		public override string FileName {
			get {
				return "DTSDownload.ini";
			}
		}
		/// <summary>一時フォルダ名</summary>
		public override String TempFolderName {
			get {
				return "DTSDownload";
			}
		}
		/// <summary>継続ファイルの拡張子</summary>
		public override String ContinueFileExtension {
			get {
				// Ties the base class to the same extension that DownloadContinueFile uses for its
				// file names.
				return DownloadContinueFile.c_ContinueFileExtension;
			}
		}
		#endregion
		#region INIファイル情報
		#region 状態通知間隔ミリ秒
		private const String c_WriteIntervalMilliseconds = "WriteIntervalMilliseconds";
		/// <summary>状態通知間隔ミリ秒: 取得値</summary>
		private Int32 m_WriteIntervalMilliseconds;
		/// <summary>状態通知間隔ミリ秒: 状態更新フラグ</summary>
		private Boolean m_UpdatedWriteIntervalMilliseconds;
		/// <summary>状態通知間隔ミリ秒</summary>
		public Int32 WriteIntervalMilliseconds {
			get { return m_WriteIntervalMilliseconds; }
			set {
				// Assigning the current value returns early without raising the flag, so Save does
				// not rewrite unchanged settings. The same pattern repeats in the next two
				// setters.
				if (m_WriteIntervalMilliseconds == value) {
					return;
				}
				m_WriteIntervalMilliseconds = value;
				m_UpdatedWriteIntervalMilliseconds = true;
			}
		}
		#endregion
		#region パイプライン間隔ミリ秒
		private const String c_PipelineIntervalMilliseconds = "PipelineIntervalMilliseconds";
		/// <summary>パイプライン間隔ミリ秒: 取得値</summary>
		private Int32 m_PipelineIntervalMilliseconds;
		/// <summary>パイプライン間隔ミリ秒: 状態更新フラグ</summary>
		private Boolean m_UpdatedPipelineIntervalMilliseconds;
		/// <summary>パイプライン間隔ミリ秒</summary>
		public Int32 PipelineIntervalMilliseconds {
			get { return m_PipelineIntervalMilliseconds; }
			set {
				if (m_PipelineIntervalMilliseconds == value) {
					return;
				}
				m_PipelineIntervalMilliseconds = value;
				m_UpdatedPipelineIntervalMilliseconds = true;
			}
		}
		#endregion
		#region パイプライン最大リトライ回数
		private const String c_PipelineMaximumRetryCount = "PipelineMaximumRetryCount";
		/// <summary>パイプライン最大リトライ回数: 取得値</summary>
		private Int32 m_PipelineMaximumRetryCount;
		/// <summary>パイプライン最大リトライ回数: 状態更新フラグ</summary>
		private Boolean m_UpdatedPipelineMaximumRetryCount;
		/// <summary>パイプライン最大リトライ回数</summary>
		public Int32 PipelineMaximumRetryCount {
			get { return m_PipelineMaximumRetryCount; }
			set {
				if (m_PipelineMaximumRetryCount == value) {
					return;
				}
				m_PipelineMaximumRetryCount = value;
				m_UpdatedPipelineMaximumRetryCount = true;
			}
		}
		#endregion
		#endregion
		/// <summary>コンストラクタ</summary>
		private INIDownload() {
		}
		/// <summary>読込メソッド</summary>
		protected override void Load() {
			//状態通知間隔ミリ秒読込
			m_WriteIntervalMilliseconds = INIFile[c_WriteIntervalMilliseconds].GetIntSingleValue(100);
			//パイプライン間隔ミリ秒読込
			m_PipelineIntervalMilliseconds = INIFile[c_PipelineIntervalMilliseconds].GetIntSingleValue(1000);
			//パイプライン最大リトライ回数読込
			m_PipelineMaximumRetryCount = INIFile[c_PipelineMaximumRetryCount].GetIntSingleValue(1800);
			//基底の読込メソッド
			base.Load();
		}
		/// <summary>更新フラグクリアメソッド</summary>
		protected override void ClearUpdate() {
			//状態通知間隔ミリ秒
			m_UpdatedWriteIntervalMilliseconds = false;
			//パイプライン間隔ミリ秒
			m_UpdatedPipelineIntervalMilliseconds = false;
			//パイプライン最大リトライ回数
			m_UpdatedPipelineMaximumRetryCount = false;
			//基底の更新フラグクリアメソッド
			base.ClearUpdate();
		}
		/// <summary>保存メソッド</summary>
		public override void Save() {
			//状態通知間隔ミリ秒
			if (m_UpdatedWriteIntervalMilliseconds) {
				// Only values changed through the setters since the last load or flag clear are
				// written.
				INIFile[c_WriteIntervalMilliseconds].SetIntSingleValue(m_WriteIntervalMilliseconds);
			}
			//パイプライン間隔ミリ秒
			if (m_UpdatedPipelineIntervalMilliseconds) {
				INIFile[c_PipelineIntervalMilliseconds].SetIntSingleValue(m_PipelineIntervalMilliseconds);
			}
			//パイプライン最大リトライ回数
			if (m_UpdatedPipelineMaximumRetryCount) {
				INIFile[c_PipelineMaximumRetryCount].SetIntSingleValue(m_PipelineMaximumRetryCount);
			}
			//基底の保存メソッド
			base.Save();
		}
		/// <summary>継続ファイル削除メソッド</summary>
		protected override void RemoveContinueFile(string inFilePath) {
			// The constructor reads the file first, so a continue file with another version or a
			// malformed second line throws before Delete runs, and none of its files are removed.
			new DownloadContinueFile(inFilePath).Delete();
		}
	}
}
