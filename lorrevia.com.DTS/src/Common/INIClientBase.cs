/*
 * Base for a client settings file. The constructor opens the file named by the derived class in
 * the shared INI folder, resolves its temp folder, reads the common keys with defaults and clears
 * the update flags. Save writes the file and clears the flags again. CleanContinueFile removes
 * continue files left by earlier processes through the derived RemoveContinueFile.
 */
using System;
using System.Diagnostics;
using System.IO;
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.DTS.Common
{
    /// <summary>
    /// クライアント設定ファイルの継承要求クラス
    /// </summary>
    public abstract class INIClientBase
    {
        /// <summary>
        /// INIファイル
        /// </summary>
        protected INIFile INIFile { get; private set; }
        /// <summary>
        /// ファイル名
        /// </summary>
        public abstract string FileName { get; }
        /// <summary>
        /// 作業フォルダ名
        /// </summary>
        public abstract string TempFolderName { get; }
        /// <summary>
        /// 継続ファイルの拡張子
        /// </summary>
        public abstract string ContinueFileExtension { get; }
        /// <summary>
        /// 作業フォルダ (&lt;root&gt;/DTS/Temp/TempFolderName)
        /// </summary>
        public DirectoryInfo TempFolderInfo { get; private set; }

        /// <summary>
        /// 同時実行数の上限
        /// </summary>
        public int MaximumRunCount { get; private set; }
        /// <summary>
        /// 既定の HTTP タイムアウト秒
        /// </summary>
        public int DefaultHttpTimeoutSeconds { get; private set; }
        /// <summary>
        /// 既定のキャッシュサイズ MB
        /// </summary>
        public int Default_DataCacheLengthMB { get; private set; }
        /// <summary>
        /// 既定のネットワーク帯域幅 Mbps
        /// </summary>
        public int Default_NetworkBandwidthMbps { get; private set; }
        /// <summary>
        /// 既定のワーカースレッド数
        /// </summary>
        public int Default_WorkerThreadCount { get; private set; }
        /// <summary>
        /// キャンセル受付時のコメント
        /// </summary>
        public string AcceptCancelComments { get; private set; }
        /// <summary>
        /// DTS ファイル削除の間隔 (分)
        /// </summary>
        public int Remove_DTSFileIntervalMinutes { get; private set; }
        /// <summary>
        /// ログファイル削除の間隔 (時間)
        /// </summary>
        public int Remove_LogFileIntervalHours { get; private set; }
        /// <summary>
        /// ログファイルの保存日数
        /// </summary>
        public int Remove_LogFileKeepLimitDays { get; private set; }
        /// <summary>
        /// 企業一覧の確認間隔 (秒)
        /// </summary>
        public int CheckOwnerIntervalSeconds { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        protected INIClientBase()
        {
            // FileName and TempFolderName, and the overridable Load and ClearUpdate, are all
            // called from this base constructor before any derived constructor body runs, so
            // overrides must not rely on fields the derived constructor sets.
            INIFile = new INIFile(DTSEnvironments.Instance.INIFolderInfo.FullName, FileName, false, false);
            TempFolderInfo = BRGEnvironments.GetSystemFolder("DTS", Path.Combine("Temp", TempFolderName));
            // ClearUpdate runs after Load, so any update flags raised while loading are reset.
            Load();
            ClearUpdate();
        }

        /// <summary>
        /// INIファイルを読込む
        /// </summary>
        protected virtual void Load()
        {
            // Each key falls back to the given default when it is missing from the file.
            MaximumRunCount = INIFile["MaximumRunCount"].GetIntSingleValue(2);
            DefaultHttpTimeoutSeconds = INIFile["DefaultHttpTimeoutSeconds"].GetIntSingleValue(120);
            Default_DataCacheLengthMB = INIFile["Default_DataCacheLengthMB"].GetIntSingleValue(64);
            Default_NetworkBandwidthMbps = INIFile["Default_NetworkBandwidthMbps"].GetIntSingleValue(128);
            Default_WorkerThreadCount = INIFile["Default_WorkerThreadCount"].GetIntSingleValue(4);
            AcceptCancelComments = INIFile["AcceptCancelComments"].GetStringSingleValue("Cancel accepted");
            Remove_DTSFileIntervalMinutes = INIFile["Remove_DTSFileIntervalMinutes"].GetIntSingleValue(60);
            Remove_LogFileIntervalHours = INIFile["Remove_LogFileIntervalHours"].GetIntSingleValue(24);
            Remove_LogFileKeepLimitDays = INIFile["Remove_LogFileKeepLimitDays"].GetIntSingleValue(30);
            CheckOwnerIntervalSeconds = INIFile["CheckOwnerIntervalSeconds"].GetIntSingleValue(600);
        }

        /// <summary>
        /// 更新フラグをすべて解除する (共通の項目は読込専用)
        /// </summary>
        protected virtual void ClearUpdate()
        {
        }

        /// <summary>
        /// ファイルに保存する
        /// </summary>
        public virtual void Save()
        {
            // Flags are cleared only after the save call returns, so a save that throws leaves
            // them set.
            INIFile.Save("DTS");
            ClearUpdate();
        }

        /// <summary>
        /// 継続ファイルを削除する
        /// </summary>
        /// <param name="inFilePath">継続ファイルパス</param>
        protected abstract void RemoveContinueFile(string inFilePath);

        /// <summary>
        /// 作業フォルダに残った継続ファイル (このプロセスの開始前に書かれたもの) をすべて削除する
        /// </summary>
        public void CleanContinueFile()
        {
            // The start time is converted to UTC to compare with LastWriteTimeUtc, so local-time
            // offsets can't misclassify files.
            DateTime processStartTime = Process.GetCurrentProcess().StartTime.ToUniversalTime();
            foreach (FileInfo continueFile in TempFolderInfo.GetFiles("*" + ContinueFileExtension))
            {
                // Files written after this process started are kept, so a run in progress keeps
                // its continue file.
                if (continueFile.LastWriteTimeUtc < processStartTime)
                {
                    RemoveContinueFile(continueFile.FullName);
                }
            }
        }
    }
}
