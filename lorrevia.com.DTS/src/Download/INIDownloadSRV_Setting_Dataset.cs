/*
 * Keeps one dataset's download settings in its own INI file in the environment's INI folder, named
 * from OwnerCD and DatasetID. Both constructors set those two values first, because the file name
 * depends on them. They then open the INIFile and call doLoad, which fills every backing field
 * with a fallback and clears all change flags. Each setter stores a value and raises its own flag
 * only when the value really differs. Save writes just the flagged keys, saves the file and clears
 * the flags, while Refresh reloads from disk and drops unsaved changes. The matching status object
 * is created on first use, and Remove deletes its file along with this one.
 */
using System;
using System.Collections.Generic;
using System.Text;


using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Json;
using lorrevia.com.DTS.Common;


namespace lorrevia.com.DTS.Download
{
	/// <summary>
	/// 転送データセット情報ファイル
	/// </summary>
	public class INIDownloadSRV_Setting_Dataset
	{

		/// <summary>
		/// Format pattern for the settings file name, with {0} as OwnerCD and {1} as DatasetID, so
		/// each owner and dataset pair gets its own file.
		/// </summary>
		public const string c_FileName = "DTSDownloadSRV_Setting_{0}_{1}.ini";



		//コンストラクタで生成される
		private INIFile m_INIFile = null;
		/// <summary>
		/// Exposes the same INIFile that doLoad reads and Save writes; the per-key Updated flags do
		/// not track changes made through this object.
		/// </summary>
		public INIFile INIFile { get { return m_INIFile; } }

		//
		// 各変数の管理
		//
		#region "変数管理"

		private const string c_DatasetCD = "DatasetCD";
		/// <summary>
		/// Each setting is a triple: the INI key constant, a backing field that doLoad fills, and
		/// an Updated flag. The property setter raises the flag, and doLoad and Save clear it.
		/// </summary>
		private string m_DatasetCD = null;
		private bool m_UpdatedDatasetCD = false;

		private const string c_DatasetName = "DatasetName";
		private string m_DatasetName = null;
		private bool m_UpdatedDatasetName = false;

		private const string c_DatasetType = "DatasetType";
		private DatasetTypeCode m_DatasetType = default(DatasetTypeCode);
		private bool m_UpdatedDatasetType = false;

		private const string c_StorageType = "StorageType"; // Undefined == NULL
		/// <summary>
		/// Stored as int? rather than as the enum so it maps straight onto the nullable INI read
		/// and write calls; null here makes StorageType return null.
		/// </summary>
		private int? m_StorageType_Int = null;
		private bool m_UpdatedStorageType = false;

		private const string c_Enable = "Enable";
		/// <summary>
		/// Has no initializer; doLoad supplies its value and passes true as the fallback for the
		/// Enable key.
		/// </summary>
		private bool m_Enable;
		private bool m_UpdatedEnable = false;

		private const string c_OutputFolderPath = "OutputFolderPath";
		private string m_OutputFolderPath = null;
		private bool m_UpdatedOutputFolderPath = false;

		private const string c_OutputFileName = "OutputFileName";
		private string m_OutputFileName = null;
		private bool m_UpdatedOutputFileName = false;

		private const string c_Rewrite = "Rewrite";
		private bool m_Rewrite = false;
		private bool m_UpdatedRewrite = false;


		/// <summary>
		/// True while any setting has been changed through its setter since the last doLoad or
		/// Save, that is, while Save still has something to write.
		/// </summary>
		public bool Updated
		{
			get
			{
				if (m_UpdatedDatasetCD) return true;
				if (m_UpdatedDatasetName) return true;
				if (m_UpdatedDatasetType) return true;
				if (m_UpdatedStorageType) return true;
				if (m_UpdatedEnable) return true;

				if (m_UpdatedOutputFolderPath) return true;
				if (m_UpdatedOutputFileName) return true;
				if (m_UpdatedRewrite) return true;

				if (m_UpdatedCommandEnable) return true;
				if (m_UpdatedCommandPath) return true;
				if (m_UpdatedCommandWorkingDirectoryPath) return true;
				if (m_UpdatedCommandArguments) return true;
				if (m_UpdatedCommandReturnCodes) return true;
				if (m_UpdatedCommandRedirectEncoding_StandardOutput) return true;
				if (m_UpdatedCommandRedirectEncoding_StandardError) return true;
				if (m_UpdatedCommandCheckStandardErrorOutput) return true;
				if (m_UpdatedNetworkBandwidthMbps) return true;
				if (m_UpdatedPieceSizeMB) return true;
				if (m_UpdatedWorkerThreadCount) return true;
				if (m_UpdatedCacheMemorySizeMB) return true;
				if (m_UpdatedTransferAcceleration) return true;
				if (m_UpdatedHttpTimeoutSeconds) return true;

				return false;
			}
		}

