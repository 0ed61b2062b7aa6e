/*
 * Gives two action names fixed integer codes that reordering members leaves unchanged.
 */
namespace lorrevia.com.DTS.Json {
	/// <summary>
	/// アップロードに対するセンターのアクション
	/// </summary>
	public enum UploadCenterActionCode {
		AllowAnonymous = 100,
		RemoveOrder = 200,
	}
}
