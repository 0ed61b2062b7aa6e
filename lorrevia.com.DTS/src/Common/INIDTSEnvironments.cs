/*
 * Holds the process-wide UCS-API and bandwidth settings read from DTSEnvironments.ini in the
 * folder given by DTSEnvironments.Instance. A single instance is created lazily through
 * INIInstance, and its constructor loads every key with a default, so a missing key still yields a
 * usable value. Each setting pairs a key name, a cached value and an update flag. Setters change
 * the cache and raise the flag, and Save writes back only flagged keys before saving the file and
 * lowering all flags. A change made through a setter is seen by every caller of INIInstance at
 * once, even before Save.
 */
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.DTS.Common
{
    /// <summary>
    /// DTS環境設定ファイル管理クラス
    /// </summary>
    public class INIDTSEnvironments
    {
        /// <summary>
        /// ファイル名
        /// </summary>
        public const string c_FileName = "DTSEnvironments.ini";

        /// <summary>
        /// Wait文字列
        /// </summary>
        private const string c_WaitMutexString = "lorrevia.com.DTS.Common.INIDTSEnvironments";

        /// <summary>
        /// DTS環境設定ファイル管理
        /// </summary>
        private static INIDTSEnvironments s_INIDTSEnvironments = null;

        /// <summary>
        /// INIファイル
        /// </summary>
        private INIFile m_INIFile;
        /// <summary>
        /// DTS環境設定ファイル管理オブジェクト
        /// </summary>
        public static INIDTSEnvironments INIInstance
        {
            get
            {
                // Double-checked creation. The first check skips the mutex once the instance
                // exists, and the second check inside the WaitMutex block stops two callers that
                // both saw null from each building an instance.
                if (s_INIDTSEnvironments == null)
                {
                    using (new WaitMutex(c_WaitMutexString))
                    {
                        if (s_INIDTSEnvironments == null)
                        {
                            s_INIDTSEnvironments = new INIDTSEnvironments();
                        }
                    }
                }
                return s_INIDTSEnvironments;
            }
        }

        /// <summary>
        /// UCS-API HTTPタイムアウト(ミリ秒)
        /// </summary>
        private const string c_API_HttpTimeoutMilliseconds = "API_HttpTimeoutMilliseconds";
        /// <summary>
        /// UCS-API HTTPタイムアウト(ミリ秒)
        /// </summary>
        private int m_API_HttpTimeoutMilliseconds;
        /// <summary>
        /// UCS-API HTTPタイムアウト(ミリ秒)
        /// </summary>
        public int API_HttpTimeoutMilliseconds
        {
            get { return m_API_HttpTimeoutMilliseconds; }
            set
            {
                // Assigning the current value is ignored, so only a real change raises the flag.
                // Changing a value and later setting it back to the loaded one still leaves the
                // flag raised, and Save then writes that key.
                if (m_API_HttpTimeoutMilliseconds == value)
                {
                    return;
                }
                m_API_HttpTimeoutMilliseconds = value;
                m_UpdatedAPI_HttpTimeoutMilliseconds = true;
            }
        }
        /// <summary>
        /// UCS-API HTTPタイムアウト(ミリ秒)の更新フラグ
        /// </summary>
        private bool m_UpdatedAPI_HttpTimeoutMilliseconds;

        /// <summary>
        /// API エラー時の最大リトライ回数
        /// </summary>
        private const string c_API_MaximumRetry = "API_MaximumRetry";
        /// <summary>
        /// API エラー時の最大リトライ回数
        /// </summary>
        private int m_API_MaximumRetry;
        /// <summary>
        /// API エラー時の最大リトライ回数
        /// </summary>
        public int API_MaximumRetry
        {
            get { return m_API_MaximumRetry; }
            set
            {
                if (m_API_MaximumRetry == value)
                {
                    return;
                }
                m_API_MaximumRetry = value;
                m_UpdatedAPI_MaximumRetry = true;
            }
        }
        /// <summary>
        /// API エラー時の最大リトライ回数の更新フラグ
        /// </summary>
        private bool m_UpdatedAPI_MaximumRetry;

        /// <summary>
        /// API エラー時のリトライ遅延(ミリ秒)
        /// </summary>
        private const string c_API_RetryIntervalMilliseconds = "API_RetryIntervalMilliseconds";
        /// <summary>
        /// API エラー時のリトライ遅延(ミリ秒)
        /// </summary>
        private int m_API_RetryIntervalMilliseconds;
        /// <summary>
        /// API エラー時のリトライ遅延(ミリ秒)
        /// </summary>
        public int API_RetryIntervalMilliseconds
        {
            get { return m_API_RetryIntervalMilliseconds; }
            set
            {
                if (m_API_RetryIntervalMilliseconds == value)
                {
                    return;
                }
                m_API_RetryIntervalMilliseconds = value;
                m_UpdatedAPI_RetryIntervalMilliseconds = true;
            }
        }
        /// <summary>
        /// API エラー時のリトライ遅延(ミリ秒)の更新フラグ
        /// </summary>
        private bool m_UpdatedAPI_RetryIntervalMilliseconds;

        /// <summary>
        /// 最大ネットワーク帯域幅 Mbps
        /// </summary>
        private const string c_MaximumNetworkBandwidthMbps = "MaximumNetworkBandwidthMbps";
        /// <summary>
        /// 最大ネットワーク帯域幅 Mbps
        /// </summary>
        private int m_MaximumNetworkBandwidthMbps;
        /// <summary>
        /// 最大ネットワーク帯域幅 Mbps
        /// </summary>
        public int MaximumNetworkBandwidthMbps
        {
            get { return m_MaximumNetworkBandwidthMbps; }
            set
            {
                if (m_MaximumNetworkBandwidthMbps == value)
                {
                    return;
                }
                m_MaximumNetworkBandwidthMbps = value;
                m_UpdatedMaximumNetworkBandwidthMbps = true;
            }
        }
        /// <summary>
        /// 最大ネットワーク帯域幅 Mbpsの更新フラグ
        /// </summary>
        private bool m_UpdatedMaximumNetworkBandwidthMbps;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        private INIDTSEnvironments()
        {
            m_INIFile = new INIFile(DTSEnvironments.Instance.INIFolderInfo.FullName, c_FileName, false, false);
            doLoad();
        }
        /// <summary>
        /// INIファイルを読込む
        /// </summary>
        private void doLoad()
        {
            // Defaults apply when a key is absent: a 120000 ms timeout, 24 retries, 500 ms between
            // retries and 1024 Mbps.
            m_API_HttpTimeoutMilliseconds = m_INIFile[c_API_HttpTimeoutMilliseconds].GetIntSingleValue(120000);
            m_API_MaximumRetry = m_INIFile[c_API_MaximumRetry].GetIntSingleValue(24);
            m_API_RetryIntervalMilliseconds = m_INIFile[c_API_RetryIntervalMilliseconds].GetIntSingleValue(500);
            m_MaximumNetworkBandwidthMbps = m_INIFile[c_MaximumNetworkBandwidthMbps].GetIntSingleValue(1024);

            // Load writes the private fields directly and bypasses the setters. The flags are
            // still cleared here, so a freshly loaded instance has nothing to write.
            doClearUpdate();
        }
        /// <summary>
        /// 更新フラグをすべて解除する
        /// </summary>
        private void doClearUpdate()
        {
            m_UpdatedAPI_HttpTimeoutMilliseconds = false;
            m_UpdatedAPI_MaximumRetry = false;
            m_UpdatedAPI_RetryIntervalMilliseconds = false;
            m_UpdatedMaximumNetworkBandwidthMbps = false;
        }
        /// <summary>
        /// ファイルに保存する
        /// </summary>
        public void Save()
        {
            // Only flagged keys are set on the INI object, so keys never changed through the
            // setters keep whatever text the file already held.
            if (m_UpdatedAPI_HttpTimeoutMilliseconds)
            {
                m_INIFile[c_API_HttpTimeoutMilliseconds].SetIntSingleValue(m_API_HttpTimeoutMilliseconds);
            }
            if (m_UpdatedAPI_MaximumRetry)
            {
                m_INIFile[c_API_MaximumRetry].SetIntSingleValue(m_API_MaximumRetry);
            }
            if (m_UpdatedAPI_RetryIntervalMilliseconds)
            {
                m_INIFile[c_API_RetryIntervalMilliseconds].SetIntSingleValue(m_API_RetryIntervalMilliseconds);
            }
            if (m_UpdatedMaximumNetworkBandwidthMbps)
            {
                m_INIFile[c_MaximumNetworkBandwidthMbps].SetIntSingleValue(m_MaximumNetworkBandwidthMbps);
            }

            // The file is saved with the "DTS" argument after all flagged keys are set. The flags
            // are cleared only after Save returns, so if Save throws they stay raised and a later
            // Save tries those keys again.
            m_INIFile.Save("DTS");

            doClearUpdate();
        }
    }
}
