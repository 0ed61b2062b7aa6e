using System.Runtime.Serialization;

using lorrevia.com.Bridge.Json;

namespace lorrevia.com.DTS.Json {
	/// <summary>
	/// アップロード情報の一覧
	/// </summary>
	[DataContract]
	public class JsonUploads : JsonBase {
		/// <summary>
		/// JSON文字列からのインスタンス取得
		/// </summary>
		/// <param name="inJsonString"></param>
		/// <returns></returns>
		public static JsonUploads GetObject(string inJsonString) {
			return Deserialize<JsonUploads>(inJsonString);
		}
		/// <summary>
		/// Jsonインスタンスの初期化
		/// </summary>
		public JsonUploads() {}
		/// <summary>
		/// Json文字列の取得
		/// </summary>
		/// <returns></returns>
		public override string GetJsonString() {
			return Serialize<JsonUploads>(this);
		}
		/// <summary>
		/// アップロード情報(JsonUploads)
		/// </summary>
		[DataMember]
		public JsonUpload[] Uploads { get; set; }
		/// <summary>
		/// 続きがあるか(JsonUploads)
		/// </summary>
		[DataMember]
		public bool hasNext { get; set; }
	}
}
