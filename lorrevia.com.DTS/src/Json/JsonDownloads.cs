using System.Runtime.Serialization;

using lorrevia.com.Bridge.Json;

namespace lorrevia.com.DTS.Json {
	/// <summary>
	/// ダウンロード情報の一覧
	/// </summary>
	[DataContract]
	public class JsonDownloads : JsonBase {
		/// <summary>
		/// JSON文字列からのインスタンス取得
		/// </summary>
		/// <param name="inJsonString"></param>
		/// <returns></returns>
		public static JsonDownloads GetObject(string inJsonString) {
			return Deserialize<JsonDownloads>(inJsonString);
		}
		/// <summary>
		/// Jsonインスタンスの初期化
		/// </summary>
		public JsonDownloads() {}
		/// <summary>
		/// Json文字列の取得
		/// </summary>
		/// <returns></returns>
		public override string GetJsonString() {
			return Serialize<JsonDownloads>(this);
		}
		/// <summary>
		/// ダウンロード情報(JsonDownloads)
		/// </summary>
		[DataMember]
		public JsonDownload[] Downloads { get; set; }
		/// <summary>
		/// 続きがあるか(JsonDownloads)
		/// </summary>
		[DataMember]
		public bool hasNext { get; set; }
	}
}