		/// <summary>
		/// Joins OwnerCD and DatasetID into a plain two-item CSV string; the private setter parses
		/// the same form back into the two properties.
		/// </summary>
		public string DatasetInfo
		{
			get
			{
				var cCSV = new CSV(2);
				cCSV[0] = OwnerCD;
				cCSV[1] = DatasetID;

				return cCSV.Plain;
			}
			private set
			{
				// Only the string constructor calls this setter. Any input that does not split
				// into exactly two CSV items is rejected with a UserException.
				var cCSV = new CSV(value, CSV.StringStyle.Plain);
				if (cCSV.Items.Length != 2)
				{
					throw new UserException("Invalid DatasetInfo:" + value);
				}

				string tOwnerCD;
				// The normalized code returned through the out parameter is stored, not the raw
				// CSV text.
				if (Code_OwnerCD.Check_All(cCSV[0], out tOwnerCD) != Code_OwnerCD.Result.Success) throw new UserException("Invalid OwnerCD:" + value);
				OwnerCD = tOwnerCD;
				// DatasetID is upper-cased before the GUID format check, so the check and the
				// stored value both use the upper-case form. OwnerCD is already assigned when this
				// check throws.
				DatasetID = cCSV[1].ToUpper();
				if (!GUID.CheckGUIDString_UnFormat(DatasetID)) throw new UserException("Invalid DatasetID:" + value);
			}
		}

		/// <summary>
		/// OwnerCDの元になるID。
		/// </summary>
		public string OwnerID => Code_OwnerCD.GetID(OwnerCD);

		/// <summary>
		/// 所有者の識別コード。
		/// </summary>
		public string OwnerCD { get; private set; }

		/// <summary>
		/// データセットの識別コード。
		/// </summary>
		public string DatasetID { get; private set; }


		/// <summary>
		/// 所有者がデータセット登録時に自由に登録できるコード。
		/// </summary>
		public string DatasetCD
		{
			get { return m_DatasetCD; }
			set
			{
				// An equal value returns early without raising the flag, so Save skips keys whose
				// value never really changed. Every other setter in this class follows the same
				// pattern.
				if (m_DatasetCD == value) return;
				m_DatasetCD = value;
				m_UpdatedDatasetCD = true;
			}
		}

		/// <summary>
		/// 所有者がデータセット登録時に自由に登録できる名前。
		/// </summary>
		public string DatasetName
		{
			get { return m_DatasetName; }
			set
			{
				if (m_DatasetName == value) return;
				m_DatasetName = value;
				m_UpdatedDatasetName = true;
			}
		}

		/// <summary>
		/// データセットの種類。
		/// </summary>
		public DatasetTypeCode DatasetType
		{
			get { return m_DatasetType; }
			set
			{
				if (m_DatasetType == value) return;
				m_DatasetType = value;
				m_UpdatedDatasetType = true;
			}
		}

		/// <summary>
		/// 資産の保存方法。
		/// </summary>
		public StorageTypeCode? StorageType
		{
			get
			{
				if (m_StorageType_Int == null) return null;
				return (StorageTypeCode)m_StorageType_Int;
			}
			set
			{
				// Casting the nullable enum keeps null as null, so clearing the storage type
				// becomes a null int.
				var t_Int = (int?)value;
				// Both null, or both set and equal, count as no change; a switch between null and
				// a value (for example null to 0) falls through and raises the flag.
				if (m_StorageType_Int == null && t_Int == null) return;
				if (m_StorageType_Int != null && t_Int != null)
				{
					if (m_StorageType_Int == t_Int) return;
				}
				m_StorageType_Int = t_Int;
				m_UpdatedStorageType = true;

			}
		}

		/// <summary>
		/// ダウンロードOn/Ofｆ。
		/// </summary>
		public bool Enable
		{
			get { return m_Enable; }
			set
			{
				if (m_Enable == value) return;
				m_Enable = value;
				m_UpdatedEnable = true;
			}
		}

		/// <summary>
		/// ダウンロードしたファイルの格納先フォルダパス。
		/// </summary>
		public string OutputFolderPath
		{
			get { return m_OutputFolderPath; }
			set
			{
				if (m_OutputFolderPath == value) return;
				m_OutputFolderPath = value;
				m_UpdatedOutputFolderPath = true;
			}
		}

		/// <summary>
		/// ダウンロードファイル名
		/// </summary>

		public string OutputFileName
		{
			get { return m_OutputFileName; }
			set
			{
				if (m_OutputFileName == value) return;
				m_OutputFileName = value;
				m_UpdatedOutputFileName = true;
			}
		}

		/// <summary>
		/// ダウンロードしたファイルの格納先に既に存在する場合の上書き指定。
		/// </summary>
		public bool Rewrite
		{
			get { return m_Rewrite; }
			set
			{
				if (m_Rewrite == value) return;
				m_Rewrite = value;
				m_UpdatedRewrite = true;
			}
		}
		#endregion



