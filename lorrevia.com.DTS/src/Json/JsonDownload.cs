using System.Runtime.Serialization;

using lorrevia.com.Bridge.Json;

namespace lorrevia.com.DTS.Json {
	/// <summary>
	/// ダウンロード情報
	/// </summary>
	[DataContract]
	public class JsonDownload : JsonBase {
		/// <summary>
		/// JSON文字列からのインスタンス取得
		/// </summary>
		/// <param name="inJsonString"></param>
		/// <returns></returns>
		public static JsonDownload GetObject(string inJsonString) {
			return Deserialize<JsonDownload>(inJsonString);
		}
		/// <summary>
		/// Jsonインスタンスの初期化
		/// </summary>
		public JsonDownload() {}
		/// <summary>
		/// Json文字列の取得
		/// </summary>
		/// <returns></returns>
		public override string GetJsonString() {
			return Serialize<JsonDownload>(this);
		}
		/// <summary>
		/// データセットID(JsonDownload)
		/// </summary>
		[DataMember]
		public string DatasetID { get; set; }
		/// <summary>
		/// アップロードID(JsonDownload)
		/// </summary>
		[DataMember]
		public string UploadID { get; set; }
		/// <summary>
		/// ダウンロードID(JsonDownload)
		/// </summary>
		[DataMember]
		public string DownloadID { get; set; }
		/// <summary>
		/// クライアントタイプ(JsonDownload)
		/// </summary>
		[DataMember]
		public DownloadAgentTypeCode DownloadAgentType { get; set; }
		/// <summary>
		/// ホストID(JsonDownload)
		/// </summary>
		[DataMember]
		public string HostID { get; set; }
		/// <summary>
		/// ホスト名(JsonDownload)
		/// </summary>
		[DataMember]
		public string HostName { get; set; }
		/// <summary>
		/// ダウンロード状態(JsonDownload)
		/// </summary>
		[DataMember]
		public DownloadStatusCode DownloadStatus { get; set; }
		/// <summary>
		/// 進捗 (0-10000)(JsonDownload)
		/// </summary>
		[DataMember]
		public int? Progress { get; set; }
		/// <summary>
		/// コメント(JsonDownload)
		/// </summary>
		[DataMember]
		public string Comments { get; set; }
	}
}
