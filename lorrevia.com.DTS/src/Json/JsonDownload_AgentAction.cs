using System.Runtime.Serialization;

using lorrevia.com.Bridge.Json;

namespace lorrevia.com.DTS.Json {
	/// <summary>
	/// ダウンロードクライアントのアクション
	/// </summary>
	[DataContract]
	public class JsonDownload_AgentAction : JsonBase {
		/// <summary>
		/// JSON文字列からのインスタンス取得
		/// </summary>
		/// <param name="inJsonString"></param>
		/// <returns></returns>
		public static JsonDownload_AgentAction GetObject(string inJsonString) {
			return Deserialize<JsonDownload_AgentAction>(inJsonString);
		}
		/// <summary>
		/// Jsonインスタンスの初期化
		/// </summary>
		public JsonDownload_AgentAction() {}
		/// <summary>
		/// Json文字列の取得
		/// </summary>
		/// <returns></returns>
		public override string GetJsonString() {
			return Serialize<JsonDownload_AgentAction>(this);
		}
		/// <summary>
		/// アクション(JsonDownload_AgentAction)
		/// </summary>
		[DataMember]
		public DownloadAgentActionCode Action { get; set; }
		/// <summary>
		/// ホストID(JsonDownload_AgentAction)
		/// </summary>
		[DataMember]
		public string HostID { get; set; }
		/// <summary>
		/// コメント(JsonDownload_AgentAction)
		/// </summary>
		[DataMember]
		public string Comments { get; set; }
	}
}