		/// <summary>
		/// ダウンロード後に事後処理としてのexe実行指定。
		/// </summary>
		private const string c_CommandEnable = "CommandEnable";
		private bool m_CommandEnable = false;
		private bool m_UpdatedCommandEnable = false;

		/// <summary>
		/// ダウンロード後に事後処理として実行する .exe のフルパス。
		/// </summary>
		private const string c_CommandPath = "CommandPath";
		private string m_CommandPath = null;
		private bool m_UpdatedCommandPath = false;

		/// <summary>
		/// ダウンロード後に事後処理として実行する .exe .lnk .exe の起動先のカレントディレクトリのフルパス。
		/// <para>アクセス違反などがにたる起こる場合は、本プロパティの設定が原因の可能性があるので、原因切り分けが困難な場合は空欄にして起動してみてください</para>
		/// </summary>
		private const string c_CommandWorkingDirectoryPath = "CommandWorkingDirectoryPath";
		private string m_CommandWorkingDirectoryPath = null;
		private bool m_UpdatedCommandWorkingDirectoryPath = false;

		/// <summary>
		/// ダウンロード後の事後処理として実行する .exe .lnk .exe の実行引数をのUTF8→Base64を設定する。
		/// <para>同時に、ダウンロードしたファイル名、ファイルアップデートが検知された日時(DBの最終更新日時)、ダウンロードにかかった秒数を取得する変数を指定可能です</para>
		/// <para> ${FILEPATH:ダウンロードしたファイルのフルパス} : 置換方法 → a.txt</para>
		/// <para> ${FILENAME:ダウンロードしたファイル名} : 置換方法 → hogehgoa.txt</para>
		/// <para> ${FILEUPDATE:ダウンロードしたファイルの更新日時} : 置換方法 → 2020年9月2日16時28分3秒594 秒555</para>
		/// <para> ${FILEUPDATE%:{0:yyyy/MM/dd}:保存ファイルの更新日時} : 置換方法 → 2020/09/03</para>
		/// <para> ${FILEUPDATE%:{0:HH:mm:ss}:保存ファイルの更新日時} : 置換方法 → 22:34:12</para>
		/// <para> ${SEC:ダウンロードにかかった秒数} : 置換方法 → 0.12</para>
		/// </summary>
		private const string c_CommandArguments = "CommandArguments";
		/// <summary>
		/// Held in memory as plain text; doLoad decodes it from UTF-8 Base64 and Save encodes it
		/// again, so the file only holds the Base64 form.
		/// </summary>
		private string m_CommandArguments = null;
		private bool m_UpdatedCommandArguments = false;

		/// <summary>
		/// ダウンロード後に事後処理として実行する .exe .lnk の正常判定の戻り値を設定する。
		/// <para>正常判定の戻り値を 左から順にカンマで区切って入力してください。</para>
		/// <para> 0 以上を正常と判定する場合 → 0</para>
		/// <para> 範囲で戻り値を判定する場合 →  0-5</para>
		/// <para> 複数レンジで戻り値を判定する場合 →  0-5 , 70-80</para>
		/// <para> 個別に戻り値を正常と判定する場合 → 0,2,5 , 7</para>
		/// </summary>
		private const string c_CommandReturnCodes = "CommandReturnCodes";
		/// <summary>
		/// May hold the marker c_CommandReturnCodeEmptyString instead of an empty string; doLoad
		/// falls back to "0" for this key.
		/// </summary>
		private string m_CommandReturnCodesString = null;
		private bool m_UpdatedCommandReturnCodes = false;



		/// <summary>
		/// ダウンロード後に事後処理として実行する .exe .lnk .bat の標準エラーが生成された場合のエラー起因を指定
		/// </summary>
		private const string c_CommandCheckStandardErrorOutput = "CommandCheckStandardErrorOutput";
		private bool m_CommandCheckStandardErrorOutput = false;
		private bool m_UpdatedCommandCheckStandardErrorOutput = false;

		/// <summary>
		/// ダウンロード後に事後処理として実行する .exe .lnk .bat の標準出力 の文字コードを変換する場合に 変換元の文字コードを入力する。
		/// </summary>
		private const string c_CommandRedirectEncoding_StandardOutput = "CommandRedirectEncoding_StandardOutput";
		/// <summary>
		/// Persisted as a code page number, not as an Encoding name; doLoad and Save convert
		/// between the two.
		/// </summary>
		private Encoding m_CommandRedirectEncoding_StandardOutput = null;
		private bool m_UpdatedCommandRedirectEncoding_StandardOutput = false;

		/// <summary>
		/// ダウンロード後に事後処理として実行する .exe .lnk .bat の標準エラー の文字コードを変換する場合に 変換元の文字コードを入力する。
		/// </summary>
		private const string c_CommandRedirectEncoding_StandardError = "CommandRedirectEncoding_StandardError";
		private Encoding m_CommandRedirectEncoding_StandardError = null;
		private bool m_UpdatedCommandRedirectEncoding_StandardError = false;

