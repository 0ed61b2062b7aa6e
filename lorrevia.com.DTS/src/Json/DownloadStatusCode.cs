/*
 * Download states carried as DownloadStatus in JsonDownload and heartbeat results.
 */
namespace lorrevia.com.DTS.Json {
	/// <summary>
	/// ダウンロード状態
	/// </summary>
	public enum DownloadStatusCode {
		Downloading = 100,
		Complete = 700,
		Restart = 800,
		Agent_Abort = 900,
	}
}
