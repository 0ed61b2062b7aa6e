/*
 * Client action codes; JsonDownload_AgentAction carries one in its Action field.
 */
namespace lorrevia.com.DTS.Json {
	/// <summary>
	/// ダウンロードクライアントのアクション
	/// </summary>
	public enum DownloadAgentActionCode {
		Complete = 100,
		Abort = 200,
		AcceptCancel = 300,
	}
}