		#region "通信プロトコルパラメータ仕様"
		private const string c_NetworkBandwidthMbps = "NetworkBandwidthMbps";
		private int? m_NetworkBandwidthMbps = null;
		private bool m_UpdatedNetworkBandwidthMbps = false;

		private const string c_PieceSizeMB = "PieceSizeMB";
		private int? m_PieceSizeMB = null;
		private bool m_UpdatedPieceSizeMB = false;

		private const string c_WorkerThreadCount = "WorkerThreadCount";
		private int? m_WorkerThreadCount = null;
		private bool m_UpdatedWorkerThreadCount = false;

		private const string c_CacheMemorySizeMB = "CacheMemorySizeMB";
		private int? m_CacheMemorySizeMB = null;
		private bool m_UpdatedCacheMemorySizeMB = false;

		private const string c_TransferAcceleration = "TransferAcceleration";
		private bool m_TransferAcceleration = false;
		private bool m_UpdatedTransferAcceleration = false;
		#endregion


		private const string c_HttpTimeoutSeconds = "HttpTimeoutSeconds";
		/// <summary>
		/// Has no initializer; doLoad falls back to the service-wide HttpTimeoutSeconds from
		/// INIDownloadSRV.INIInstance.
		/// </summary>
		private int m_HttpTimeoutSeconds;
		private bool m_UpdatedHttpTimeoutSeconds = false;

		/// <summary>
		/// ダウンロード後に事後処理として実行するかどうかを取得/設定する。
		/// </summary>
		public bool CommandEnable
		{
			get { return m_CommandEnable; }
			set
			{
				if (m_CommandEnable == value) return;
				m_CommandEnable = value;
				m_UpdatedCommandEnable = true;
			}
		}

		/// <summary>
		/// ダウンロード後に事後処理として実行する .exe .lnk .bat のフルパスを取得/設定する。
		/// </summary>
		public string CommandPath
		{
			get { return m_CommandPath; }
			set
			{
				if (m_CommandPath == value) return;
				m_CommandPath = value;
				m_UpdatedCommandPath = true;
			}
		}

		/// ダウンロード後に事後処理として実行する .exe .lnk .bat のカレントディレクトリのフルパス。
		public string CommandWorkingDirectoryPath
		{
			get { return m_CommandWorkingDirectoryPath; }
			set
			{
				if (m_CommandWorkingDirectoryPath == value) return;
				m_CommandWorkingDirectoryPath = value;
				m_UpdatedCommandWorkingDirectoryPath = true;
			}
		}

		/// <summary>
		/// ダウンロード後に事後処理として実行する .exe .lnk .bat の引数をUTF8→Base64を取得/設定する。
		/// </summary>
		public string CommandArguments
		{
			get { return m_CommandArguments; }
			set
			{
				if (m_CommandArguments == value) return;
				m_CommandArguments = value;
				m_UpdatedCommandArguments = true;
			}
		}

		/// <summary>
		/// Marker that stands for an empty return-code list in the backing field and in the file.
		/// </summary>
		private const string c_CommandReturnCodeEmptyString = "empty"; //c_Commandはダウンロード後処理

		/// <summary>
		/// ダウンロード後に事後処理として実行する .exe .lnk .bat の戻り値の正常値の判定方法の文字列を取得/設定する。
		/// </summary>
		public string CommandReturnCodesString
		{
			// Turns the marker back into string.Empty. A value stored literally as "empty"
			// therefore also reads as string.Empty.
			get
			{
				if (m_CommandReturnCodesString == c_CommandReturnCodeEmptyString) return string.Empty;
				return m_CommandReturnCodesString;
			}
			// Null and "" are both stored as the marker, so they count as the same value. For
			// example, assigning "" while the field already holds the marker raises no flag. A
			// cleared list is written as non-empty text, which doLoad reads back as the marker.
			set
			{
				var tEmptyString = default(string);
				if (string.IsNullOrEmpty(value))
				{
					tEmptyString = c_CommandReturnCodeEmptyString;
				}
				else
				{
					tEmptyString = value;
				}

				if (m_CommandReturnCodesString == tEmptyString) return;
				m_CommandReturnCodesString = tEmptyString;
				m_UpdatedCommandReturnCodes = true;
			}
		}
		/// <summary>
		/// ダウンロード後に事後処理として実行する .exe .lnk .bat の標準エラー 出力による異常判定の指定を取得/設定する。
		/// </summary>
		public bool CommandCheckStandardErrorOutput
		{
			get { return m_CommandCheckStandardErrorOutput; }
			set
			{
				if (m_CommandCheckStandardErrorOutput == value) return;
				m_CommandCheckStandardErrorOutput = value;
				m_UpdatedCommandCheckStandardErrorOutput = true;
			}
		}
		/// <summary>
		/// 事後処理用コマンドの標準出力をキャプチャする場合のキャプチャした内容をSpXに送信するときの文字エンコードを取得/設定する。
		/// </summary>
		public Encoding CommandRedirectEncoding_StandardOutput
		{
			get { return m_CommandRedirectEncoding_StandardOutput; }
			set
			{
				// Encoding does not overload ==, so this compares references. Assigning a
				// different Encoding object with the same code page still raises the flag.
				if (m_CommandRedirectEncoding_StandardOutput == value) return;
				m_CommandRedirectEncoding_StandardOutput = value;
				m_UpdatedCommandRedirectEncoding_StandardOutput = true;
			}
		}

