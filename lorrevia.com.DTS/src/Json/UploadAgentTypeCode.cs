namespace lorrevia.com.DTS.Json {
	/// <summary>
	/// アップロードクライアントタイプ
	/// </summary>
	public enum UploadAgentTypeCode {
		Upload = 100,
	}
}
