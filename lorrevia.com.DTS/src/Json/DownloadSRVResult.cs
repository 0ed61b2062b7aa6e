namespace lorrevia.com.DTS.Json {
	/// <summary>
	/// ダウンロードサービス向けのサーバーエラーコード
	/// </summary>
	public static class DownloadSRVResult {
		/// <summary>
		/// アップロードが存在しない
		/// </summary>
		public const int NE_NO_UPLOAD = 7102;
	}
}