		/// <summary>
		///　事後処理用コマンドの標準エラーをキャプチャする場合のキャプチャした内容をSpXに送信するときの文字エンコードを取得/設定する。
		/// </summary>
		public Encoding CommandRedirectEncoding_StandardError
		{
			get { return m_CommandRedirectEncoding_StandardError; }
			set
			{
				if (m_CommandRedirectEncoding_StandardError == value) return;
				m_CommandRedirectEncoding_StandardError = value;
				m_UpdatedCommandRedirectEncoding_StandardError = true;
			}
		}

		#region "通信プロトコルパラメータ仕様"
		/// <summary>
		/// (利用可能なら)Peer to Peer (P2P)通信の最低帯域帯(Mbps)(大きいほど速くなるように調整しますが、ネットワーク帯域の理論値に近い値を入力したほうがよい)を取得/設定する。
		/// </summary>
		public int? NetworkBandwidthMbps
		{
			get
			{
				return m_NetworkBandwidthMbps;
			}
			set
			{
				// Uses the same null-aware change test as StorageType, so a switch between null
				// and a number always counts as an update.
				if (this.m_NetworkBandwidthMbps == null && value == null) return;
				if (this.m_NetworkBandwidthMbps != null && value != null)
				{
					if (this.m_NetworkBandwidthMbps == value) return;
				}

				this.m_NetworkBandwidthMbps = value;
				this.m_UpdatedNetworkBandwidthMbps = true;
			}
		}

		/// <summary>
		/// PieceSize(MB)(DTSの送信単位1回あたりの資産のサイズ) を取得/設定する。
		/// <para>資産のファイルサイズ 1MB → 4MB程度、1GB → 32MB程度、1TB→256MB程度を入力してください。</para>
		/// <para>設定値は2のベキ乗となります。</para>
		/// <para>2, 4, 8, 16, 32, 64, 128, 256, 512</para>
		/// </summary>
		public int? PieceSizeMB
		{
			get
			{
				return m_PieceSizeMB;
			}
			set
			{
				if (m_PieceSizeMB == null && value == null) return;
				if (m_PieceSizeMB != null && value != null)
				{
					if (m_PieceSizeMB == value) return;
				}

				m_PieceSizeMB = value;
				m_UpdatedPieceSizeMB = true;
			}

		}

		/// <summary>
		/// ワーカースレッド数を取得/設定する。
		/// <para>何も入力しない場合は、DTS Dalete SRVの設定値が適用される。例. 40ファイルだけの転送ならば 40や80を入力する</para>
		/// <para>同時にダウンジロードするファイル数を指定できる    </para>
		/// </summary>
		public int? WorkerThreadCount
		{
			get
			{
				return m_WorkerThreadCount;
			}
			set
			{
				if (m_WorkerThreadCount == null && value == null) return;
				if (m_WorkerThreadCount != null && value != null)
				{
					if (m_WorkerThreadCount == value) return;
				}

				m_WorkerThreadCount = value;
				m_UpdatedWorkerThreadCount = true;
			}
		}

		/// <summary>
		/// キャッシュメモリサイズ(MB)を取得/設定する。
		/// <para>何も入力しない場合は、DTSUploadSRVの設定値が適用される。</para>
		/// <para> キャッシュメモリを大きくすると、DTSUploadSRVやDTSDownloadSRVと接続できるサーバ数をDBの最大接続数まで増やせます</para>
		/// <para>キャッシュメモリは空き容量があるサーバで調整してください。</para>
		/// <para>(DTSUploadSRVが保有するメモリサイズ) ＞ ********(DTSDownloadSRVに設定する値) × WorkerThreadCount × 入力可能な数*** 64MB～8GB </para>
		/// </summary>
		public int? CacheMemorySizeMB
		{
			get
			{
				return m_CacheMemorySizeMB;
			}
			set
			{
				if (m_CacheMemorySizeMB == null && value == null) return;
				if (m_CacheMemorySizeMB != null && value != null)
				{
					if (m_CacheMemorySizeMB == value) return;
				}

				m_CacheMemorySizeMB = value;
				m_UpdatedCacheMemorySizeMB = true;
			}
		}

