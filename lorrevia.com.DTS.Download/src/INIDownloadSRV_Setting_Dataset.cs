/*
 * Holds the download service settings for one dataset in an INI file in the shared INI folder,
 * with the file name built from the owner code and dataset identifier. Each setting has a key
 * constant, a backing field and an updated flag. The constructors read every key with a fallback
 * default through doLoad; each setter changes its field and raises its flag only when the new
 * value differs. Save writes just the flagged keys and then clears every flag, and Refresh
 * re-reads the file, dropping unsaved edits. Remove deletes the file and its matching status file,
 * and SpecifiedInfo and GetCommandInfo bundle the tuning and post-download command settings for
 * callers.
 */
using System;
using System.Text;
using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Common;
using lorrevia.com.DTS.Json;
using System.IO;

namespace lorrevia.com.DTS.Download
{
    // IniDir\DTSDownloadSRV_Setting_{OwnerCD}_{DatasetID}.ini
    public class INIDownloadSRV_Setting_Dataset
    {
        #region INI

        #region Files

        /// <summary>
        /// {0} is the owner code and {1} the dataset identifier, both filled by string.Format in
        /// the constructors. For example, owner "AB" and identifier "XYZ" give
        /// DTSDownloadSRV_Setting_AB_XYZ.ini.
        /// </summary>
        public const string c_FileName = "DTSDownloadSRV_Setting_{0}_{1}.ini";

        /// <summary>
        /// Created once in each constructor and never replaced, so every load, save and delete in
        /// this class goes to the same file path.
        /// </summary>
        private INIFile m_INIFile;

        public INIFile INIFile
        {
            get
            {
                return m_INIFile;
            }
        }

        #endregion

        #region DeviceValue

        // INI–{
        private const string c_DatasetCD = "DatasetCD";

        /// <summary>
        /// The backing field is filled by doLoad, not by the property, so loading never raises the
        /// matching updated flag.
        /// </summary>
        private string m_DatasetCD;

        /// <summary>
        /// Raised by the DatasetCD setter and read by Updated and Save. It stays raised even if the
        /// value is later set back to what the file holds, until Save or a reload clears it.
        /// </summary>
        private bool m_UpdatedDatasetCD;

        // }–INI

        // INI–{
        private const string c_DatasetName = "DatasetName";

        private string m_DatasetName;

        private bool m_UpdatedDatasetName;

        // }–INI

        // INI–{
        private const string c_DatasetType = "DatasetType";

        /// <summary>
        /// Written to the file as the enum's integer value and cast back from that integer when
        /// read.
        /// </summary>
        private DatasetTypeCode m_DatasetType;

        private bool m_UpdatedDatasetType;

        // }–INI

        // INI–{
        private const string c_StorageType = "StorageType";


        /// <summary>
        /// Kept as a nullable int rather than the enum so that a missing key stays null and can be
        /// read and written through the nullable int helpers of the INI file.
        /// </summary>
        private int? m_StorageType_Int;

        private bool m_UpdatedStorageType;

        // }–INI



        // INI–{
        private const string c_Enable = "Enable";

        /// <summary>
        /// Loads as true when the key is absent, unlike the other flags in this class, which load
        /// as false.
        /// </summary>
        private bool m_Enable;

        private bool m_UpdatedEnable;

        // }–INI

        // INI–{
        private const string c_OutputFolderPath = "OutputFolderPath";

        private string m_OutputFolderPath;

        private bool m_UpdatedOutputFolderPath;

        // }–INI

        // INI–{
        private const string c_OutputFileName = "OutputFileName";

        private string m_OutputFileName;

        private bool m_UpdatedOutputFileName;

        // }–INI

        // INI–{
        private const string c_Rewrite = "Rewrite";

        private bool m_Rewrite;

        private bool m_UpdatedRewrite;

        // }–INI

        // INI–{
        private const string c_CommandEnable = "CommandEnable";

        private bool m_CommandEnable;

        private bool m_UpdatedCommandEnable;

        // }–INI

        // INI–{
        private const string c_CommandPath = "CommandPath";

        private string m_CommandPath;

        private bool m_UpdatedCommandPath;

