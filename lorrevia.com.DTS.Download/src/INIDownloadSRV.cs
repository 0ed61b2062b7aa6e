/*
 * Holds the download server settings from DTSDownloadSRV.ini in the INI folder as a singleton
 * guarded by a named mutex. The settings are scalar timings and counts plus a list of dataset
 * keys, and each key is turned lazily into an INIDownloadSRV_Setting_Dataset. Adding or removing a
 * dataset rebuilds both the array and the sorted key list. A removed dataset is queued so that its
 * file can be removed on Save. Updated reports any pending change, including one inside a dataset.
 * Refresh reloads everything when the main file or any dataset file reports a change on disk,
 * stopping at the first file that does.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace lorrevia.com.DTS.Download {
	/// <summary>ダウンロードサーバ定義インスタンスクラス</summary>
	public class INIDownloadSRV {
		/// <summary>プロセス間排他用オブジェクト取得文字列</summary>
		private const String c_WaitMutexString = "lorrevia.com.DTS.Download.INIDownloadSRV";
		/// <summary>ダウンロードファイル名</summary>
		public const String c_FileName = "DTSDownloadSRV.ini";
		/// <summary>ダウンロードサーバ定義情報インスタンス</summary>
		private static INIDownloadSRV s_INIDownloadSRV;
		/// <summary>ダウンロードサーバ定義ファイル</summary>
		private Bridge.Common.INIFile m_INIFile;
	#region INIファイル情報
		#region 起動直後実行待ち秒
		/// <summary>
		/// Each key constant is the INI entry name for the setting kept in the fields after it.
		/// </summary>
		private const String c_ServiceStartWaitSeconds_Boot = "ServiceStartWaitSeconds_Boot";
		/// <summary>起動直後実行待ち秒: 取得値</summary>
		private Int32 m_ServiceStartWaitSeconds_Boot;
		/// <summary>起動直後実行待ち秒: 状態更新フラグ</summary>
		private Boolean m_UpdatedServiceStartWaitSeconds_Boot;
		#endregion
		#region 起動直後実行不要秒
		private const String c_ServiceStartWaitSeconds_Quick = "ServiceStartWaitSeconds_Quick";
		/// <summary>起動直後実行不要秒: 取得値</summary>
		private Int32 m_ServiceStartWaitSeconds_Quick;
		/// <summary>起動直後実行不要秒: 状態更新フラグ</summary>
		private Boolean m_UpdatedServiceStartWaitSeconds_Quick;
		#endregion
		#region オフセット秒
		private const String c_OffsetSeconds = "OffsetSeconds";
		/// <summary>オフセット秒: 取得値</summary>
		private Int32 m_OffsetSeconds;
		/// <summary>オフセット秒: 状態更新フラグ</summary>
		private Boolean m_UpdatedOffsetSeconds;
		#endregion
		#region 最大同時ダウンロード数
		private const String c_WorkerThreadCount = "WorkerThreadCount";
		/// <summary>最大同時ダウンロード数: 取得値</summary>
		private Int32 m_WorkerThreadCount;
		/// <summary>最大同時ダウンロード数: 状態更新フラグ</summary>
		private Boolean m_UpdatedWorkerThreadCount;
		#endregion
		#region ワーカスレッド間隔ミリ秒
		private const String c_WorkerThreadIntervalMilliSeconds = "WorkerThreadIntervalMilliSeconds";
		/// <summary>ワーカスレッド間隔ミリ秒: 取得値</summary>
		private Int32 m_WorkerThreadIntervalMilliSeconds;
		/// <summary>ワーカスレッド間隔ミリ秒: 状態更新フラグ</summary>
		private Boolean m_UpdatedWorkerThreadIntervalMilliSeconds;
		#endregion
		#region エンキュー確認間隔ミリ秒
		private const String c_CheckEnqueueIntervalMilliSeconds = "CheckEnqueueIntervalMilliSeconds";
		/// <summary>エンキュー確認間隔ミリ秒: 取得値</summary>
		private Int32 m_CheckEnqueueIntervalMilliSeconds;
		/// <summary>エンキュー確認間隔ミリ秒: 状態更新フラグ</summary>
		private Boolean m_UpdatedCheckEnqueueIntervalMilliSeconds;
		#endregion
		#region HTTP通信の実施タイムアウト秒
		private const String c_HttpTimeoutSeconds = "HttpTimeoutSeconds";
		/// <summary>HTTP通信の実施タイムアウト秒: 取得値</summary>
		private Int32 m_HttpTimeoutSeconds;
		/// <summary>HTTP通信の実施タイムアウト秒: 状態更新フラグ</summary>
		private Boolean m_UpdatedHttpTimeoutSeconds;
		#endregion
		/// <summary>字句取得文字列配列:ダウンロードサーバ定義ファイルを扱うデータセットキー一覧</summary>
		private const String c_DatasetInfos = "DatasetInfos";
		/// <summary>ダウンロードサーバ定義情報取得値:ダウンロードサーバ定義ファイルを扱うデータセットキー一覧</summary>
		private String[] m_DatasetInfos;
		/// <summary>ダウンロードサーバ定義状態フラグ:ダウンロードサーバ定義ファイルを扱うデータセットキー一覧</summary>
		private Boolean m_UpdatedDatasetInfos;
		/// <summary>ダウンロードサーバ定義情報配列:ダウンロードサーバ定義ファイルを扱うデータセット定義情報一覧</summary>
		private INIDownloadSRV_Setting_Dataset[] m_INIDownloadSRV_Setting_Datasets;
	#endregion
		/// <summary>実行中インスタンス処理用削除済みデータセット一覧</summary>
		private List<INIDownloadSRV_Setting_Dataset> m_RemovedINIDownloadSRV_Setting_DatasetList;
		/// <summary>ダウンロードサーバ定義情報インスタンス</summary>
		public static INIDownloadSRV INIInstance {
			get {
				// The outer null test skips the mutex once the instance exists. The inner test
				// stops a thread that waited from building a second instance, which would read the
				// file again.
				if (s_INIDownloadSRV == null) {
					using (new Bridge.Common.WaitMutex(c_WaitMutexString)) {
						if (s_INIDownloadSRV == null) {
							s_INIDownloadSRV = new INIDownloadSRV();
						}
					}
				}
				return s_INIDownloadSRV;
			}
		}
		/// <summary>ダウンロードサーバ定義ファイル更新判定</summary>
		public Boolean Updated {
			// Returns true on the first flag that is set, so the order of the checks does not
			// affect the result. The dataset loop reads INIDownloadSRV_Setting_Datasets, which
			// builds the dataset objects if they have not been built yet.
			get {
				//サービス開始起動直後実行不要秒取得
				if (m_UpdatedServiceStartWaitSeconds_Boot) {
					return true;
				}
				//サービス開始起動停止実行不要秒取得
				if (m_UpdatedServiceStartWaitSeconds_Quick) {
					return true;
				}
				//ワーカスレッド数取得
				if (m_UpdatedWorkerThreadCount) {
					return true;
				}
				//オフセット秒
				if (m_UpdatedOffsetSeconds) {
					return true;
				}
				//ワーカスレッド間隔ミリ秒取得
				if (m_UpdatedWorkerThreadIntervalMilliSeconds) {
					return true;
				}
				//登録確認間隔ミリ秒取得
				if (m_UpdatedCheckEnqueueIntervalMilliSeconds) {
					return true;
				}
				//HTTP通信の実施タイムアウト秒
				if (m_UpdatedHttpTimeoutSeconds) {
					return true;
				}
				//使用データセットキーリスト取得
				if (m_UpdatedDatasetInfos) {
					return true;
				}
				//使用データセット情報配列毎に
				foreach (INIDownloadSRV_Setting_Dataset iniSetting in INIDownloadSRV_Setting_Datasets) {
					//状態変更確認
					if (iniSetting.Updated) {
						//変更ありの判定返却
						return true;
					}
				}
				//変更なしの判定を返す
				return false;
			}
		}
	#region INIファイルデータアクセス
		/// <summary>起動直後実行待ち秒</summary>
		public Int32 ServiceStartWaitSeconds_Boot {
			get {
				return m_ServiceStartWaitSeconds_Boot;
			}
			set {
				// Assigning the current value returns without raising the flag, so Save leaves
				// that INI entry untouched. Every scalar setter below follows the same rule.
				if (m_ServiceStartWaitSeconds_Boot == value) {
					return;
				}
				m_ServiceStartWaitSeconds_Boot = value;
				m_UpdatedServiceStartWaitSeconds_Boot = true;
			}
		}
		/// <summary>起動直後実行不要秒</summary>
		public Int32 ServiceStartWaitSeconds_Quick {
			get {
				return m_ServiceStartWaitSeconds_Quick;
			}
			set {
				if (m_ServiceStartWaitSeconds_Quick == value) {
					return;
				}
				m_ServiceStartWaitSeconds_Quick = value;
				m_UpdatedServiceStartWaitSeconds_Quick = true;
			}
		}
		/// <summary>オフセット秒</summary>
		public Int32 OffsetSeconds {
			get {
				return m_OffsetSeconds;
			}
			set {
				if (m_OffsetSeconds == value) {
					return;
				}
				m_OffsetSeconds = value;
				m_UpdatedOffsetSeconds = true;
			}
		}
		/// <summary>最大ダウンロード数ダウンロード数</summary>
		public Int32 WorkerThreadCount {
			get {
				return m_WorkerThreadCount;
			}
			set {
				if (m_WorkerThreadCount == value) {
					return;
				}
				m_WorkerThreadCount = value;
				m_UpdatedWorkerThreadCount = true;
			}
		}
		/// <summary>ワーカスレッド間隔ミリ秒</summary>
		public Int32 WorkerThreadIntervalMilliSeconds {
			get {
				return m_WorkerThreadIntervalMilliSeconds;
			}
			set {
				if (m_WorkerThreadIntervalMilliSeconds == value) {
					return;
				}
				m_WorkerThreadIntervalMilliSeconds = value;
				m_UpdatedWorkerThreadIntervalMilliSeconds = true;
			}
		}
		/// <summary>登録確認間隔ミリ秒</summary>
		public Int32 CheckEnqueueIntervalMilliSeconds {
			get {
				return m_CheckEnqueueIntervalMilliSeconds;
			}
			set {
				if (m_CheckEnqueueIntervalMilliSeconds == value) {
					return;
				}
				m_CheckEnqueueIntervalMilliSeconds = value;
				m_UpdatedCheckEnqueueIntervalMilliSeconds = true;
			}
		}
		/// <summary>HTTP実施タイムアウト秒</summary>
		public Int32 HttpTimeoutSeconds {
			get {
				return m_HttpTimeoutSeconds;
			}
			set {
				if (m_HttpTimeoutSeconds == value) {
					return;
				}
				m_HttpTimeoutSeconds = value;
				m_UpdatedHttpTimeoutSeconds = true;
			}
		}
		/// <summary>使用ダウンロードサーバ定義情報データセットキーリスト</summary>
		public String[] DatasetInfos {
			get { return m_DatasetInfos; }
			private set {
				// When CompareStrings reports that the old and new arrays match, the flag stays
				// unset and the old array is kept.
				if (Bridge.Common.CheckMethod.CompareStrings(m_DatasetInfos, value)) {
					return;
				}
				m_DatasetInfos = value;
				m_UpdatedDatasetInfos = true;
			}
		}
		/// <summary>使用ダウンロードサーバ定義情報データセット情報配列</summary>
		public INIDownloadSRV_Setting_Dataset[] INIDownloadSRV_Setting_Datasets {
			// The array is built only when the field is null, which happens at construction and
			// after each reload. It creates one dataset per key in DatasetInfos and then orders
			// them with INIDownloadSRV_Setting_Dataset.Compare. Later reads return the same array
			// until the private setter or a reload replaces it.
			get {
				//ダウンロードサーバ定義情報データセット情報配列が未生成の場合
				if (m_INIDownloadSRV_Setting_Datasets == null) {
					//ダウンロードサーバ定義情報データセット情報リスト生成
					List<INIDownloadSRV_Setting_Dataset> datasetList = new List<INIDownloadSRV_Setting_Dataset>();
					//使用するダウンロードサーバ定義情報データセットのデータセットキー毎に
					foreach (String datasetInfo in DatasetInfos) {
						//ダウンロードサーバ定義情報データセットを生成して登録
						datasetList.Add(new INIDownloadSRV_Setting_Dataset(datasetInfo));
					}
					//ダウンロードサーバ定義情報データセットリストを起動順に並び変え
					datasetList.Sort(INIDownloadSRV_Setting_Dataset.Compare);
					//ダウンロードサーバ定義情報データセットリストをダウンロードサーバ定義情報データセット情報配列で保存
					m_INIDownloadSRV_Setting_Datasets = datasetList.ToArray();
				}
				//ダウンロードサーバ定義情報データセット情報配列を返す
				return m_INIDownloadSRV_Setting_Datasets;
			}
			// The array is stored in the order given, and Add appends at the end, so after Add the
			// order is insertion order rather than Compare order until the next reload. Keys are
			// then collected, sorted with String.Compare and assigned through DatasetInfos, which
			// raises the flag only when the key set changed. Example: removing dataset "B" from
			// keys "A","B" yields ["A"], which differs, so Save will write the new list.
			private set {
				//ダウンロードサーバ定義情報データセット情報配列で保持
				m_INIDownloadSRV_Setting_Datasets = value;
				//使用するダウンロードサーバ定義情報データセットのデータセットキーリストを生成
				List<String> datasetInfoList = new List<String>();
				//ダウンロードサーバ定義情報データセット情報配列毎に
				foreach(INIDownloadSRV_Setting_Dataset datasetInfo in m_INIDownloadSRV_Setting_Datasets) {
					//データセットキーをリスト化
					datasetInfoList.Add(datasetInfo.DatasetInfo);
				}
				//使用するダウンロードサーバ定義情報データセットのデータセットキーリストを並び変え
				datasetInfoList.Sort(String.Compare);
				//使用するダウンロードサーバ定義情報データセットのデータセットキーリストを保存
				DatasetInfos = datasetInfoList.ToArray();
			}
		}
		/// <summary>ダウンロードサーバ定義にダウンロードサーバ定義情報データセットを登録</summary>
		public void AddINIDownloadSRV_Setting_Dataset(INIDownloadSRV_Setting_Dataset inINIDownloadSRV_Setting_Dataset) {
			//使用ダウンロードサーバ定義情報データセット情報リスト生成
			List<INIDownloadSRV_Setting_Dataset> iniSetting_DatasetList = new List<INIDownloadSRV_Setting_Dataset>(INIDownloadSRV_Setting_Datasets);
			//ダウンロードサーバ定義情報データセットの追加
			iniSetting_DatasetList.Add(inINIDownloadSRV_Setting_Dataset);
			//使用ダウンロードサーバ定義情報データセット情報リストを配列で保存
			INIDownloadSRV_Setting_Datasets = iniSetting_DatasetList.ToArray();
		}
		/// <summary>ダウンロードサーバ定義からダウンロードサーバ定義情報データセットを削除</summary>
		public void RemoveINIDownloadSRV_Setting_Dataset(INIDownloadSRV_Setting_Dataset inINIDownloadSRV_Setting_Dataset) {
			//使用ダウンロードサーバ定義情報データセット情報リスト生成
			List<INIDownloadSRV_Setting_Dataset> iniSetting_DatasetList = new List<INIDownloadSRV_Setting_Dataset>(INIDownloadSRV_Setting_Datasets);
			//使用ダウンロードサーバ定義情報データセット情報リストからダウンロードサーバ定義情報データセットを削除
			iniSetting_DatasetList.Remove(inINIDownloadSRV_Setting_Dataset);
			//使用ダウンロードサーバ定義情報データセット情報リストを配列で保存
			INIDownloadSRV_Setting_Datasets = iniSetting_DatasetList.ToArray();
			//削除対象ファイルリストに追加
			m_RemovedINIDownloadSRV_Setting_DatasetList.Add(inINIDownloadSRV_Setting_Dataset);
		}
	#endregion
		/// <summary>コンストラクタ</summary>
		private INIDownloadSRV() {
			// The settings file is opened in the INI folder from DTSEnvironments and read at once,
			// so the getters hold file values as soon as the singleton exists.
			m_INIFile = new Bridge.Common.INIFile(Common.DTSEnvironments.Instance.INIFolderInfo.FullName, c_FileName, false, false);
			// doLoad reads MaximumRunCount and DefaultHttpTimeoutSeconds from
			// INIDownload.INIInstance as defaults, so constructing this object also creates that
			// singleton. It also empties the queue of removed datasets, so a Refresh that reloads
			// between Remove and Save drops the pending file removal.
			doLoad();
		}
		/// <summary>ダウンロードサーバ定義データロードメソッド</summary>
		private void doLoad() {
			//INIファイル設定数値取得
			//起動直後実行待ち秒：60
			m_ServiceStartWaitSeconds_Boot = m_INIFile[c_ServiceStartWaitSeconds_Boot].GetIntSingleValue(60);
			//起動直後実行不要秒：0
			m_ServiceStartWaitSeconds_Quick = m_INIFile[c_ServiceStartWaitSeconds_Quick].GetIntSingleValue(0);
			// Defaults to 30 when the entry is absent.
			m_OffsetSeconds = m_INIFile[c_OffsetSeconds].GetIntSingleValue(30);
			//ワーカスレッド数：最大実行数
			m_WorkerThreadCount = m_INIFile[c_WorkerThreadCount].GetIntSingleValue(INIDownload.INIInstance.MaximumRunCount);
			//ワーカスレッド間隔ミリ秒：1000
			m_WorkerThreadIntervalMilliSeconds = m_INIFile[c_WorkerThreadIntervalMilliSeconds].GetIntSingleValue(1000);
			//登録確認間隔ミリ秒：60000
			m_CheckEnqueueIntervalMilliSeconds = m_INIFile[c_CheckEnqueueIntervalMilliSeconds].GetIntSingleValue(60000);
			//HTTP通信の実施タイムアウト秒
			m_HttpTimeoutSeconds = m_INIFile[c_HttpTimeoutSeconds].GetIntSingleValue(INIDownload.INIInstance.DefaultHttpTimeoutSeconds);
			//使用ダウンロード情報設定リスト生成
			List<String> iniSettingList = new List<String>(m_INIFile[c_DatasetInfos].Params);
			//INIファイル管理のダウンロード情報設定リストをデータセットキーで並び変え
			iniSettingList.Sort(String.Compare);
			//使用ダウンロード情報設定リストをメンバ変数に保存
			m_DatasetInfos = iniSettingList.ToArray();
			//ダウンロードサーバ定義情報データセット情報配列は再読込したデータセットキーリストから再生成
			m_INIDownloadSRV_Setting_Datasets = null;
			//実行中インスタンス処理用削除済みデータセット一覧初期化
			m_RemovedINIDownloadSRV_Setting_DatasetList = new List<INIDownloadSRV_Setting_Dataset>();
			//更新フラグクリアメソッド
			doClearUpdate();
		}
		/// <summary>更新フラグクリアメソッド</summary>
		private void doClearUpdate() {
			//起動直後実行待ち秒
			m_UpdatedServiceStartWaitSeconds_Boot = false;
			//起動直後実行不要秒
			m_UpdatedServiceStartWaitSeconds_Quick = false;
			//オフセット秒
			m_UpdatedOffsetSeconds = false;
			//最大ダウンロード数
			m_UpdatedWorkerThreadCount = false;
			//ワーカスレッド間隔ミリ秒
			m_UpdatedWorkerThreadIntervalMilliSeconds = false;
			//登録確認間隔ミリ秒
			m_UpdatedCheckEnqueueIntervalMilliSeconds = false;
			//HTTP通信の実施タイムアウト秒
			m_UpdatedHttpTimeoutSeconds = false;
			//使用ダウンロード情報設定リスト
			m_UpdatedDatasetInfos = false;
		}
		/// <summary>ダウンロードサーバ定義ファイル再読込</summary>
		public Boolean Refresh() {
			//ダウンロードサーバ定義再読込
			if (!doRefresh()) {
				//結果を返す
				return false;
			}
			//設定再読込
			doLoad();
			//正常終了を返す
			return true;
		}
		/// <summary>ダウンロードサーバ定義ファイル変更チェック</summary>
		private Boolean doRefresh() {
			//ダウンロードサーバ定義ファイルのRefreshを実施
			if (m_INIFile.Refresh()) {
				//すでに変更されているという結果を返す
				return true;
			}
			//使用ダウンロード情報設定毎に
			foreach (INIDownloadSRV_Setting_Dataset iniSetting in INIDownloadSRV_Setting_Datasets) {
				//ダウンロードサーバ定義ファイルのRefreshを実施
				if (iniSetting.INIFile.Refresh()) {
					//すでに変更されているという結果を返す
					return true;
				}
			}
			//変更無しの結果を返す
			return false;
		}
		/// <summary>ダウンロード定義データをINIに書き戻し</summary>
		public void Save() {
			//起動直後実行待ち秒
			if (m_UpdatedServiceStartWaitSeconds_Boot) {
				// Each scalar is written only when its flag is set; unchanged entries keep their
				// text in the file.
				m_INIFile[c_ServiceStartWaitSeconds_Boot].SetIntSingleValue(m_ServiceStartWaitSeconds_Boot);
			}
			//起動直後実行不要秒
			if (m_UpdatedServiceStartWaitSeconds_Quick) {
				m_INIFile[c_ServiceStartWaitSeconds_Quick].SetIntSingleValue(m_ServiceStartWaitSeconds_Quick);
			}
			//オフセット秒
			if (m_UpdatedOffsetSeconds) {
				m_INIFile[c_OffsetSeconds].SetIntSingleValue(m_OffsetSeconds);
			}
			//最大ダウンロード数
			if (m_UpdatedWorkerThreadCount) {
				m_INIFile[c_WorkerThreadCount].SetIntSingleValue(m_WorkerThreadCount);
			}
			//ワーカスレッド間隔ミリ秒
			if (m_UpdatedWorkerThreadIntervalMilliSeconds) {
				m_INIFile[c_WorkerThreadIntervalMilliSeconds].SetIntSingleValue(m_WorkerThreadIntervalMilliSeconds);
			}
			//登録確認間隔ミリ秒
			if (m_UpdatedCheckEnqueueIntervalMilliSeconds) {
				m_INIFile[c_CheckEnqueueIntervalMilliSeconds].SetIntSingleValue(m_CheckEnqueueIntervalMilliSeconds);
			}
			//HTTP通信の実施タイムアウト秒
			if (m_UpdatedHttpTimeoutSeconds) {
				m_INIFile[c_HttpTimeoutSeconds].SetIntSingleValue(m_HttpTimeoutSeconds);
			}
			//使用ダウンロードサーバ定義情報データセットキーリスト
			if (m_UpdatedDatasetInfos) {
				// The sorted key list is written first. Every listed dataset is then saved, and
				// after that the main file is saved. Only after the main file stops naming a
				// dataset is that dataset's file removed, and it is skipped when a dataset with
				// the same key is listed again. Finally the removal queue is emptied and all flags
				// are cleared.
				m_INIFile[c_DatasetInfos].Params = DatasetInfos;
			}
			//使用ダウンロードサーバ定義情報データセット毎に
			foreach (INIDownloadSRV_Setting_Dataset iniSetting in INIDownloadSRV_Setting_Datasets) {
				//ダウンロードサーバ定義保存
				iniSetting.Save();
			}
			//ダウンロードサーバ定義保存
			m_INIFile.Save("DTS");
			//削除対象設定ファイル毎に
			foreach (INIDownloadSRV_Setting_Dataset iniSetting in m_RemovedINIDownloadSRV_Setting_DatasetList) {
				//再追加されて一覧にあるデータセットは同じファイルを使うので削除しない
				if (!INIDownloadSRV_Setting_Datasets.Any(listed => listed.DatasetInfo == iniSetting.DatasetInfo)) {
					//ダウンロードサーバ定義情報を削除
					iniSetting.Remove();
				}
			}
			//削除対象ファイルリスト初期化
			m_RemovedINIDownloadSRV_Setting_DatasetList = new List<INIDownloadSRV_Setting_Dataset>();
			//更新フラグクリアメソッド
			doClearUpdate();
		}
	}
}
