using System.Runtime.Serialization;

using lorrevia.com.Bridge.Json;

namespace lorrevia.com.DTS.Json {
	/// <summary>
	/// ダウンロードの状態通知
	/// </summary>
	[DataContract]
	public class JsonDownload_HeartBeat : JsonBase {
		/// <summary>
		/// JSON文字列からのインスタンス取得
		/// </summary>
		/// <param name="inJsonString"></param>
		/// <returns></returns>
		public static JsonDownload_HeartBeat GetObject(string inJsonString) {
			return Deserialize<JsonDownload_HeartBeat>(inJsonString);
		}
		/// <summary>
		/// Jsonインスタンスの初期化
		/// </summary>
		public JsonDownload_HeartBeat() {}
		/// <summary>
		/// Json文字列の取得
		/// </summary>
		/// <returns></returns>
		public override string GetJsonString() {
			return Serialize<JsonDownload_HeartBeat>(this);
		}
		/// <summary>
		/// ホストID(JsonDownload_HeartBeat)
		/// </summary>
		[DataMember]
		public string HostID { get; set; }
		/// <summary>
		/// 進捗 (0-10000)(JsonDownload_HeartBeat)
		/// </summary>
		[DataMember]
		public int Progress { get; set; }
	}
}
