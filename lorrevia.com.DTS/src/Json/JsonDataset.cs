using System.Runtime.Serialization;

using lorrevia.com.Bridge.Json;

namespace lorrevia.com.DTS.Json {
	/// <summary>
	/// データセット情報
	/// </summary>
	[DataContract]
	public class JsonDataset : JsonBase {
		/// <summary>
		/// JSON文字列からのインスタンス取得
		/// </summary>
		/// <param name="inJsonString"></param>
		/// <returns></returns>
		public static JsonDataset GetObject(string inJsonString) {
			return Deserialize<JsonDataset>(inJsonString);
		}
		/// <summary>
		/// Jsonインスタンスの初期化
		/// </summary>
		public JsonDataset() {}
		/// <summary>
		/// Json文字列の取得
		/// </summary>
		/// <returns></returns>
		public override string GetJsonString() {
			return Serialize<JsonDataset>(this);
		}
		/// <summary>
		/// データセットID(JsonDataset)
		/// </summary>
		[DataMember]
		public string DatasetID { get; set; }
		/// <summary>
		/// データセットCD(JsonDataset)
		/// </summary>
		[DataMember]
		public string DatasetCD { get; set; }
		/// <summary>
		/// データセット名(JsonDataset)
		/// </summary>
		[DataMember]
		public string DatasetName { get; set; }
		/// <summary>
		/// データセットタイプ(JsonDataset)
		/// </summary>
		[DataMember]
		public DatasetTypeCode DatasetType { get; set; }
		/// <summary>
		/// ストレージタイプ(JsonDataset)
		/// </summary>
		[DataMember]
		public StorageTypeCode? StorageType { get; set; }
	}
}
