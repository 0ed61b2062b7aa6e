using lorrevia.com.Bridge.Common;
using lorrevia.com.AWS.Common;
using lorrevia.com.DTS.Common;

namespace lorrevia.com.DTS.Download {
	/// <summary>
	/// DataFile用Queue制御
	/// </summary>
	public class DownloadQueueControl_Data : DownloadQueueControlBase {
		/// <summary>
		/// キーファイル
		/// </summary>
		public KeyFileReader KeyFileReader { get; private set; }

		/// <summary>
		/// メソッド名
		/// </summary>
		public override string MethodName {
			get {
				return "Download DataFile";
			}
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="inDownloadControl">通信制御情報</param>
		/// <param name="inKeyFileReader">キーファイル</param>
		/// <param name="inWriteFilePath">書き込みファイルパス</param>
		public DownloadQueueControl_Data(DownloadControl inDownloadControl, KeyFileReader inKeyFileReader, string inWriteFilePath)
			: base(inWriteFilePath, inDownloadControl, inDownloadControl.StorageAccessInfo, inKeyFileReader.KeyHead) {
			// クローズ処理
			AddRelease(doRelease);
			// キーファイル
			KeyFileReader = inKeyFileReader;
		}

		/// <summary>
		/// クローズ処理
		/// </summary>
		private void doRelease() {
			// キーファイル
			if(KeyFileReader != null) {
				// Releasing twice is harmless because the reader is cleared after disposal and the
				// null check skips it next time.
				KeyFileReader.Dispose();
				KeyFileReader = null;
			}
		}

		/// <summary>
		/// Queue読込
		/// </summary>
		/// <param name="inPieceNumber">ピース番号(0～)</param>
		public override void LoadQueue(int inPieceNumber) {
			// キーファイル読み込み
			if(!KeyFileReader.Read()) {
				// Every call reads the next record from the key file in sequence, so inPieceNumber
				// only labels the error and never selects a record; pieces must be loaded in
				// order.
				throw new UserException("KeyFile Read Error:" + KeyFileReader.FilePath + "/PieceNumber:" + inPieceNumber.ToString());
			}
			// The record just read drives the fragment split for this piece.
			LoadQueueFragment(KeyFileReader.KeyRec);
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
			// Each worker shares this control, so StopRequest and the write position are common to
			// all workers of the data download.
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