		/// <summary>
		/// (利用可能なら)転送アクセラレータ利用するか否かを取得/設定する。
		/// <para>送信・受信IPが異なる場合のみ効果あり。同一LAN内での高速化は期待値できない。</para>
		/// <para>例: 地方拠点⇔本店 で、P2P転送は帯域制限があると、通信速度の向上が見られない可能性があるが、その場合にTrue。</para>
		/// </summary>
		public bool TransferAcceleration
		{
			get
			{
				return m_TransferAcceleration;
			}
			set
			{
				if (m_TransferAcceleration == value) return;
				m_TransferAcceleration = value;
				m_UpdatedTransferAcceleration = true;
			}
		}
		#endregion


		/// <summary>
		/// DTSUploadSRVへのHTTPメソッドのタイムアウトを取得/設定する。
		/// </summary>
		public int HttpTimeoutSeconds
		{
			get
			{
				return m_HttpTimeoutSeconds;
			}
			set
			{
				if (m_HttpTimeoutSeconds == value) return;
				m_HttpTimeoutSeconds = value;
				m_UpdatedHttpTimeoutSeconds = true;
			}
		}

		private INIDownloadSRV_Status_Dataset m_INIDownloadSRV_Status_Dataset = null;
		/// <summary>
		/// Created on first access from the current OwnerCD and DatasetID, then cached, so later
		/// changes to those values do not affect it. Remove also goes through this property.
		/// </summary>
		public INIDownloadSRV_Status_Dataset INIDownloadSRV_Status_Dataset
		{
			get
			{
				if (m_INIDownloadSRV_Status_Dataset == null) m_INIDownloadSRV_Status_Dataset = new INIDownloadSRV_Status_Dataset(OwnerCD, DatasetID);

				return m_INIDownloadSRV_Status_Dataset;
			}
		}

		/// <summary>
		/// Takes OwnerCD and DatasetID as given, without the format checks the DatasetInfo setter
		/// applies.
		/// </summary>
		public INIDownloadSRV_Setting_Dataset(string inOwnerCD, string inDatasetID)
		{
			OwnerCD = inOwnerCD;
			DatasetID = inDatasetID;
			// OwnerCD and DatasetID must already be set here, because string.Format builds the
			// file name from them.
			m_INIFile = new INIFile(DTSEnvironments.Instance.INIFolderInfo.FullName, string.Format(c_FileName, OwnerCD, DatasetID), raiseIfNotExists: false, doCreate: false);
			doLoad();
		}
		/// <summary>
		/// Parses and checks an "OwnerCD,DatasetID" string through the DatasetInfo setter. If it
		/// throws a UserException, no INIFile is opened.
		/// </summary>
		public INIDownloadSRV_Setting_Dataset(string inDatasetInfo)
		{
			DatasetInfo = inDatasetInfo;
			m_INIFile = new INIFile(DTSEnvironments.Instance.INIFolderInfo.FullName, string.Format(c_FileName, OwnerCD, DatasetID), raiseIfNotExists: false, doCreate: false);
			doLoad();
		}

		/// <summary>
		/// Writes the backing fields directly and bypasses the setters, so loading raises no flags.
		/// Strings fall back to empty, DatasetType to Undefined, the return codes to "0", and both
		/// encodings to the default code page. The nullable protocol parameters come back through
		/// the nullable reader.
		/// </summary>
		private void doLoad()
		{
			m_DatasetCD = m_INIFile[c_DatasetCD].GetStringSingleValue(string.Empty);
			m_DatasetName = m_INIFile[c_DatasetName].GetStringSingleValue(string.Empty);
			m_DatasetType = (DatasetTypeCode)m_INIFile[c_DatasetType].GetIntSingleValue((int)DatasetTypeCode.Undefined);
			m_StorageType_Int = m_INIFile[c_StorageType].GetIntSingleValue_Nullable();
			m_Enable = m_INIFile[c_Enable].GetBoolSingleValue(true);

			m_OutputFolderPath = m_INIFile[c_OutputFolderPath].GetStringSingleValue(string.Empty);
			m_OutputFileName = m_INIFile[c_OutputFileName].GetStringSingleValue(string.Empty);
			m_Rewrite = m_INIFile[c_Rewrite].GetBoolSingleValue(false);

			m_CommandEnable = m_INIFile[c_CommandEnable].GetBoolSingleValue(false);
			m_CommandPath = m_INIFile[c_CommandPath].GetStringSingleValue(string.Empty);
			m_CommandWorkingDirectoryPath = m_INIFile[c_CommandWorkingDirectoryPath].GetStringSingleValue(string.Empty);
			// The file holds the arguments as UTF-8 Base64; they are decoded here into the plain
			// text the property exposes.
			m_CommandArguments = ConvertMethod.Base64_UTF82String(m_INIFile[c_CommandArguments].GetStringSingleValue(string.Empty));
			m_CommandReturnCodesString = m_INIFile[c_CommandReturnCodes].GetStringSingleValue("0");
			m_CommandCheckStandardErrorOutput = m_INIFile[c_CommandCheckStandardErrorOutput].GetBoolSingleValue(false);
			// The key holds a code page number. Encoding.GetEncoding throws if that number is not
			// a code page the runtime supports.
			m_CommandRedirectEncoding_StandardOutput = Encoding.GetEncoding(m_INIFile[c_CommandRedirectEncoding_StandardOutput].GetIntSingleValue(Encoding.Default.CodePage));
			m_CommandRedirectEncoding_StandardError = Encoding.GetEncoding(m_INIFile[c_CommandRedirectEncoding_StandardError].GetIntSingleValue(Encoding.Default.CodePage));

			m_NetworkBandwidthMbps = m_INIFile[c_NetworkBandwidthMbps].GetIntSingleValue_Nullable();
			m_PieceSizeMB = m_INIFile[c_PieceSizeMB].GetIntSingleValue_Nullable();
			m_WorkerThreadCount = m_INIFile[c_WorkerThreadCount].GetIntSingleValue_Nullable();
			m_CacheMemorySizeMB = m_INIFile[c_CacheMemorySizeMB].GetIntSingleValue_Nullable();
			m_TransferAcceleration = m_INIFile[c_TransferAcceleration].GetBoolSingleValue(false);

			// Reads the service-wide default through INIDownloadSRV.INIInstance, so loading a
			// dataset also depends on that instance.
			m_HttpTimeoutSeconds = m_INIFile[c_HttpTimeoutSeconds].GetIntSingleValue(INIDownloadSRV.INIInstance.HttpTimeoutSeconds);

			// Runs last so the values just read count as saved; Updated is false right after
			// construction or Refresh.
			doClearUpdate();
		}

