using System.Runtime.Serialization;

using lorrevia.com.Bridge.Json;

namespace lorrevia.com.DTS.Json {
	/// <summary>
	/// ダウンロード再開の実行結果
	/// </summary>
	[DataContract]
	public class JsonDownload_Restart_Result : JsonBase {
		/// <summary>
		/// JSON文字列からのインスタンス取得
		/// </summary>
		/// <param name="inJsonString"></param>
		/// <returns></returns>
		public static JsonDownload_Restart_Result GetObject(string inJsonString) {
			return Deserialize<JsonDownload_Restart_Result>(inJsonString);
		}
		/// <summary>
		/// Jsonインスタンスの初期化
		/// </summary>
		public JsonDownload_Restart_Result() {}
		/// <summary>
		/// Json文字列の取得
		/// </summary>
		/// <returns></returns>
		public override string GetJsonString() {
			return Serialize<JsonDownload_Restart_Result>(this);
		}
		/// <summary>
		/// キーファイルのキー文字列(JsonDownload_Restart_Result)
		/// </summary>
		[DataMember]
		public string KeyFileString { get; set; }
		/// <summary>
		/// パイプラインダウンロードが許可されているか(JsonDownload_Restart_Result)
		/// </summary>
		[DataMember]
		public bool AllowPipelineDownload { get; set; }
		/// <summary>
		/// サーバー側で復号するか(JsonDownload_Restart_Result)
		/// </summary>
		[DataMember]
		public bool ServerSideEncoding { get; set; }
		/// <summary>
		/// S3 のサーバー側暗号化 (SSE-C) を使うか(JsonDownload_Restart_Result)
		/// </summary>
		[DataMember]
		public bool S3ServerSideEncoding { get; set; }
		/// <summary>
		/// S3 リージョン(JsonDownload_Restart_Result)
		/// </summary>
		[DataMember]
		public string S3RegionSystemName { get; set; }
		/// <summary>
		/// S3 バケット名(JsonDownload_Restart_Result)
		/// </summary>
		[DataMember]
		public string S3BucketName { get; set; }
	}
}
