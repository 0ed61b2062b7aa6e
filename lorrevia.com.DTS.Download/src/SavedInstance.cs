using System;
using System.Security.Cryptography;

using lorrevia.com.Bridge.Common;

namespace lorrevia.com.DTS.Download {
	/// <summary>
	/// 永続化インスタンス
	/// </summary>
	public class SavedInstance {
		/// <summary>
		/// 起動モード
		/// </summary>
		public RunModeCode RunMode { get; private set; }
		/// <summary>
		/// アップロードID
		/// </summary>
		public string UploadID { get; private set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="inRunMode">起動モード</param>
		/// <param name="inUploadID">アップロードID</param>
		public SavedInstance(RunModeCode inRunMode, string inUploadID) {
			// 起動モード
			RunMode = inRunMode;
			// アップロードID
			UploadID = inUploadID;
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="inEncodeString">保存エンコード文字列</param>
		public SavedInstance(string inEncodeString) {
			// Restores both fields from the two-column text produced by the getter.
			EncodeString = inEncodeString;
		}

		/// <summary>
		/// 保存エンコード文字列
		/// </summary>
		public string EncodeString {
			private set {
				CSV csv = new CSV(value, CSV.StringStyle.NoBracket);
				// Run mode is saved as its integer value, for example Pipeline as 200; renumbering
				// RunModeCode breaks existing saved strings.
				RunMode = (RunModeCode)Int32.Parse(csv[0]);
				UploadID = csv[1];
			}
			get {
				CSV csv = new CSV(2);
				csv[0] = ((int)RunMode).ToString();
				csv[1] = UploadID;
				return csv.Plain;
			}
		}
	}
}
