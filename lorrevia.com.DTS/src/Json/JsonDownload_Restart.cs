using System.Runtime.Serialization;

using lorrevia.com.Bridge.Json;

namespace lorrevia.com.DTS.Json {
	/// <summary>
	/// ダウンロード再開の要求
	/// </summary>
	[DataContract]
	public class JsonDownload_Restart : JsonBase {
		/// <summary>
		/// JSON文字列からのインスタンス取得
		/// </summary>
		/// <param name="inJsonString"></param>
		/// <returns></returns>
		public static JsonDownload_Restart GetObject(string inJsonString) {
			return Deserialize<JsonDownload_Restart>(inJsonString);
		}
		/// <summary>
		/// Jsonインスタンスの初期化
		/// </summary>
		public JsonDownload_Restart() {}
		/// <summary>
		/// Json文字列の取得
		/// </summary>
		/// <returns></returns>
		public override string GetJsonString() {
			return Serialize<JsonDownload_Restart>(this);
		}
		/// <summary>
		/// ホストID(JsonDownload_Restart)
		/// </summary>
		[DataMember]
		public string HostID { get; set; }
		/// <summary>
		/// ホスト名(JsonDownload_Restart)
		/// </summary>
		[DataMember]
		public string HostName { get; set; }
	}
}
