/*
 * Gives three action names fixed integer codes, spaced by 100.
 */
namespace lorrevia.com.DTS.Json {
	/// <summary>
	/// アップロードクライアントのアクション
	/// </summary>
	public enum UploadAgentActionCode {
		Complete = 100,
		Abort = 200,
		AcceptCancel = 300,
	}
}