		/// <summary>
		/// Resets every change flag. Any new setting needs its flag added here, in Updated and in
		/// Save.
		/// </summary>
		private void doClearUpdate()
		{
			m_UpdatedDatasetCD = false;
			m_UpdatedDatasetName = false;
			m_UpdatedDatasetType = false;
			m_UpdatedStorageType = false;
			m_UpdatedEnable = false;

			m_UpdatedOutputFolderPath = false;
			m_UpdatedOutputFileName = false;
			m_UpdatedRewrite = false;

			m_UpdatedCommandEnable = false;
			m_UpdatedCommandPath = false;
			m_UpdatedCommandWorkingDirectoryPath = false;
			m_UpdatedCommandArguments = false;
			m_UpdatedCommandReturnCodes = false;
			m_UpdatedCommandCheckStandardErrorOutput = false;
			m_UpdatedCommandRedirectEncoding_StandardOutput = false;
			m_UpdatedCommandRedirectEncoding_StandardError = false;

			m_UpdatedNetworkBandwidthMbps = false;
			m_UpdatedPieceSizeMB = false;
			m_UpdatedWorkerThreadCount = false;
			m_UpdatedCacheMemorySizeMB = false;
			m_UpdatedTransferAcceleration = false;

			m_UpdatedHttpTimeoutSeconds = false;
		}
		/// <summary>
		/// 情報更新。ファイルが更新されていたら真。
		/// ただし、ファイルの更新でメモリ上の変数の更新はクリアするので要注意。
		/// </summary>
		/// <returns></returns>
		public bool Refresh()
		{
			// ファイルが更新されていなければなにもしない
			if (m_INIFile.Refresh() == false) return false;
			// Runs only when the INIFile reports a change. It overwrites every field, including
			// values set but not yet saved, and clears their flags.
			doLoad();
			return true;
		}