        // }–INI

        // INI–{
        private const string c_CommandWorkingDirectoryPath = "CommandWorkingDirectoryPath";

        private string m_CommandWorkingDirectoryPath;

        private bool m_UpdatedCommandWorkingDirectoryPath;

        // }–INI

        // INI–{
        private const string c_CommandArguments = "CommandArguments";

        private string m_CommandArguments;

        private bool m_UpdatedCommandArguments;

        // }–INI

        // INI–{
        private const string c_CommandReturnCodeEmptyString = "empty";


        private const string c_CommandReturnCodes = "CommandReturnCodes";

        /// <summary>
        /// Holds the literal "empty" in place of a null or empty value. This keeps an intentionally
        /// empty list apart from a missing key, which loads as "0".
        /// </summary>
        private string m_CommandReturnCodesString;

        private bool m_UpdatedCommandReturnCodes;

        // }–INI

        // INI–{
        private const string c_CommandCheckStandardErrorOutput = "CommandCheckStandardErrorOutput";

        private bool m_CommandCheckStandardErrorOutput;

        private bool m_UpdatedCommandCheckStandardErrorOutput;

        // }–INI

        // INI–{
        private const string c_CommandRedirectEncoding_StandardOutput = "CommandRedirectEncoding_StandardOutput";

        /// <summary>
        /// Kept as an Encoding object in memory but stored in the file as its integer code page.
        /// </summary>
        private Encoding m_CommandRedirectEncoding_StandardOutput;

        private bool m_UpdatedCommandRedirectEncoding_StandardOutput;

        // }–INI

        // INI–{
        private const string c_CommandRedirectEncoding_StandardError = "CommandRedirectEncoding_StandardError";

        private Encoding m_CommandRedirectEncoding_StandardError;

        private bool m_UpdatedCommandRedirectEncoding_StandardError;

        // }–INI




        // INI–{
        private const string c_NetworkBandwidthMbps = "NetworkBandwidthMbps";

        /// <summary>
        /// This and the next three tuning values are nullable, so a missing key stays null instead
        /// of turning into a number.
        /// </summary>
        private int? m_NetworkBandwidthMbps;

        private bool m_UpdatedNetworkBandwidthMbps;

        // }–INI

        // INI–{
        private const string c_PieceSizeMB = "PieceSizeMB";

        private int? m_PieceSizeMB;

        private bool m_UpdatedPieceSizeMB;

        // }–INI

        // INI–{
        private const string c_WorkerThreadCount = "WorkerThreadCount";

        private int? m_WorkerThreadCount;

        private bool m_UpdatedWorkerThreadCount;

        // }–INI

        // INI–{
        private const string c_CacheMemorySizeMB = "CacheMemorySizeMB";

        private int? m_CacheMemorySizeMB;

        private bool m_UpdatedCacheMemorySizeMB;

        // }–INI

        // INI–{
        private const string c_TransferAcceleration = "TransferAcceleration";

        private bool m_TransferAcceleration;

        private bool m_UpdatedTransferAcceleration;

        // }–INI

        // INI–{
        private const string c_HttpTimeoutSeconds = "HttpTimeoutSeconds";

        /// <summary>
        /// Not nullable: when the key is missing, doLoad takes the service-wide value from
        /// INIDownloadSRV.INIInstance, so the dataset inherits that timeout until it is set here
        /// and saved.
        /// </summary>
        private int m_HttpTimeoutSeconds;

        private bool m_UpdatedHttpTimeoutSeconds;

        // }–INI

