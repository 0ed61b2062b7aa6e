using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

using lorrevia.com.Bridge.Json;

namespace lorrevia.com.DTS.Json {
	/// <summary>
	/// データセット登録許可チェックの実行結果ファイル
	/// </summary>
	[DataContract]
	public class JsonDataset_Permit_Result : JsonBase {
		/// <summary>
		/// JSON文字列からのインスタンス取得
		/// </summary>
		/// <param name="inJsonString"></param>
		/// <returns></returns>
		public static JsonDataset_Permit_Result GetObject(string inJsonString){
			// Reverses GetJsonString; both use the DataContract members declared below.
			return Deserialize<JsonDataset_Permit_Result>(inJsonString);
		}
		/// <summary>
		/// JSON文字列の取得
		/// </summary>
		/// <param name="inJsonDataset_Permit_Result"></param>
		/// <returns></returns>
		public static string GetJsonString(JsonDataset_Permit_Result inJsonDataset_Permit_Result) {
			return Serialize<JsonDataset_Permit_Result>(inJsonDataset_Permit_Result);
		}
		/// <summary>
		/// Jsonインスタンスの初期化
		/// </summary>
		public JsonDataset_Permit_Result() {}
		/// <summary>
		/// Json文字列の取得
		/// </summary>
		/// <returns></returns>
		public override string GetJsonString(){
			return GetJsonString(this);
		}
		/// <summary>
		/// アップロードが許可されているか(JsonDataset_Permit_Result)
		/// </summary>
		[DataMember(EmitDefaultValue=true,IsRequired=true)]
		public bool AllowUpload{get;set;}
		/// <summary>
		/// ダウンロードが許可されてるか(JsonDataset_Permit_Result)
		/// </summary>
		[DataMember(EmitDefaultValue = true, IsRequired = true)]
		public bool AllowDownload { get; set; }
	}
}