		/// <summary>
		/// Writes only flagged keys, so a key never set through a property stays absent from the
		/// file and keeps using doLoad's fallback. The flags are cleared only after the file save
		/// returns.
		/// </summary>
		public void Save()
		{
			if (m_UpdatedDatasetCD) m_INIFile[c_DatasetCD].SetStringSingleValue(m_DatasetCD);
			if (m_UpdatedDatasetName) m_INIFile[c_DatasetName].SetStringSingleValue(m_DatasetName);
			if (m_UpdatedDatasetType) m_INIFile[c_DatasetType].SetIntSingleValue((int)m_DatasetType);
			if (m_UpdatedStorageType) m_INIFile[c_StorageType].SetIntSingleValue_Nullable(m_StorageType_Int);
			if (m_UpdatedEnable) m_INIFile[c_Enable].SetBoolSingleValue(m_Enable);

			if (m_UpdatedOutputFolderPath) m_INIFile[c_OutputFolderPath].SetStringSingleValue(m_OutputFolderPath);
			if (m_UpdatedOutputFileName) m_INIFile[c_OutputFileName].SetStringSingleValue(m_OutputFileName);
			if (m_UpdatedRewrite) m_INIFile[c_Rewrite].SetBoolSingleValue(m_Rewrite);

			if (m_UpdatedCommandEnable) m_INIFile[c_CommandEnable].SetBoolSingleValue(m_CommandEnable);
			if (m_UpdatedCommandPath) m_INIFile[c_CommandPath].SetStringSingleValue(m_CommandPath);
			if (m_UpdatedCommandWorkingDirectoryPath) m_INIFile[c_CommandWorkingDirectoryPath].SetStringSingleValue(m_CommandWorkingDirectoryPath);
			// Re-encodes the plain-text arguments to UTF-8 Base64, the form doLoad expects to
			// decode.
			if (m_UpdatedCommandArguments) m_INIFile[c_CommandArguments].SetStringSingleValue(ConvertMethod.String2Base64_UTF8(m_CommandArguments));
			if (m_UpdatedCommandReturnCodes) m_INIFile[c_CommandReturnCodes].SetStringSingleValue(m_CommandReturnCodesString);
			if (m_UpdatedCommandCheckStandardErrorOutput) m_INIFile[c_CommandCheckStandardErrorOutput].SetBoolSingleValue(m_CommandCheckStandardErrorOutput);
			// The Encoding is stored by its CodePage number, matching the integer that doLoad
			// passes to Encoding.GetEncoding.
			if (m_UpdatedCommandRedirectEncoding_StandardOutput) m_INIFile[c_CommandRedirectEncoding_StandardOutput].SetIntSingleValue(m_CommandRedirectEncoding_StandardOutput.CodePage);
			if (m_UpdatedCommandRedirectEncoding_StandardError) m_INIFile[c_CommandRedirectEncoding_StandardError].SetIntSingleValue(m_CommandRedirectEncoding_StandardError.CodePage);

			if (m_UpdatedNetworkBandwidthMbps) m_INIFile[c_NetworkBandwidthMbps].SetIntSingleValue_Nullable(m_NetworkBandwidthMbps);
			if (m_UpdatedPieceSizeMB) m_INIFile[c_PieceSizeMB].SetIntSingleValue_Nullable(m_PieceSizeMB);
			if (m_UpdatedWorkerThreadCount) m_INIFile[c_WorkerThreadCount].SetIntSingleValue_Nullable(m_WorkerThreadCount);
			if (m_UpdatedCacheMemorySizeMB) m_INIFile[c_CacheMemorySizeMB].SetIntSingleValue_Nullable(m_CacheMemorySizeMB);
			if (m_UpdatedTransferAcceleration) m_INIFile[c_TransferAcceleration].SetBoolSingleValue(m_TransferAcceleration);

			if (m_UpdatedHttpTimeoutSeconds) m_INIFile[c_HttpTimeoutSeconds].SetIntSingleValue(m_HttpTimeoutSeconds);

			// The file is saved even when no flag was set, in which case no key was changed before
			// this call.
			m_INIFile.Save("DTS");

			// Clears the flags only after the file save; if the save throws, the flags stay set
			// and a later Save writes those keys again.
			doClearUpdate();
		}

		/// <summary>
		///通信プロトコルのパラメータのまとめを取得
		/// </summary>
		public SpecifiedInfo SpecifiedInfo =>
			new SpecifiedInfo(NetworkBandwidthMbps, WorkerThreadCount, CacheMemorySizeMB, PieceSizeMB, TransferAcceleration, HttpTimeoutSeconds);

		/// <summary>
		/// Bundles the command settings. DTSDownloadFunc.GetCommandArguments receives the stored
		/// argument text along with the time, the output path and the upload file name. The return
		/// codes go through their getter, so the marker arrives as string.Empty.
		/// </summary>
		public CommandInfo GetCommandInfo(UTCDateTime inNow, string inOutputFilePath, string inUploadFileName)
		{
			return new CommandInfo(CommandEnable, CommandPath, CommandWorkingDirectoryPath,
				DTSDownloadFunc.GetCommandArguments(inNow, CommandArguments, inOutputFilePath, inUploadFileName),
				CommandCheckStandardErrorOutput, CommandRedirectEncoding_StandardOutput, CommandRedirectEncoding_StandardError, CommandReturnCodesString);
		}

		/// <summary>
		/// Deletes the settings file if it exists, then the status file through the lazy property.
		/// That may build a status object just to delete its file. The in-memory values are left as
		/// they are.
		/// </summary>
		public void Remove()
		{
			var tPath = m_INIFile.INIAttribute.FilePath;
			if (System.IO.File.Exists(tPath)) System.IO.File.Delete(tPath);

			INIDownloadSRV_Status_Dataset.Remove();
		}

		/// <summary>
		/// Orders by OwnerCD, then by DatasetCD, both ignoring case. DatasetID is not compared, so
		/// two datasets of one owner with the same DatasetCD compare as equal. The signature fits
		/// Comparison&lt;T&gt;, so it can be passed to List.Sort.
		/// </summary>
		public static int Compare(INIDownloadSRV_Setting_Dataset inX, INIDownloadSRV_Setting_Dataset inY)
		{
			int tRet;
			tRet = string.Compare(inX.OwnerCD, inY.OwnerCD, ignoreCase: true);
			if (tRet != Result.c_Result_Same) return tRet;

			return string.Compare(inX.DatasetCD, inY.DatasetCD, ignoreCase: true);
		}

	}
}
