/*
 * Holds download-side settings on top of INIClientBase, pointing it at DTSDownload.ini, a
 * DTSDownload temp folder and the .downloadcontinue extension. A single instance is created lazily
 * through INIInstance under WaitMutex. Each of its three settings pairs a key name, a cached value
 * and an update flag, and the setters raise the flag only on a real change. The Load, ClearUpdate
 * and Save overrides handle these three keys and then call the base version. RemoveContinueFile
 * removes a continue file together with the key and temp files it names.
 */
using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Common;

namespace lorrevia.com.DTS.Download
{
    /// <summary>
    /// DTS(ダウンロード)環境設定クラス
    /// </summary>
    public class INIDownload : INIClientBase
    {
        /// <summary>
        /// Wait文字列
        /// </summary>
        private const string c_WaitMutexString = "lorrevia.com.DTS.Download.INIDownload";

        /// <summary>
        /// DTS(ダウンロード)環境設定クラス
        /// </summary>
        private static INIDownload s_INIDownload = null;

        /// <summary>
        /// DTS(ダウンロード)環境設定管理オブジェクト
        /// </summary>
        public static INIDownload INIInstance
        {
            get
            {
                // Uses the same double-checked creation as INIDTSEnvironments, with its own mutex
                // string.
                if (s_INIDownload == null)
                {
                    using (new WaitMutex(c_WaitMutexString))
                    {
                        if (s_INIDownload == null)
                        {
                            s_INIDownload = new INIDownload();
                        }
                    }
                }
                return s_INIDownload;
            }
        }

        #region INIClientBase のオーバーライド

        /// <summary>
        /// ファイル名を取得する
        /// </summary>
        public override string FileName { get { return "DTSDownload.ini"; } }
        /// <summary>
        /// 一時フォルダ名を取得する
        /// </summary>
        public override string TempFolderName { get { return "DTSDownload"; } }
        /// <summary>
        /// 継続ファイル拡張子を取得する
        /// </summary>
        public override string ContinueFileExtension { get { return DownloadContinueFile.c_ContinueFileExtension; } }

        #endregion

        #region 書込み間隔
        /// <summary>
        /// 書込み間隔
        /// </summary>
        private const string c_WriteIntervalMilliseconds = "WriteIntervalMilliseconds";
        /// <summary>
        /// 書込み間隔
        /// </summary>
        private int m_WriteIntervalMilliseconds;
        /// <summary>
        /// 書込み間隔
        /// </summary>
        public int WriteIntervalMilliseconds
        {
            get { return m_WriteIntervalMilliseconds; }
            set
            {
                // Assigning the current value does nothing; any change raises the flag that Save
                // checks.
                if (m_WriteIntervalMilliseconds == value)
                {
                    return;
                }
                m_WriteIntervalMilliseconds = value;
                m_UpdatedWriteIntervalMilliseconds = true;
            }
        }
        /// <summary>
        /// 書込み間隔の更新フラグ
        /// </summary>
        private bool m_UpdatedWriteIntervalMilliseconds;
        #endregion
        #region パイプライン間隔
        /// <summary>
        /// パイプライン間隔
        /// </summary>
        private const string c_PipelineIntervalMilliseconds = "PipelineIntervalMilliseconds";
        /// <summary>
        /// パイプライン間隔
        /// </summary>
        private int m_PipelineIntervalMilliseconds;
        /// <summary>
        /// パイプライン間隔
        /// </summary>
        public int PipelineIntervalMilliseconds
        {
            get { return m_PipelineIntervalMilliseconds; }
            set
            {
                if (m_PipelineIntervalMilliseconds == value)
                {
                    return;
                }
                m_PipelineIntervalMilliseconds = value;
                m_UpdatedPipelineIntervalMilliseconds = true;
            }
        }
        /// <summary>
        /// パイプライン間隔の更新フラグ
        /// </summary>
        private bool m_UpdatedPipelineIntervalMilliseconds;
        #endregion
        #region パイプライン最大リトライ回数
        /// <summary>
        /// パイプライン時の最大リトライ回数
        /// </summary>
        private const string c_PipelineMaximumRetryCount = "PipelineMaximumRetryCount";
        /// <summary>
        /// パイプライン時の最大リトライ回数
        /// </summary>
        private int m_PipelineMaximumRetryCount;
        /// <summary>
        /// パイプライン時の最大リトライ回数
        /// </summary>
        public int PipelineMaximumRetryCount
        {
            get { return m_PipelineMaximumRetryCount; }
            set
            {
                if (m_PipelineMaximumRetryCount == value)
                {
                    return;
                }
                m_PipelineMaximumRetryCount = value;
                m_UpdatedPipelineMaximumRetryCount = true;
            }
        }
        /// <summary>
        /// パイプライン時の最大リトライ回数の更新フラグ
        /// </summary>
        private bool m_UpdatedPipelineMaximumRetryCount;
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        private INIDownload()
            : base()
        {
        }

        #region INIClientBase のオーバーライド

        /// <summary>
        /// INIファイルを読込む
        /// </summary>
        protected override void Load()
        {
            // Defaults are a 100 ms write interval, a 1000 ms pipeline interval and 1 * 60 * 30 =
            // 1800 pipeline retries. At one retry per 1000 ms interval, 1800 retries span 30
            // minutes.
            m_WriteIntervalMilliseconds = INIFile[c_WriteIntervalMilliseconds].GetIntSingleValue(100);
            m_PipelineIntervalMilliseconds = INIFile[c_PipelineIntervalMilliseconds].GetIntSingleValue(1000);
            m_PipelineMaximumRetryCount = INIFile[c_PipelineMaximumRetryCount].GetIntSingleValue(1 * 60 * 30);

            // These three keys are read before base.Load runs.
            base.Load();
        }
        /// <summary>
        /// 更新フラグをすべて解除する
        /// </summary>
        protected override void ClearUpdate()
        {
            m_UpdatedWriteIntervalMilliseconds = false;
            m_UpdatedPipelineIntervalMilliseconds = false;
            m_UpdatedPipelineMaximumRetryCount = false;

            // The base flags are cleared after this class's three.
            base.ClearUpdate();
        }
        /// <summary>
        /// ファイルに保存する
        /// </summary>
        public override void Save()
        {
            // Only changed keys are set on INIFile, and base.Save is called last, after all of
            // them are in place.
            if (m_UpdatedWriteIntervalMilliseconds)
            {
                INIFile[c_WriteIntervalMilliseconds].SetIntSingleValue(m_WriteIntervalMilliseconds);
            }
            if (m_UpdatedPipelineIntervalMilliseconds)
            {
                INIFile[c_PipelineIntervalMilliseconds].SetIntSingleValue(m_PipelineIntervalMilliseconds);
            }
            if (m_UpdatedPipelineMaximumRetryCount)
            {
                INIFile[c_PipelineMaximumRetryCount].SetIntSingleValue(m_PipelineMaximumRetryCount);
            }

            base.Save();
        }
        /// <summary>
        /// 継続ファイルを削除する
        /// </summary>
        /// <param name="inFilePath">削除するファイルのフルパス</param>
        protected override void RemoveContinueFile(string inFilePath)
        {
            // The continue file is loaded first to learn the key and temp file paths. If it is
            // missing or fails the version check, the constructor throws and nothing is deleted.
            new DownloadContinueFile(inFilePath).Delete();
        }

        #endregion
    }
}
