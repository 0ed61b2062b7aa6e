/*
 * Actions the center can take on a download: restart or abort.
 */
namespace lorrevia.com.DTS.Json {
	/// <summary>
	/// ダウンロードに対するセンターのアクション
	/// </summary>
	public enum DownloadCenterActionCode {
		Restart = 100,
		Abort = 200,
	}
}
