namespace lorrevia.com.DTS.Download {
	/// <summary>
	/// 起動モード
	/// </summary>
	public enum RunModeCode {
		/// <summary>
		///  通常起動
		/// </summary>
		Simple = 100,
		/// <summary>
		/// パイプライン起動
		/// </summary>
		Pipeline = 200,
		/// <summary>
		/// 再開起動
		/// </summary>
		Restart = 300,
		/// <summary>
		/// アップロード終了時刻順の起動
		/// </summary>
		Upload = 400,
	}
}
