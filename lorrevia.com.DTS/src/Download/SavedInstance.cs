using lorrevia.com.Bridge.Common;

namespace lorrevia.com.DTS.Download {
	/// <summary>
	/// Client用のインスタンスファイルを保存、読み込むためのクラス
	/// </summary>
	public class SavedInstance {
		/// <summary>
		/// 実行モード
		/// </summary>
		public RunModeCode RunMode { get; private set; }
		/// <summary>
		/// 転送グループID
		/// </summary>
		public string UploadID { get; private set; }
		/// <summary>
		/// オブジェクトで生成
		/// </summary>
		/// <param name="inRunMode"></param>
		/// <param name="inUploadID"></param>
		public SavedInstance(RunModeCode inRunMode, string inUploadID) {
			// Constructor for saving: holds the mode and upload ID that EncodeString turns into
			// text.
			this.RunMode = inRunMode;
			this.UploadID = inUploadID;
		}
		/// <summary>
		/// 圧縮した文字列から生成
		/// </summary>
		/// <param name="inEncodeString"></param>
		public SavedInstance(string inEncodeString) {
			// Parses through the private setter; text without two fields or with a non-numeric
			// first field makes it throw.
			this.EncodeString = inEncodeString;
		}
		/// <summary>
		/// 圧縮した文字列
		/// </summary>
		public string EncodeString {
			// Field 0 is the RunMode number and field 1 is UploadID; the setter reads the same
			// order back.
			get{
				CSV lCSV = new CSV(2);
				lCSV[0] = ((int)RunMode).ToString();
				lCSV[1] = UploadID;
				return lCSV.Plain;
			}
			private set{
				CSV lCSV = new CSV(value, CSV.StringStyle.Plain);
				RunMode = (RunModeCode)int.Parse(lCSV[0]);
				UploadID = lCSV[1];
			}
		}
	}
}
