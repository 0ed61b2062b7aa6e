namespace lorrevia.com.DTS.Json {
	/// <summary>
	/// ストレージタイプ
	/// </summary>
	public enum StorageTypeCode {
		AmazonS3_Users = 100,
	}
}
