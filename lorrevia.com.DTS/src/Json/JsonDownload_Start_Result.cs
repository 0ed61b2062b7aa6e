using System.Runtime.Serialization;

namespace lorrevia.com.DTS.Json {
	/// <summary>
	/// ダウンロード開始の実行結果 (再開の実行結果とダウンロードID)
	/// </summary>
	[DataContract]
	public class JsonDownload_Start_Result : JsonDownload_Restart_Result {
		/// <summary>
		/// JSON文字列からのインスタンス取得
		/// </summary>
		/// <param name="inJsonString"></param>
		/// <returns></returns>
		public static new JsonDownload_Start_Result GetObject(string inJsonString) {
			return Deserialize<JsonDownload_Start_Result>(inJsonString);
		}
		/// <summary>
		/// Jsonインスタンスの初期化
		/// </summary>
		public JsonDownload_Start_Result() {}
		/// <summary>
		/// Json文字列の取得
		/// </summary>
		/// <returns></returns>
		public override string GetJsonString() {
			return Serialize<JsonDownload_Start_Result>(this);
		}
		/// <summary>
		/// ダウンロードID(JsonDownload_Start_Result)
		/// </summary>
		[DataMember]
		public string DownloadID { get; set; }
	}
}
