namespace lorrevia.com.DTS.Json {
	/// <summary>
	/// データセットタイプ
	/// </summary>
	public enum DatasetTypeCode {
		Standard = 100,
		JMA_CACHE = 200,
	}
}
