/*
 * Validates fields read from JSON messages. Each check either returns the value to keep or throws
 * JsonCheckException, whose message names the field and often the checker's result code. Several
 * checks chain: CheckDatasetType gives the type that CheckStorageType needs. The storage type that
 * CheckStorageType returns then decides, in CheckAWSCertificateID, CheckS3ServerSideEncoding,
 * CheckS3RegionSystemName and CheckS3BucketName, whether each field is required (AmazonS3_Users)
 * or forbidden (any other or none). Timeout results feed the matching repeat checks. The
 * UploadCenter action decides which anonymous-download and removal fields may appear. Optional
 * integers go through doCheckInt, which turns an absent value into -1.
 */
using System;

using lorrevia.com.Bridge.Common;
using lorrevia.com.Bridge.Json;
using lorrevia.com.DTS.Common;
using System.IO;
using Microsoft.VisualBasic.FileIO;

namespace lorrevia.com.DTS.Json {
	/// <summary>
	/// JSONチェック用のEception
	/// </summary>
	public class JsonCheckException : UserException{
		/// <summary>
		/// 
		/// </summary>
		/// <param name="inMessage"></param>
		public JsonCheckException(string inMessage) : base(inMessage){ }
	}
	/// <summary>
	/// Json関連のチェックるーティン
	/// </summary>
	public class JsonCommon {
		/// <summary>
		/// データセットCDをチェック
		/// 問題があった場合はExceptionが返る
		/// </summary>
		/// <param name="inDatasetCD"></param>
		/// <returns></returns>
		public static string CheckDatasetCD(string inDatasetCD) {
			string lDatasetCD;
			// The value returned is the one Check yields through its out parameter, not the raw
			// input; the raw input appears only in the error text.
			var lResult = Code_DatasetCD.Check(inDatasetCD, out lDatasetCD);
			if (lResult != Code_DatasetCD.CheckResultCode.OK) {
				throw new JsonCheckException("Invalid DatasetCD(" + lResult.ToString() + "):" + inDatasetCD);
			}
			return lDatasetCD;
		}
		/// <summary>
		/// データセット名をチェック
		/// 問題があった場合はExceptionが返る
		/// </summary>
		/// <param name="inDatasetName"></param>
		/// <returns></returns>
		public static string CheckDatasetName(string inDatasetName){
			string lDatasetName;
			// Same pattern as the dataset code: the checker's out value is returned, and the input
			// is echoed on failure.
			var lResult = Code_DatasetName.Check(inDatasetName, out lDatasetName);
			if(lResult != Code_DatasetName.CheckResultCode.OK){
				throw new JsonCheckException("Invalid DatasetName(" + lResult.ToString() + "):" + inDatasetName);
			}
			return lDatasetName;
		}
		/// <summary>
		/// データーセットタイプをチェック
		/// </summary>
		/// <param name="inDatasetType"></param>
		/// <returns></returns>
		public static DatasetTypeCode CheckDatasetType(DatasetTypeCode? inDatasetType){
			// A missing type is not an error; it defaults to Standard, which makes
			// CheckStorageType then require that StorageType is absent.
			if(inDatasetType == null) { return DatasetTypeCode.Standard; }
			int lDatasetType = (int)inDatasetType.Value;
			DatasetTypeCode lDTC;
			// The nullable enum is checked through its number, so a number that reached the enum
			// without being one of its accepted values is rejected and reported as that number.
			if(!EnumMethod.TryParse_Number<DatasetTypeCode>(lDatasetType, out lDTC)){
				throw new JsonCheckException("Invalid DatasetType:" + lDatasetType);
			}
			return lDTC;
		}
		/// <summary>
		/// ストレージタイプのチェック
		/// </summary>
		/// <param name="inDatasetType"></param>
		/// <param name="inStorageType"></param>
		/// <returns></returns>
		public static StorageTypeCode? CheckStorageType(DatasetTypeCode inDatasetType, StorageTypeCode? inStorageType) {
			// Standard datasets must not carry a storage type and get null back. Every other type
			// must name one. That null is what the S3 field checks treat as no storage.
			if(inDatasetType == DatasetTypeCode.Standard){
				if(inStorageType != null) { throw new JsonCheckException("Specified StorageType"); }
				return null;
			}
			if(inStorageType == null) {throw new JsonCheckException("Not Specified StorageType"); }
			int lStorageType = (int)inStorageType.Value;
			StorageTypeCode lDTC;
			if(!EnumMethod.TryParse_Number<StorageTypeCode>(lStorageType, out lDTC)){
				throw new JsonCheckException("Invalid StorageType:" + lStorageType);
			}
			return lDTC;

		}
		/// <summary>
		/// AWSの証明書IDのチェック
		/// CryptogenicDatasetPotalの場合のみ使用できる
		/// </summary>
		/// <param name="inStorageType"></param>
		/// <param name="inAWSCertificateID"></param>
		/// <returns></returns>
		public static string CheckAWSCertificateID(StorageTypeCode? inStorageType, string inAWSCertificateID){
			// Three cases: no storage, storage other than AmazonS3_Users, and AmazonS3_Users. Only
			// the last both requires and accepts a certificate ID; the others require it absent.
			if(inStorageType == null){
				if(inAWSCertificateID != null) { throw new JsonCheckException("Specified AWSCertificateID"); }
				return null;
			}
			if(inStorageType != StorageTypeCode.AmazonS3_Users){
				if(inAWSCertificateID != null) { throw new JsonCheckException("Specified AWSCertificateID"); }
				return null;
			}
			if(inAWSCertificateID == null) {throw new JsonCheckException("Not Specified AWSCertificateID");}
			// Upper-casing before the format check, and returning the upper-cased form, makes
			// lower-case and upper-case spellings of the same ID store identically.
			string lAWSCertificateID = inAWSCertificateID.ToUpper();
			if(!GUID.CheckGUIDString_UnFormat(lAWSCertificateID)){ throw new JsonCheckException("Invalid AWSCertificateID"); }
			return lAWSCertificateID;
		}
		/// <summary>
		/// サーバー側で暗号化を行うかを示すフラグをチェックする
		/// </summary>
		/// <param name="inStorageType"></param>
		/// <param name="inS3ServerSideEncoding"></param>
		public static void CheckS3ServerSideEncoding(StorageTypeCode? inStorageType, bool? inS3ServerSideEncoding){
			// Same required-or-forbidden rule as the other S3 fields. Only presence is checked,
			// since a bool has no format to check and nothing is returned.
			if(inStorageType == null) {
				if(inS3ServerSideEncoding != null){ throw new JsonCheckException("Specified S3ServerSideEncoding"); }
				return;
			}
			if(inStorageType != StorageTypeCode.AmazonS3_Users){
				if(inS3ServerSideEncoding != null) { throw new JsonCheckException("Specified S3ServerSideEncoding"); }
				return;
			}
			if(inS3ServerSideEncoding == null){ throw new JsonCheckException("Not Specified S3ServerSideEncoding"); }
		}
		/// <summary>
		/// AmazonS3_Userのリージョン番号をチェックする
		/// </summary>
		/// <param name="inStorageType"></param>
		/// <param name="inS3RegionSystemName"></param>
		/// <returns></returns>
		public static string CheckS3RegionSystemName(StorageTypeCode? inStorageType, string inS3RegionSystemName) {
			if(inStorageType == null) {
				if(inS3RegionSystemName != null) { throw new JsonCheckException("Specified S3RegionSystemName"); }
				return null;
			}
			if (inStorageType != StorageTypeCode.AmazonS3_Users) {
				if (inS3RegionSystemName != null) { throw new JsonCheckException("Specified S3RegionSystemName"); }
				return null;
			}
			if (inS3RegionSystemName == null) { throw new JsonCheckException("Not Specified S3RegionSystemName"); }
			string lS3RegionName;
			// As with the bucket name, the region value returned is the checker's out value,
			// reached only for AmazonS3_Users.
			var lResult = Code_AWSRegionSystemName.Check(inS3RegionSystemName, out lS3RegionName);
			if (lResult != Code_AWSRegionSystemName.CheckResultCode.OK) {
				throw new JsonCheckException("Invalid S3RegionSystemName:" + inS3RegionSystemName);
			}
			return lS3RegionName;
		}
		/// <summary>
		/// S3使用時のバケット名のチェック
		/// </summary>
		/// <param name="inStorageType"></param>
		/// <param name="inS3BucketName"></param>
		/// <returns></returns>
		public static string CheckS3BucketName(StorageTypeCode? inStorageType, string inS3BucketName) {
			if (inStorageType == null) {
				if (inS3BucketName != null) { throw new JsonCheckException("Specified S3BucketName"); }
				return null;
			}
			if (inStorageType != StorageTypeCode.AmazonS3_Users) {
				if (inS3BucketName != null) { throw new JsonCheckException("Specified S3BucketName"); }
				return null;
			}
			// Presence is settled by storage type first; only then is the bucket name passed to
			// its format checker.
			if (inS3BucketName == null) { throw new JsonCheckException("Not Specified S3BucketName"); }
			string lS3BucketName;
			var lResult = Code_AWSS3BucketName.Check(inS3BucketName, out lS3BucketName);
			if (lResult != Code_AWSS3BucketName.CheckResultCode.OK) {
				throw new JsonCheckException("Invalid S3BucketName(" + lResult.ToString() + "):" + inS3BucketName);
			}
			return lS3BucketName;
		}
		/// <summary>
		/// アップロードのタイムアウトをチェックする
		/// </summary>
		/// <param name="inUploadTimeout"></param>
		/// <returns></returns>
		public static int CheckUploadTimeout(int? inUploadTimeout) {
			// The accepted range is 5 to 7200 inclusive. An absent timeout comes back as -1, which
			// the repeat check below expects.
			return doCheckInt(inUploadTimeout, "UploadTimeout", 5, 7200);
		}
		/// <summary>
		/// アップロードのタイムアウトリトライをチェックする
		/// 同時にタイムアウトとの関係をチェックする
		/// </summary>
		/// <param name="inUploadTimeout"></param>
		/// <param name="inUploadTimeoutRepeat"></param>
		/// <returns></returns>
		public static int CheckUploadTimeoutRepeat(int inUploadTimeout, int? inUploadTimeoutRepeat) {
			int lUploadTimeoutRepeat = doCheckInt(inUploadTimeoutRepeat, "UploadTimeoutRepeat", 15, 60);
			// inUploadTimeout must be the result of CheckUploadTimeout, where -1 means absent. A
			// repeat without a timeout is rejected, but a timeout without a repeat is allowed:
			// timeout null and repeat 30 throws, while timeout 60 and repeat null returns -1.
			if(inUploadTimeout == -1 && lUploadTimeoutRepeat != -1){
				throw new JsonCheckException("Specified UploadTimeoutRepeat");
			}
			return lUploadTimeoutRepeat;
		}
		/// <summary>
		/// ダウンロードのタイムアウトをチェックする
		/// </summary>
		/// <param name="inDownloadTimeout"></param>
		/// <returns></returns>
		public static int CheckDownloadTimeout(int? inDownloadTimeout) {
			return doCheckInt(inDownloadTimeout, "DownloadTimeout", 5, 7200);
		}
		/// <summary>
		/// ダウンロードのタイムアウトリトライをチェックする
		/// 同時にタイムアウトとの関係をチェックする
		/// </summary>
		/// <param name="inDownloadTimeout"></param>
		/// <param name="inDownloadTimeoutRepeat"></param>
		/// <returns></returns>
		public static int CheckDownloadTimeoutRepeat(int inDownloadTimeout, int? inDownloadTimeoutRepeat) {
			// Download twin of the upload pair: repeat range 15 to 60, rejected when the timeout
			// came back as -1.
			int lDownloadTimeoutRepeat = doCheckInt(inDownloadTimeoutRepeat, "DownloadTimeoutRepeat", 15, 60);
			if (inDownloadTimeout == -1 && lDownloadTimeoutRepeat != -1) {
				throw new JsonCheckException("Specified DownloadTimeoutRepeat");
			}
			return lDownloadTimeoutRepeat;
		}
		/// <summary>
		/// データ有効期限をチェックする
		/// </summary>
		/// <param name="inDataExpireDays"></param>
		/// <returns></returns>
		public static int CheckDataExpireDays(int? inDataExpireDays) {
			// The range is 1 to 3650 inclusive; absent gives -1.
			return doCheckInt(inDataExpireDays, "DataExpireDays", 1, 3650);
		}
		/// <summary>
		/// データ最大世代数をチェックする
		/// </summary>
		/// <param name="inDataMaximumGeneration"></param>
		/// <returns></returns>
		public static int CheckDataMaximumGeneration(int? inDataMaximumGeneration) {
			// The range is 1 to 999 inclusive; absent gives -1.
			return doCheckInt(inDataMaximumGeneration, "DataMaximumGeneration", 1, 999);
		}
		/// <summary>
		/// int型のチェックルーティンの本体
		/// 最小値、最大値を指定して正式なint型にする
		/// </summary>
		/// <param name="inInt"></param>
		/// <param name="inFieldName"></param>
		/// <param name="inMinimum"></param>
		/// <param name="inMaximum"></param>
		/// <returns></returns>
		private static int doCheckInt(int? inInt, string inFieldName, int inMinimum, int inMaximum) {
			// -1 can mean absent safely because every minimum passed in this class is at least 1,
			// so -1 is never an accepted value.
			if (inInt == null) { return -1; }
			int lInt = inInt.Value;
			// Both bounds are inclusive. CheckDataExpireDays(0) throws "Invalid
			// DataExpireDays(Minimum Error):0", 3650 passes, and 3651 gives a Maximum Error.
			if (lInt < inMinimum) {
				throw new JsonCheckException(string.Format("Invalid {0}(Minimum Error):{1}",inFieldName,lInt.ToString()));
			}
			if(lInt > inMaximum) {
				throw new JsonCheckException(string.Format("Invalid {0}(Maximum Error):{1}", inFieldName, lInt.ToString()));
			}
			return lInt;
		}
		/// <summary>
		/// GUID文字列を正式なものかどうか判定する
		/// </summary>
		/// <param name="inFieldName"></param>
		/// <param name="inGUID"></param>
		/// <returns></returns>
		public static string CheckGUID(string inFieldName, string inGUID) {
			// inGUID must be non-null, as it is upper-cased before the format check. The
			// upper-cased form is what is returned.
			string lGUID = inGUID.ToUpper();
			if(!GUID.CheckGUIDString_UnFormat(lGUID)) {
				throw new JsonCheckException("Invalid " + inFieldName);
			}
			return lGUID;
		}
		/// <summary>
		/// クライアントタイプのチェック
		/// </summary>
		/// <param name="inUploadAgentType"></param>
		/// <returns></returns>
		public static UploadAgentTypeCode CheckUploadAgentType(UploadAgentTypeCode inUploadAgentType) {
			UploadAgentTypeCode lUAT;
			// Accepts the enum only if its number passes TryParse_Number, and returns the parsed
			// value.
			if (!EnumMethod.TryParse_Number<UploadAgentTypeCode>((int)inUploadAgentType, out lUAT)) {
				throw new JsonCheckException("Invalid UploadAgentType");
			}
			return lUAT;
		}
		/// <summary>
		/// データ容量の指定をチェック 0以上無ければ例外を返す
		/// </summary>
		/// <param name="inSize"></param>
		public static void CheckSize(long inSize){
			// Zero is accepted; only negative sizes are rejected.
			if(inSize < 0){
				throw new JsonCheckException("Invalid Size");
			}
		}
		/// <summary>
		/// 1970/01/01 00:00:00を0として、それから何秒か？を指定するデータの形式をチェックする
		/// </summary>
		/// <param name="inFieldName"></param>
		/// <param name="inTimeNumber"></param>
		public static void CheckTimeNumber(string inFieldName, long? inTimeNumber){
			// inTimeNumber must be non-null, since its Value is read directly; the range rule
			// belongs to JsonBase.CheckTimeNumber.
			if(!JsonBase.CheckTimeNumber(inTimeNumber.Value)){
				throw new JsonCheckException("Invalid " + inFieldName);
			}
		}
		/// <summary>
		/// キーファイルをチェックして、KeyFileオブジェクトを取得する
		/// 問題のある場合はExceptionとなる
		/// </summary>
		/// <param name="inKeyFileString"></param>
		/// <returns></returns>
		public static KeyFile CheckKeyFile(string inKeyFileString){
			try{
				// Parsing is left to the KeyFile constructor. Only InvalidKeyFileException is
				// rewrapped, with its message kept; other exceptions pass through unchanged.
				return new KeyFile(inKeyFileString);
			} catch(InvalidKeyFileException lEx){
				throw new JsonCheckException("Invalid KeyFileString(" + lEx.Message + ")");
			}
		}
		/// <summary>
		/// アップロードの開始位置をチェックする
		/// </summary>
		/// <param name="inUploadPosition"></param>
		public static void CheckUploadPosition(long? inUploadPosition){
			// The value must be present; zero is a valid start, and only negatives are rejected.
			if(inUploadPosition.Value < 0) {
				throw new JsonCheckException("Invalid UploadPosition");
			}
		}
		/// <summary>
		/// アップロードの長さをチェックする
		/// </summary>
		/// <param name="inUploadLength"></param>
		public static void CheckUploadLength(long? inUploadLength){
			// Same rule as the position: present, and zero or more.
			if (inUploadLength.Value < 0) {
				throw new JsonCheckException("Invalid UploadLength");
			}
		}
		/// <summary>
		/// ピースサイズをチェックする
		/// </summary>
		/// <param name="inKeyFile"></param>
		/// <param name="inPieceLength"></param>
		public static void CheckPieceLength(KeyFile inKeyFile,int? inPieceLength){
			int lPieceLength = inPieceLength.Value;
			if (lPieceLength < 0) {
				throw new JsonCheckException("Invalid PieceLength");
			}
			// Integer division then multiplying back tests for a whole number of MB. 4194304 gives
			// 4 and 4 * 1048576 = 4194304, so it passes. 5000000 also gives 4 but multiplies back
			// to 4194304 and fails. The length must then equal the key file's piece length.
			int lPieceLengthMB = lPieceLength / 1024 / 1024;
			if (lPieceLength != lPieceLengthMB * 1024 * 1024) {
				throw new JsonCheckException("Invalid PieceLength (must be in MB)");
			}
			if(inKeyFile.KeyHead.PieceLength != lPieceLength){
				throw new JsonCheckException("Invalid PieceLength (KeyFile Unmatch)");
			}
		}
		/// <summary>
		/// アップロード中のホスト名をチェックする
		/// </summary>
		/// <param name="inHostName"></param>
		public static void CheckHostName(string inHostName){
			// Null and empty are both rejected before the control-character scan.
			if(string.IsNullOrEmpty(inHostName)){
				throw new JsonCheckException("Invalid HostName(Empty)");
			}
			if(CheckMethod.Include_ControlChar(inHostName)){
				throw new JsonCheckException("Invalid HostName(Invalid Char)");
			}
		}
		/// <summary>
		/// ダウンロード用ファイルパスとファイル名をチェックする
		/// </summary>
		/// <param name="inFolderPath"></param>
		/// <param name="inFileName"></param>
		public static void CheckFilePath(string inFolderPath,string inFileName){
			if(string.IsNullOrEmpty(inFolderPath)){
				throw new JsonCheckException("Invalid FolderPath(Empty)");
			}
			// The DirectoryInfo is built only so the framework rejects a malformed path; the
			// folder need not exist, and the object is discarded.
			try{
				DirectoryInfo lDI = new DirectoryInfo(inFolderPath);
			} catch(Exception) {
				throw new JsonCheckException("Invalid FolderPath");
			}
			if (string.IsNullOrEmpty(inFileName)) {
				throw new JsonCheckException("Invalid FileName(Empty)");
			}
			try{
				// The combined folder and file path gets the same treatment, so a name that is
				// fine alone but invalid once joined is also rejected.
				FileInfo lFI = new FileInfo(Path.Combine(inFolderPath, inFileName));
			} catch(Exception){
				throw new JsonCheckException("Invalid FileName");
			}
		}
		/// <summary>
		/// クライアントタイプをチェックする
		/// </summary>
		/// <param name="inDownloadAgentType"></param>
		/// <returns></returns>
		public static DownloadAgentTypeCode CheckDownloadAgentType(DownloadAgentTypeCode inDownloadAgentType) {
			DownloadAgentTypeCode lDAT;
			// Same number-based check as the other agent and action enums.
			if (!EnumMethod.TryParse_Number<DownloadAgentTypeCode>((int)inDownloadAgentType, out lDAT)) {
				throw new JsonCheckException("Invalid DownloadAgentType");
			}
			return lDAT;
		}
		/// <summary>
		/// 進捗状況をチェックする(0-10000)
		/// </summary>
		/// <param name="inProgress"></param>
		public static void CheckProgress(int? inProgress){
			// Progress is optional; when given it must lie in 0 to 10000 inclusive.
			if(inProgress == null){ return; }
			if(inProgress < 0) { throw new JsonCheckException("Invalid Progress"); }
			if(inProgress > 10000){ throw new JsonCheckException("Invalid Progress"); }
		}
		/// <summary>
		/// UploadAgentのアクションをチェックする
		/// </summary>
		/// <param name="inUploadAgentAction"></param>
		/// <returns></returns>
		public static UploadAgentActionCode CheckUploadAgentAction(UploadAgentActionCode inUploadAgentAction) {
			UploadAgentActionCode lUploadAgentAction;
			// Upload agent, upload center, download agent and download center actions share the
			// message "Invalid Action", so that message alone does not tell which of them failed.
			if (!EnumMethod.TryParse_Number<UploadAgentActionCode>((int)inUploadAgentAction, out lUploadAgentAction)) {
				throw new JsonCheckException("Invalid Action");
			}
			return lUploadAgentAction;
		}
		/// <summary>
		/// UploadCenterのアクションをチェックする
		/// </summary>
		/// <param name="inUploadCenterAction"></param>
		/// <returns></returns>
		public static UploadCenterActionCode CheckUploadCenterAction(UploadCenterActionCode inUploadCenterAction) {
			UploadCenterActionCode lUploadCenterAction;
			if (!EnumMethod.TryParse_Number<UploadCenterActionCode>((int)inUploadCenterAction, out lUploadCenterAction)) {
				throw new JsonCheckException("Invalid Action");
			}
			return lUploadCenterAction;
		}
		/// <summary>
		/// UploadCenterSettingのAllowAnonymous時のAnonymousDownloadExpireTimeのチェック
		/// </summary>
		/// <param name="inUploadCenterAction"></param>
		/// <param name="inAnonymousDownloadExpireTime"></param>
		public static void CheckAnonymousDownloadExpireTime(UploadCenterActionCode inUploadCenterAction, long? inAnonymousDownloadExpireTime) {
			// The expiry is required exactly when the action is AllowAnonymous and forbidden
			// otherwise. When given, it must be a valid time number and still in the future.
			if (inAnonymousDownloadExpireTime == null) {
				if (inUploadCenterAction == UploadCenterActionCode.AllowAnonymous) {
					throw new JsonCheckException("Not Specified AnonymousDownloadExpireTime");
				}
				return;
			}
			if (inUploadCenterAction != UploadCenterActionCode.AllowAnonymous){
				throw new JsonCheckException("Specified AnonymousDownloadExpireTime");
			}
			if(!JsonBase.CheckTimeNumber(inAnonymousDownloadExpireTime.Value)){
				throw new JsonCheckException("Invalid AnonymousDownloadExpireTime");
			}
			// Comparison is in UTC, and a time equal to now counts as past.
			if(JsonBase.GetUTCDateTime(inAnonymousDownloadExpireTime.Value).DateTime <= UTCDateTime.NowDateTime.DateTime){
				throw new JsonCheckException("Invalid AnonymousDownloadExpireTime(is past)");
			}
		}
		/// <summary>
		/// UploadCenterSettingのAllowAnonymous時のAnonymousDownloadPasswordのチェック
		/// </summary>
		/// <param name="inUploadCenterAction"></param>
		/// <param name="inAnonymousDownloadPassword"></param>
		/// <returns></returns>
		public static string CheckAnonymousDownloadPassword(UploadCenterActionCode inUploadCenterAction, string inAnonymousDownloadPassword) {
			// The password follows the same required-exactly-with-AllowAnonymous rule. Its error
			// message carries only the result code, never the password itself.
			if(inAnonymousDownloadPassword == null) {
				if (inUploadCenterAction == UploadCenterActionCode.AllowAnonymous) {
					throw new JsonCheckException("Not Specified AnonymousDownloadPassword");
				}
				return null;
			}
			if (inUploadCenterAction != UploadCenterActionCode.AllowAnonymous) {
				throw new JsonCheckException("Specified AnonymousDownloadPassword");
			}
			string lAnonymousDownloadPassword;
			var lResult = Code_AnonymousDownloadPassword.Check(inAnonymousDownloadPassword, out lAnonymousDownloadPassword);
			if (lResult != Code_AnonymousDownloadPassword.CheckResultCode.OK) {
				throw new JsonCheckException("Invalid AnonymousDownloadPassword (" + lResult.ToString() + ")");
			}
			return lAnonymousDownloadPassword;
		}
		/// <summary>
		/// UploadCenterSettingのRemoveOrder時のDataRemoveOrderTimeのチェック
		/// </summary>
		/// <param name="inUploadCenterAction"></param>
		/// <param name="inDataRemoveOrderTime"></param>
		public static void CheckDataRemoveOrderTime(UploadCenterActionCode inUploadCenterAction, long? inDataRemoveOrderTime) {
			// Unlike the anonymous fields, this time stays optional even for RemoveOrder; it is
			// only forbidden with other actions.
			if(inDataRemoveOrderTime == null) { return; }
			if (inUploadCenterAction != UploadCenterActionCode.RemoveOrder) {
				throw new JsonCheckException("Specified DataRemoveOrderTime");
			}
			long lDataRemoveOrderTime = inDataRemoveOrderTime.Value;
			// -1 is accepted as given and skips both the format and the future-time checks.
			if(lDataRemoveOrderTime == -1){ return; }
			if(!JsonBase.CheckTimeNumber(lDataRemoveOrderTime)){
				throw new JsonCheckException("Invalid DataRemoveOrderTime");
			}
			if (JsonBase.GetUTCDateTime(inDataRemoveOrderTime.Value).DateTime <= UTCDateTime.NowDateTime.DateTime) {
				throw new JsonCheckException("Invalid DataRemoveOrderTime(is past)");
			}
		}
		/// <summary>
		/// DownloadAgentのアクションをチェックする
		/// </summary>
		/// <param name="inDownloadAgentAction"></param>
		/// <returns></returns>
		public static DownloadAgentActionCode CheckDownloadAgentAction(DownloadAgentActionCode inDownloadAgentAction) {
			DownloadAgentActionCode lDownloadAgentAction;
			if (!EnumMethod.TryParse_Number<DownloadAgentActionCode>((int)inDownloadAgentAction, out lDownloadAgentAction)) {
				throw new JsonCheckException("Invalid Action");
			}
			return lDownloadAgentAction;
		}
		/// <summary>
		/// DownloadCenterのアクションをチェックする
		/// </summary>
		/// <param name="inDownloadCenterAction"></param>
		/// <returns></returns>
		public static DownloadCenterActionCode CheckDownloadCenterAction(DownloadCenterActionCode inDownloadCenterAction) {
			DownloadCenterActionCode lDownloadCenterAction;
			if (!EnumMethod.TryParse_Number<DownloadCenterActionCode>((int)inDownloadCenterAction, out lDownloadCenterAction)) {
				throw new JsonCheckException("Invalid Action");
			}
			return lDownloadCenterAction;
		}
		/// <summary>
		/// DTSComments(半角スペース区切りのフォーマット返還型の文字列の３つ目のフィールドの文字列)の正式チェック
		/// </summary>
		/// <param name="inFieldName"></param>
		/// <param name="inDTSComments"></param>
		/// <returns></returns>
		public static string CheckDTSComments(string inFieldName, string inDTSComments) {
			// Null is allowed and returned as null; otherwise the checker's out value is returned.
			if(inDTSComments == null) { return null; }
			string lCheckedComments;
			var lResult = lorrevia.com.Bridge.Common.Code_DTSComments.Check(inDTSComments, out lCheckedComments);
			if(lResult != Code_DTSComments.CheckResultCode.OK) {
				throw new JsonCheckException("Invalid " + inFieldName + " (" + lResult.ToString() + ")");
			}
			return lCheckedComments;
		}
	}
}