        /// <summary>
        /// 更新されていたらtrue
        /// </summary>
        public bool Updated
        {
            get
            {
                // Each setting is checked one after another, so the property is true if any single
                // setting has changed since the last load or save. A new setting needs a line here
                // as well as in doClearUpdate and Save.
                if (m_UpdatedDatasetCD) { return true; }
                if (m_UpdatedDatasetName) { return true; }
                if (m_UpdatedDatasetType) { return true; }
                if (m_UpdatedStorageType) { return true; }
                if (m_UpdatedEnable) { return true; }
                if (m_UpdatedOutputFolderPath) { return true; }
                if (m_UpdatedOutputFileName) { return true; }
                if (m_UpdatedRewrite) { return true; }
                if (m_UpdatedCommandEnable) { return true; }
                if (m_UpdatedCommandPath) { return true; }
                if (m_UpdatedCommandWorkingDirectoryPath) { return true; }
                if (m_UpdatedCommandArguments) { return true; }
                if (m_UpdatedCommandReturnCodes) { return true; }
                if (m_UpdatedCommandRedirectEncoding_StandardOutput) { return true; }
                if (m_UpdatedCommandRedirectEncoding_StandardError) { return true; }
                if (m_UpdatedCommandCheckStandardErrorOutput) { return true; }
                if (m_UpdatedNetworkBandwidthMbps) { return true; }
                if (m_UpdatedPieceSizeMB) { return true; }
                if (m_UpdatedWorkerThreadCount) { return true; }
                if (m_UpdatedCacheMemorySizeMB) { return true; }
                if (m_UpdatedTransferAcceleration) { return true; }
                if (m_UpdatedHttpTimeoutSeconds) { return true; }
                return false;
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// 所有者コード,データセット識別子
        /// </summary>
        public string DatasetInfo
        {
            get
            {
                // Joins the two parts into one two-column CSV line, the same form that the private
                // setter below parses back.
                var tmpCSV = new CSV(2);
                tmpCSV[0] = this.OwnerCD;
                tmpCSV[1] = this.DatasetID;
                return tmpCSV.Plain;
            }

            private set
            {
                // Parsed in VB6 string style. Anything other than exactly two columns is rejected
                // before either part is checked.
                var tmpCSV = new CSV(value, CSV.StringStyle.VB6);

                if (tmpCSV.Items.Length != 2)
                {
                    throw new UserException("Invalid DatasetInfo:" + value);
                }

                var tmpOwnerCD = string.Empty;
                #region Check
                // Check_All both validates the owner code and puts out the form that is stored, so
                // OwnerCD takes the checked value rather than the raw text.
                if (Code_OwnerCD.Check_All(tmpCSV[0], out tmpOwnerCD) != Code_OwnerCD.CheckResultCode.OK)
                {
                    throw new UserException("Invalid OwnerCD:" + value);
                }

                // OwnerCD is assigned before the identifier is checked. If the identifier then
                // fails, the exception still leaves the constructor, so no half-set object reaches
                // callers.
                this.OwnerCD = tmpOwnerCD;
                #endregion

                // The identifier is uppercased before the GUID check, so the same dataset written
                // in lower case maps to the same INI file name.
                this.DatasetID = tmpCSV[1].ToUpper();

                if (!GUID.CheckGUIDString_UnFormat(this.DatasetID))
                {
                    throw new UserException("Invalid DatasetID:" + value);
                }
            }
        }

        /// <summary>
        /// 所有者ID
        /// </summary>
        public string OwnerID
        {
            get
            {
                // Worked out from the current owner code on each read and never stored.
                return Code_OwnerCD.GetID(this.OwnerCD);
            }
        }
        /// <summary>
        /// 所有者
        /// </summary>
        public string OwnerCD { get; private set; }
        /// <summary>
        /// データセット識別子
        /// </summary>
        public string DatasetID { get; private set; }
        /// <summary>
        /// データセットコード
        /// </summary>
        public string DatasetCD
        {
            get
            {
                return m_DatasetCD;
            }
            set
            {
                // This equality check is the pattern for every setter below: assigning the value
                // already held leaves the flag alone, so Save does not rewrite an unchanged key.
                if (m_DatasetCD == value) { return; }

                m_DatasetCD = value;

                m_UpdatedDatasetCD = true;
            }
        }
        
        public string DatasetName
        {
            get
            {
                return m_DatasetName;
            }
            set
            {
                if (m_DatasetName == value) { return; }

                m_DatasetName = value;

                m_UpdatedDatasetName = true;
            }
        }

        public DatasetTypeCode DatasetType
        {
            get
            {
                return m_DatasetType;
            }
            set
            {
                if (m_DatasetType == value) { return; }

                m_DatasetType = value;

                m_UpdatedDatasetType = true;
            }
        }


        public StorageTypeCode? StorageType
        {
            get
            {
                // A null stored integer maps to a null enum; any other integer is cast to
                // StorageTypeCode, even one that matches no named member.
                if (!m_StorageType_Int.HasValue)
                {
                    return null;
                }
                return (StorageTypeCode)m_StorageType_Int.Value;
            }
            set
            {
                // The incoming enum is turned into the same nullable int form as the field before
                // comparing, so null to null and equal codes are both treated as no change.
                int? chng;
                if (value == null)
                {
                    chng = null;
                }
                else
                {
                    chng = (int)value;
                }

                if (m_StorageType_Int == chng) { return; }

                m_StorageType_Int = chng;

                m_UpdatedStorageType = true;
            }
        }



        public bool Enable
        {
            get
            {
                return m_Enable;
            }

            set
            {
                if (m_Enable == value) { return; }

                m_Enable = value;

                m_UpdatedEnable = true;
            }
        }

        public string OutputFolderPath
        {
            get
            {
                return m_OutputFolderPath;
            }

            set
            {
                if (m_OutputFolderPath == value) { return; }

                m_OutputFolderPath = value;

                m_UpdatedOutputFolderPath = true;
            }
        }

        public string OutputFileName
        {
            get
            {
                return m_OutputFileName;
            }

            set
            {
                if (m_OutputFileName == value) { return; }

                m_OutputFileName = value;

                m_UpdatedOutputFileName = true;
            }
        }
        public bool Rewrite
        {
            get
            {
                return m_Rewrite;
            }

            set
            {
                if (m_Rewrite == value) { return; }

                m_Rewrite = value;

                m_UpdatedRewrite = true;
            }
        }

        public bool CommandEnable
        {
            get
            {
                return m_CommandEnable;
            }

            set
            {
                if (m_CommandEnable == value) { return; }

                m_CommandEnable = value;

                m_UpdatedCommandEnable = true;
            }
        }

        public string CommandPath
        {
            get
            {
                return m_CommandPath;
            }

            set
            {
                if (m_CommandPath == value) { return; }

                m_CommandPath = value;

                m_UpdatedCommandPath = true;
            }
        }

        public string CommandWorkingDirectoryPath
        {
            get
            {
                return m_CommandWorkingDirectoryPath;
            }

            set
            {
                if (m_CommandWorkingDirectoryPath == value) { return; }

                m_CommandWorkingDirectoryPath = value;

                m_UpdatedCommandWorkingDirectoryPath = true;
            }
        }

        public string CommandArguments
        {
            get
            {
                return m_CommandArguments;
            }

            set
            {
                if (m_CommandArguments == value) { return; }

                m_CommandArguments = value;

                m_UpdatedCommandArguments = true;
            }
        }

        /// <summary>
        /// カンマ区切り表現
        /// </summary>
        public string CommandReturnCodesString
        {
            get
            {
                // Maps the "empty" marker back to an empty string, so callers never see the
                // marker. A value set to the literal text "empty" also reads back as an empty
                // string.
                if (m_CommandReturnCodesString == c_CommandReturnCodeEmptyString)
                {
                    return string.Empty;
                }
                return m_CommandReturnCodesString;
            }
            set
            {
                string chng;
                // Null and empty input both become the marker. Setting either one over an already
                // empty list therefore counts as no change.
                if (string.IsNullOrEmpty(value))
                {
                    chng = c_CommandReturnCodeEmptyString;
                }
                else
                {
                    chng = value;
                }

                if (m_CommandReturnCodesString == chng) { return; }

                m_CommandReturnCodesString = chng;

                m_UpdatedCommandReturnCodes = true;
            }
        }

        /// <summary>
        /// 標準エラー出力をチェックするか
        /// </summary>
        public bool CommandCheckStandardErrorOutput
        {
            get
            {
                return m_CommandCheckStandardErrorOutput;
            }

            set
            {
                if (m_CommandCheckStandardErrorOutput == value) { return; }

                m_CommandCheckStandardErrorOutput = value;

                m_UpdatedCommandCheckStandardErrorOutput = true;
            }
        }

        /// <summary>
        /// 標準出力のエンコード指定
        /// </summary>
        public Encoding CommandRedirectEncoding_StandardOutput
        {
            get
            {
                return m_CommandRedirectEncoding_StandardOutput;
            }

            set
            {
                // The current and new encodings are compared with the == operator, and only a
                // difference raises the flag, which makes Save write the new code page.
                if (m_CommandRedirectEncoding_StandardOutput == value) { return; }

                m_CommandRedirectEncoding_StandardOutput = value;

                m_UpdatedCommandRedirectEncoding_StandardOutput = true;
            }
        }

        /// <summary>
        /// 標準エラー出力のエンコード指定
        /// </summary>
        public Encoding CommandRedirectEncoding_StandardError
        {
            get
            {
                return m_CommandRedirectEncoding_StandardError;
            }

            set
            {
                if (m_CommandRedirectEncoding_StandardError == value) { return; }

                m_CommandRedirectEncoding_StandardError = value;

                m_UpdatedCommandRedirectEncoding_StandardError = true;
            }
        }

        public int? NetworkBandwidthMbps
        {
            get
            {
                return m_NetworkBandwidthMbps;
            }
            set
            {
                if (m_NetworkBandwidthMbps == value) { return; }

                m_NetworkBandwidthMbps = value;

                m_UpdatedNetworkBandwidthMbps = true;
            }
        }

        public int? PieceSizeMB
        {
            get
            {
                return m_PieceSizeMB;
            }
            set
            {
                if (m_PieceSizeMB == value) { return; }

                m_PieceSizeMB = value;

                m_UpdatedPieceSizeMB = true;
            }
        }

        public int? WorkerThreadCount
        {
            get
            {
                return m_WorkerThreadCount;
            }
            set
            {
                if (m_WorkerThreadCount == value) { return; }

                m_WorkerThreadCount = value;

                m_UpdatedWorkerThreadCount = true;
            }
        }

        public int? CacheMemorySizeMB
        {
            get
            {
                return m_CacheMemorySizeMB;
            }
            set
            {
                if (m_CacheMemorySizeMB == value) { return; }

                m_CacheMemorySizeMB = value;

                m_UpdatedCacheMemorySizeMB = true;
            }
        }

        public bool TransferAcceleration
        {
            get
            {
                return m_TransferAcceleration;
            }

            set
            {
                if (m_TransferAcceleration == value) { return; }

                m_TransferAcceleration = value;

                m_UpdatedTransferAcceleration = true;
            }
        }

        public int HttpTimeoutSeconds
        {
            get
            {
                return m_HttpTimeoutSeconds;
            }

            set
            {
                if (m_HttpTimeoutSeconds == value) { return; }

                m_HttpTimeoutSeconds = value;

                m_UpdatedHttpTimeoutSeconds = true;
            }
        }

        INIDownloadSRV_Status_Dataset m_INIDownloadSRV_Status_Dataset;

        public INIDownloadSRV_Status_Dataset INIDownloadSRV_Status_Dataset
        {
            get
            {
                if (m_INIDownloadSRV_Status_Dataset == null)
                {
                    // Created on first use from the current owner code and identifier, then
                    // reused, so every later caller gets the same status object.
                    m_INIDownloadSRV_Status_Dataset = new INIDownloadSRV_Status_Dataset(OwnerCD, DatasetID);
                }

                return m_INIDownloadSRV_Status_Dataset;
            }
        }
        /// <summary>
        /// Takes both parts as given, with none of the validation or uppercasing that the
        /// DatasetInfo setter applies, and reads the file right away.
        /// </summary>
        public INIDownloadSRV_Setting_Dataset(string inOwnerCD, string inDatasetID)
        {
            this.OwnerCD = inOwnerCD;
            this.DatasetID = inDatasetID;

            m_INIFile = new INIFile(DTSEnvironments.Instance.INIFolderInfo.FullName, string.Format(c_FileName, this.OwnerCD, this.DatasetID), false);

            doLoad();
        }
        /// <summary>
        /// Parses and checks the CSV form through the DatasetInfo setter before building the file
        /// name. A bad value throws UserException before any file is opened.
        /// </summary>
        public INIDownloadSRV_Setting_Dataset(string inDatasetInfo)
        {
            DatasetInfo = inDatasetInfo;

            // OwnerCD and DatasetID must already be set at this point, because the file name is
            // formatted from them.
            m_INIFile = new INIFile(DTSEnvironments.Instance.INIFolderInfo.FullName, string.Format(c_FileName, this.OwnerCD, this.DatasetID), false);

            doLoad();
        }

        /// <summary>
        /// 読込
        /// </summary>
        private void doLoad()
        {
            // Each key is read with its own fallback default. A missing key gives the default in
            // memory, but the file is not changed until that setting is changed and saved.
            m_DatasetCD = m_INIFile[c_DatasetCD].GetStringSingleValue(string.Empty);
            m_DatasetName = m_INIFile[c_DatasetName].GetStringSingleValue(string.Empty);

            // When the key is missing, the fallback integer 100 is cast to DatasetTypeCode.
            m_DatasetType = (DatasetTypeCode)m_INIFile[c_DatasetType].GetIntSingleValue(100);
            
            m_StorageType_Int = m_INIFile[c_StorageType].GetIntSingleValue_Nullable();

            m_Enable = m_INIFile[c_Enable].GetBoolSingleValue(true);

            m_OutputFolderPath = m_INIFile[c_OutputFolderPath].GetStringSingleValue(string.Empty);

            m_OutputFileName = m_INIFile[c_OutputFileName].GetStringSingleValue(string.Empty);

            m_Rewrite = m_INIFile[c_Rewrite].GetBoolSingleValue(false);

            m_CommandEnable = m_INIFile[c_CommandEnable].GetBoolSingleValue(false);

            m_CommandPath = m_INIFile[c_CommandPath].GetStringSingleValue(string.Empty);

            m_CommandWorkingDirectoryPath = m_INIFile[c_CommandWorkingDirectoryPath].GetStringSingleValue(string.Empty);

            // The arguments are stored Base64-encoded as UTF-8 and decoded here; Save encodes them
            // again the same way.
            m_CommandArguments = ConvertMethod.Base64_UTF82String(m_INIFile[c_CommandArguments].GetStringSingleValue(string.Empty));

            // A missing key gives "0", while the "empty" marker keeps a deliberately empty list
            // separate from that default.
            m_CommandReturnCodesString = m_INIFile[c_CommandReturnCodes].GetStringSingleValue("0");

            m_CommandCheckStandardErrorOutput = m_INIFile[c_CommandCheckStandardErrorOutput].GetBoolSingleValue(false);

            // The code page read from the file, or the system default code page when the key is
            // missing, is turned back into an Encoding. An unknown code page makes GetEncoding
            // throw.
            m_CommandRedirectEncoding_StandardOutput = Encoding.GetEncoding(m_INIFile[c_CommandRedirectEncoding_StandardOutput].GetIntSingleValue(Encoding.Default.CodePage));

            m_CommandRedirectEncoding_StandardError = Encoding.GetEncoding(m_INIFile[c_CommandRedirectEncoding_StandardError].GetIntSingleValue(Encoding.Default.CodePage));

            m_NetworkBandwidthMbps = m_INIFile[c_NetworkBandwidthMbps].GetIntSingleValue_Nullable();

            m_PieceSizeMB = m_INIFile[c_PieceSizeMB].GetIntSingleValue_Nullable();

            m_WorkerThreadCount = m_INIFile[c_WorkerThreadCount].GetIntSingleValue_Nullable();

            m_CacheMemorySizeMB = m_INIFile[c_CacheMemorySizeMB].GetIntSingleValue_Nullable();

            m_TransferAcceleration = m_INIFile[c_TransferAcceleration].GetBoolSingleValue(false);

            // The default comes from the service-wide settings instance, so that instance must be
            // usable before any dataset settings are loaded.
            m_HttpTimeoutSeconds = m_INIFile[c_HttpTimeoutSeconds].GetIntSingleValue(INIDownloadSRV.INIInstance.HttpTimeoutSeconds);

            // The flags are cleared because the fields now match the file, so Updated is false
            // right after a load.
            doClearUpdate();
        }

        /// <summary>
        /// Resets every updated flag. It runs after each full load and after each Save, which marks
        /// the in-memory values as matching the file.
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
        /// INIFileの再読み込みを行なう
        /// </summary>
        public bool Refresh()
        {
            // If the INI file reports false, the fields are left as they are and any unsaved
            // changes survive.
            if (!m_INIFile.Refresh())
            {
                return false;
            }

            // On a successful refresh every field is overwritten from the file and the flags are
            // cleared, so edits that were not saved are lost.
            doLoad();

            return true;
        }

        /// <summary>
        /// INIFileに保存
        /// </summary>
        public void Save()
        {
            // DeviceValue

            if (m_UpdatedDatasetCD) { m_INIFile[c_DatasetCD].SetStringSingleValue(m_DatasetCD); }
            // Only flagged keys are written, so keys that were never changed here keep whatever
            // the file already holds.
            if (m_UpdatedDatasetName) { m_INIFile[c_DatasetName].SetStringSingleValue(m_DatasetName); }
            if (m_UpdatedDatasetType) { m_INIFile[c_DatasetType].SetIntSingleValue((int)m_DatasetType); }
            // A null storage type goes through the nullable setter, in the same form that doLoad
            // reads back with the nullable getter.
            if (m_UpdatedStorageType) { m_INIFile[c_StorageType].SetIntSingleValue_Nullable(m_StorageType_Int); }

            if (m_UpdatedEnable) { m_INIFile[c_Enable].SetBoolSingleValue(m_Enable); }
            if (m_UpdatedOutputFolderPath) { m_INIFile[c_OutputFolderPath].SetStringSingleValue(m_OutputFolderPath); }
            if (m_UpdatedOutputFileName) { m_INIFile[c_OutputFileName].SetStringSingleValue(m_OutputFileName); }
            if (m_UpdatedRewrite) { m_INIFile[c_Rewrite].SetBoolSingleValue(m_Rewrite); }
            if (m_UpdatedCommandEnable) { m_INIFile[c_CommandEnable].SetBoolSingleValue(m_CommandEnable); }
            if (m_UpdatedCommandPath) { m_INIFile[c_CommandPath].SetStringSingleValue(m_CommandPath); }
            if (m_UpdatedCommandWorkingDirectoryPath) { m_INIFile[c_CommandWorkingDirectoryPath].SetStringSingleValue(m_CommandWorkingDirectoryPath); }
            if (m_UpdatedCommandArguments) { m_INIFile[c_CommandArguments].SetStringSingleValue(ConvertMethod.String2Base64_UTF8(m_CommandArguments)); }
            // The raw stored string is written, so an empty list is saved as the "empty" marker
            // rather than as blank text.
            if (m_UpdatedCommandReturnCodes) { m_INIFile[c_CommandReturnCodes].SetStringSingleValue(m_CommandReturnCodesString); }
            if (m_UpdatedCommandCheckStandardErrorOutput) { m_INIFile[c_CommandCheckStandardErrorOutput].SetBoolSingleValue(m_CommandCheckStandardErrorOutput); }
            // Only the code page number is saved, which matches how doLoad rebuilds the Encoding.
            if (m_UpdatedCommandRedirectEncoding_StandardOutput) { m_INIFile[c_CommandRedirectEncoding_StandardOutput].SetIntSingleValue(m_CommandRedirectEncoding_StandardOutput.CodePage); }
            if (m_UpdatedCommandRedirectEncoding_StandardError) { m_INIFile[c_CommandRedirectEncoding_StandardError].SetIntSingleValue(m_CommandRedirectEncoding_StandardError.CodePage); }
            if (m_UpdatedNetworkBandwidthMbps) { m_INIFile[c_NetworkBandwidthMbps].SetIntSingleValue_Nullable(m_NetworkBandwidthMbps); }
            if (m_UpdatedPieceSizeMB) { m_INIFile[c_PieceSizeMB].SetIntSingleValue_Nullable(m_PieceSizeMB); }
            if (m_UpdatedWorkerThreadCount) { m_INIFile[c_WorkerThreadCount].SetIntSingleValue_Nullable(m_WorkerThreadCount); }
            if (m_UpdatedCacheMemorySizeMB) { m_INIFile[c_CacheMemorySizeMB].SetIntSingleValue_Nullable(m_CacheMemorySizeMB); }
            if (m_UpdatedTransferAcceleration) { m_INIFile[c_TransferAcceleration].SetBoolSingleValue(m_TransferAcceleration); }
            if (m_UpdatedHttpTimeoutSeconds) { m_INIFile[c_HttpTimeoutSeconds].SetIntSingleValue(m_HttpTimeoutSeconds); }

            // The file is written once, after all flagged keys are set, and the "DTS" argument is
            // passed on every save.
            m_INIFile.Save("DTS");

            // The flags are cleared only after the file save call returns, so if that call throws,
            // the flags stay raised and a later Save writes the same keys again.
            doClearUpdate();
        }

        /// <summary>
        /// SpecifiedInfo
        /// </summary>
        public SpecifiedInfo SpecifiedInfo
        {
            get
            {
                // A new object is built on each read from the current fields. The argument order
                // (bandwidth, worker threads, cache size, piece size, acceleration, timeout)
                // differs from the field order in this class, so keep it matched to the
                // SpecifiedInfo constructor.
                return new SpecifiedInfo(
                    m_NetworkBandwidthMbps,
                    m_WorkerThreadCount,
                    m_CacheMemorySizeMB,
                    m_PieceSizeMB,
                    m_TransferAcceleration,
                    m_HttpTimeoutSeconds);
            }
        }

        /// <summary>
        /// CommandInfo
        /// </summary>
        /// <param name="inNow"></param>
        /// <param name="inOutputFilePath"></param>
        /// <param name="inUploadFileName"></param>
        /// <returns></returns>
        public CommandInfo GetCommandInfo(UTCDateTime inNow, string inOutputFilePath, string inUploadFileName)
        {
            // Reads through the public properties, so the return codes arrive with the "empty"
            // marker already mapped to an empty string.
            return new CommandInfo(
                CommandEnable,
                CommandPath,
                CommandWorkingDirectoryPath,
                DTSDownloadFunc.GetCommandArguments(inNow, CommandArguments, inOutputFilePath, inUploadFileName),
                CommandCheckStandardErrorOutput,
                CommandRedirectEncoding_StandardOutput,
                CommandRedirectEncoding_StandardError,
                CommandReturnCodesString);
        }

        public void Remove()
        {
            // The path is read from the INI file object, so it is the same file this instance
            // loads from and saves to.
            var tmpINIFilePath = m_INIFile.INIAttribute.FilePath;
            // A file that was never saved is skipped without error, so Remove can be called on
            // settings that exist only in memory.
            if (File.Exists(tmpINIFilePath))
            {
                File.Delete(tmpINIFilePath);
            }

            // The status file for the same owner and dataset is removed too; the getter creates
            // the status object first if it has not been created yet.
            this.INIDownloadSRV_Status_Dataset.Remove();
        }

        #region Compare

        /// <summary>
        /// Has the shape of a Comparison delegate, so it can be passed to a sort. Entries are
        /// ordered by owner code, then by dataset code, both without regard to case.
        /// </summary>
        public static int Compare(INIDownloadSRV_Setting_Dataset inX, INIDownloadSRV_Setting_Dataset inY)
        {
            #region A

            // 所有者
            int tmpInt = string.Compare(inX.OwnerCD, inY.OwnerCD, true);
            // The first non-zero result decides the order; for example, owners "a" and "B" sort
            // "a" first before dataset codes are looked at.
            if (tmpInt != 0) { return tmpInt; }

            // データセットコード
            tmpInt = string.Compare(inX.DatasetCD, inY.DatasetCD, true);
            if (tmpInt != 0) { return tmpInt; }
            #endregion

            // Two settings with the same owner and dataset code compare equal even when their
            // dataset identifiers differ, since the identifier is never compared.
            return 0;
        }
        #endregion
    }



}
