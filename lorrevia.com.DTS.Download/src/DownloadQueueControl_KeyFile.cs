using lorrevia.com.Bridge.Common;
using lorrevia.com.AWS.Common;
using lorrevia.com.DTS.Common;

namespace lorrevia.com.DTS.Download {
	/// <summary>
	/// KeyFile用Queue制御
	/// </summary>
	public class DownloadQueueControl_KeyFile : DownloadQueueControlBase {
		/// <summary>
		/// 2次キーファイル
		/// </summary>
		public KeyFile KeyFile2nd { get; private set; }

		/// <summary>
		/// メソッド名
		/// </summary>
		public override string MethodName {
			get {
				return "Download KeyFile";
			}
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="inDownloadControl">通信制御情報</param>
		/// <param name="inKeyFile2nd">2次キーファイル</param>
		/// <param name="inKeyFilePath">2次キーファイルパス</param>
		public DownloadQueueControl_KeyFile(DownloadControl inDownloadControl, KeyFile inKeyFile2nd, string inKeyFilePath)
			: base(inKeyFilePath, inDownloadControl, inDownloadControl.StorageAccessInfo, inKeyFile2nd.KeyHead) {
			// クローズ処理
			AddRelease(doRelease);
			// 2次キーファイル
			KeyFile2nd = inKeyFile2nd;
		}

		/// <summary>
		/// クローズ処理
		/// </summary>
		private void doRelease() {
		}

		/// <summary>
		/// Queue読込
		/// </summary>
		/// <param name="inPieceNumber">ピース番号(0～)</param>
		public override void LoadQueue(int inPieceNumber) {
			// キーレコード
			KeyRec rec = KeyFile2nd.KeyRecs[inPieceNumber];
			// Unlike the data file, records come from an in-memory list indexed by piece number,
			// so an index past KeyRecs throws rather than reading further.
			LoadQueueFragment(rec);
		}

		/// <summary>
		/// Queue終了
		/// </summary>
		public override void EndQueue() {
			// 解放
			doRelease();
		}

		/// <summary>
		/// Worker作成
		/// </summary>
		/// <returns>Worker</returns>
		public override ClientQueueWorkerBase CreateQueueWorker() {
			// The key file download reuses the same worker as data pieces; only the method name
			// and record source differ.
			return new DownloadQueueWorker(MethodName, DownloadControl, this);
		}

		/// <summary>
		/// HeartBeat作成
		/// </summary>
		/// <returns>HeartBeat</returns>
		public override ClientHeartBeatBase CreateHeartBeat() {
			return new DownloadHeartBeat(DownloadControl, this);
		}
	}
}
