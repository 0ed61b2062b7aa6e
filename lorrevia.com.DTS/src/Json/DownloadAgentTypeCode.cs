namespace lorrevia.com.DTS.Json {
	/// <summary>
	/// ダウンロードクライアントタイプ
	/// </summary>
	public enum DownloadAgentTypeCode {
		Download = 100,
	}
}
