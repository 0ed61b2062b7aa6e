using System.Runtime.Serialization;

using lorrevia.com.Bridge.Json;
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.DTS.Json {
	/// <summary>
	/// アップロード情報
	/// </summary>
	[DataContract]
	public class JsonUpload : JsonBase {
		/// <summary>
		/// JSON文字列からのインスタンス取得
		/// </summary>
		/// <param name="inJsonString"></param>
		/// <returns></returns>
		public static JsonUpload GetObject(string inJsonString) {
			return Deserialize<JsonUpload>(inJsonString);
		}
		/// <summary>
		/// Jsonインスタンスの初期化
		/// </summary>
		public JsonUpload() {}
		/// <summary>
		/// Json文字列の取得
		/// </summary>
		/// <returns></returns>
		public override string GetJsonString() {
			return Serialize<JsonUpload>(this);
		}
		/// <summary>
		/// データセットID(JsonUpload)
		/// </summary>
		[DataMember]
		public string DatasetID { get; set; }
		/// <summary>
		/// アップロードID(JsonUpload)
		/// </summary>
		[DataMember]
		public string UploadID { get; set; }
		/// <summary>
		/// ファイル名(JsonUpload)
		/// </summary>
		[DataMember]
		public string FileName { get; set; }
		/// <summary>
		/// ピース長さ(JsonUpload)
		/// </summary>
		[DataMember]
		public int PieceLength { get; set; }
		/// <summary>
		/// アップロード長さ(JsonUpload)
		/// </summary>
		[DataMember]
		public long UploadLength { get; set; }
		/// <summary>
		/// ダウンロードが許可されているか(JsonUpload)
		/// </summary>
		[DataMember]
		public bool AllowDownload { get; set; }
		/// <summary>
		/// 状態 (100:アップロード中 700:完了)(JsonUpload)
		/// </summary>
		[DataMember]
		public int Status { get; set; }
		/// <summary>
		/// アップロード終了時刻 (1970/01/01 00:00:00 UTC からの秒数)(JsonUpload)
		/// </summary>
		[DataMember]
		public long? UploadEndTime { get; set; }
		/// <summary>
		/// アップロード終了時刻
		/// </summary>
		[IgnoreDataMember]
		public UTCDateTime UploadEndTime_UTCDateTime {
			get { return (UploadEndTime == null) ? null : GetUTCDateTime(UploadEndTime.Value); }
		}
	}
}
