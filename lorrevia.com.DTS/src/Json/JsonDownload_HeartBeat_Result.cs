using System.Runtime.Serialization;

using lorrevia.com.Bridge.Json;

namespace lorrevia.com.DTS.Json {
	/// <summary>
	/// ダウンロードの状態通知の実行結果
	/// </summary>
	[DataContract]
	public class JsonDownload_HeartBeat_Result : JsonBase {
		/// <summary>
		/// JSON文字列からのインスタンス取得
		/// </summary>
		/// <param name="inJsonString"></param>
		/// <returns></returns>
		public static JsonDownload_HeartBeat_Result GetObject(string inJsonString) {
			return Deserialize<JsonDownload_HeartBeat_Result>(inJsonString);
		}
		/// <summary>
		/// Jsonインスタンスの初期化
		/// </summary>
		public JsonDownload_HeartBeat_Result() {}
		/// <summary>
		/// Json文字列の取得
		/// </summary>
		/// <returns></returns>
		public override string GetJsonString() {
			return Serialize<JsonDownload_HeartBeat_Result>(this);
		}
		/// <summary>
		/// ダウンロード状態(JsonDownload_HeartBeat_Result)
		/// </summary>
		[DataMember]
		public DownloadStatusCode DownloadStatus { get; set; }
	}
}
