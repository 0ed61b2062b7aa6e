using System.Runtime.Serialization;

using lorrevia.com.Bridge.Json;

namespace lorrevia.com.DTS.Json {
	/// <summary>
	/// ダウンロード開始の要求
	/// </summary>
	[DataContract]
	public class JsonDownload_Start : JsonBase {
		/// <summary>
		/// JSON文字列からのインスタンス取得
		/// </summary>
		/// <param name="inJsonString"></param>
		/// <returns></returns>
		public static JsonDownload_Start GetObject(string inJsonString) {
			return Deserialize<JsonDownload_Start>(inJsonString);
		}
		/// <summary>
		/// Jsonインスタンスの初期化
		/// </summary>
		public JsonDownload_Start() {}
		/// <summary>
		/// Json文字列の取得
		/// </summary>
		/// <returns></returns>
		public override string GetJsonString() {
			return Serialize<JsonDownload_Start>(this);
		}
		/// <summary>
		/// アップロードID(JsonDownload_Start)
		/// </summary>
		[DataMember]
		public string UploadID { get; set; }
		/// <summary>
		/// クライアントタイプ(JsonDownload_Start)
		/// </summary>
		[DataMember]
		public DownloadAgentTypeCode DownloadAgentType { get; set; }
		/// <summary>
		/// ホストID(JsonDownload_Start)
		/// </summary>
		[DataMember]
		public string HostID { get; set; }
		/// <summary>
		/// ホスト名(JsonDownload_Start)
		/// </summary>
		[DataMember]
		public string HostName { get; set; }
	}
}
