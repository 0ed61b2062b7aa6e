/*
 * Runs one queued download job at a time for the service. ExecQueue stores the job and a timestamp
 * in fields, then asks the relay API through UCSAPIControl whether the upload may be downloaded.
 * If it may, DownloadControl either starts a new download or restarts an existing one. After a
 * finished download, an optional external command from CommandInfo runs, and its exit code and
 * standard error decide which result message is logged. Restart jobs are always removed from the
 * service's RestartInstanceList; normal jobs are removed from the dataset's status except when an
 * exception escapes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using System.Text;
using System.Threading;

using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Common;
using lorrevia.com.DTS.Download;
using lorrevia.com.DTS.Json;
using lorrevia.com.UCS.Rest;
using System.Net;

namespace DTSDownloadSRV
{
    public class QueueWorker : NTServiceQueueWorker
    {
        /// <summary>
        /// Outcome of the post-download command, chosen by doCheckReturnCode and mapped to message
        /// codes 301, 303 and 302 in doCommand.
        /// </summary>
        private enum CallResult
        {
            OK = 0,                         // 成功
            ErrorOutput = 1,                // 終了コードはOKだがエラー出力していた場合
            ErrorReturnCD = 2,              // 終了コードが成功コード以外だった場合
        }

        /// <summary>
        /// Created once per worker and reused by every job; its retry control wraps each GET call
        /// below.
        /// </summary>
        private UCSAPIControl m_UCSAPIControl;
        /// <summary>
        /// Both this and m_QueueInstance are set at the start of each ExecQueue and read by the
        /// helper methods, so those helpers are only meaningful during an ExecQueue call; m_Now
        /// gives the download file path and the command info the same timestamp.
        /// </summary>
        private UTCDateTime m_Now;
        private QueueInstance m_QueueInstance;

        public QueueWorker(Service1 inService1) : base(inService1)
        {
            // リレーサーバAPI実行共通クラス
            m_UCSAPIControl = new UCSAPIControl(inService1.INIRelayENV, false);
        }

        public override void ExecQueue(NTServiceQueueInstance inNTServiceQueueInstance)
        {
            m_Now = UTCDateTime.NowDateTime;
            m_QueueInstance = (QueueInstance)inNTServiceQueueInstance;

            // 再起動処理
            if (m_QueueInstance.RunMode == RunModeCode.Restart)
            {
                try
                {
                    // 再起動可能行為かチェック
                    if (doCheckInstance() == true)
                    {
                        doWorkerThread_Restart();
                    }
                }
                catch (Exception er)
                {
                    // エラーは無視して即座にタスクから外す
                    m_QueueInstance.WriteErrorMessage(999, m_QueueInstance.GetInstanceInfo(), UserException.GetExceptionMessage(er));
                }
                finally
                {
                    // The lock guards the shared list, and removal runs in finally, so a restart
                    // job leaves the list whether it succeeded, was refused or threw.
                    lock (m_QueueInstance.Service1.RestartInstanceList)
                    {
                        m_QueueInstance.Service1.RestartInstanceList.Remove(m_QueueInstance);
                    }
                }
            }

            // 通常処理
            else
            {
                try
                {
                    // ダウンロード可能行為かチェック
                    if (doCheckInstance() == true)
                    {
                        doWorkerThread_Download();
                    }

                    // ダウンロードできなかったアップロードをステータスから削除
                    // ※doWorkerThread_Download()内で例外発生時のみダウンロード継続する必要があるため、
                    //   RemoveInstance()はfinallyブロックから移動
                    m_QueueInstance.INIDownloadSRV_Setting_Dataset.INIDownloadSRV_Status_Dataset.RemoveInstance(m_QueueInstance.UploadID);
                }
                catch (Exception er)
                {
                    // RemoveInstance above is skipped on this path, so the upload stays in the
                    // status dataset; 999 carries the exception and 130 follows with the job info
                    // alone.
                    m_QueueInstance.WriteErrorMessage(999, m_QueueInstance.GetInstanceInfo(), UserException.GetExceptionMessage(er));
                    m_QueueInstance.WriteErrorMessage(130, m_QueueInstance.GetInstanceInfo());
                }
            }
        }

        // ダウンロード行為が可能かチェック
        private bool doCheckInstance()
        {
            // アップロード情報
            UCSResultInfo resultInfo = m_UCSAPIControl.CallAPI_RetryControl(doGetJsonUploadFromID);
            // Any non-OK status other than a bad request with NE_NO_UPLOAD is raised as the
            // result's exception, which ExecQueue catches and logs.
            if (resultInfo.HttpStatus != HttpStatusCode.OK)
            {
                // APIが存在しなかった場合（またはFDPアップロードが存在しない場合）
                if (resultInfo.HttpStatus == HttpStatusCode.BadRequest)
                {
                    if (resultInfo.BadRequest_ErrorCD == DownloadSRVResult.NE_NO_UPLOAD)
                    {
                        // FDPのアップロードが存在していない場合はキャンセルしたとみなす
                        m_QueueInstance.WriteWarningMessage(112, m_QueueInstance.GetInstanceInfo());
                        return false;
                    }
                }

                throw resultInfo.BRGRestException;
            }

            // アップロード情報をキューにセット
            m_QueueInstance.JsonUpload = JsonUpload.GetObject(resultInfo.Content);

            // ダウンロード不可行為の確認
            if(m_QueueInstance.JsonUpload.AllowDownload == false)
            {
                m_QueueInstance.WriteWarningMessage(111, m_QueueInstance.GetInstanceInfo());
                return false;
            }

            // リスタート処理以外の場合はDL中ファイルのチェックを行う
            if (m_QueueInstance.RunMode != RunModeCode.Restart)
            {
                // The query is narrowed to this upload and this host; any returned record with
                // agent type Download makes the check fail with warning 110.
                resultInfo = m_UCSAPIControl.CallAPI_RetryControl(doGetJsonDownloadFromID);
                if (resultInfo.HttpStatus != HttpStatusCode.OK)
                {
                    throw resultInfo.BRGRestException;
                }

                JsonDownloads inJsonDownloads = JsonDownloads.GetObject(resultInfo.Content);
                foreach (JsonDownload element in inJsonDownloads.Downloads)
                {
                    if (element.DownloadAgentType == DownloadAgentTypeCode.Download)
                    {
                        m_QueueInstance.WriteWarningMessage(110, m_QueueInstance.GetInstanceInfo());
                        return false;
                    }
                }
            }
            
            // Reaching here means the upload exists, allows downloads and, outside Restart, has no
            // Download-type record for this host.
            return true;
        }

        // アップロード情報GETコール
        private UCSResultInfo doGetJsonUploadFromID(UCSRestClient inUCSRestClient)
        {
            // Passed as a delegate to CallAPI_RetryControl, which supplies the client; the path
            // embeds the current job's OwnerID and UploadID.
            string APIPath = "/dtsapi/2017-12-27/Owners/{0}/Uploads/{1}";

            return inUCSRestClient.Get(string.Format(APIPath, m_QueueInstance.OwnerID, m_QueueInstance.UploadID));
        }

        // ダウンロード情報GETコール
        private UCSResultInfo doGetJsonDownloadFromID(UCSRestClient inUCSRestClient)
        {
            // Lists downloads for the owner, narrowed by the UploadID and HostID query parameters.
            string APIPath = "/dtsapi/2017-12-27/Owners/{0}/Downloads";

            // パラメータ（クエリ文字）
            Dictionary<string, string> inParam = new Dictionary<string, string>();
            inParam.Add("UploadID", m_QueueInstance.UploadID);
            inParam.Add("HostID", DTSEnvironments.Instance.HostID);

            return inUCSRestClient.Get(string.Format(APIPath, m_QueueInstance.OwnerID), inParam);
        }
        // 通常処理（処理時間・優先順位を考慮したダウンロードリストの最上位を処理）
        private void doWorkerThread_Download()
        {
            // ダウンロード開始ログ
            m_QueueInstance.WriteInformationMessage(200, m_QueueInstance.GetInstanceInfo());

            // ダウンロードファイルパス作成
            string outFilePath = DTSDownloadFunc.GetDownloadFilePath(m_Now, m_QueueInstance.INIDownloadSRV_Setting_Dataset.OutputFolderPath,
                                                                            m_QueueInstance.INIDownloadSRV_Setting_Dataset.OutputFileName,
                                                                            m_QueueInstance.JsonUpload.FileName);
            // コマンド情報
            CommandInfo commandInfo = m_QueueInstance.INIDownloadSRV_Setting_Dataset.GetCommandInfo(m_Now, outFilePath, m_QueueInstance.JsonUpload.FileName);

            // ダウンロード情報
            using (DownloadControl inDC = new DownloadControl(m_QueueInstance.Service1.INIRelayENV, DownloadAgentTypeCode.Download, m_QueueInstance.OwnerID))
            {
                // Exec_Start receives the same outFilePath and commandInfo built above from m_Now,
                // so the command refers to the file this download writes; the dataset's Rewrite
                // flag is passed along.
                inDC.Exec_Start(m_QueueInstance.INIDownloadSRV_Setting_Dataset.SpecifiedInfo, commandInfo, m_QueueInstance.JsonUpload, outFilePath, m_QueueInstance.INIDownloadSRV_Setting_Dataset.Rewrite);

                // Abort and Cancel each log their comments and return before the command, so no
                // command runs for an incomplete download; the using block still disposes the
                // control.
                if (inDC.Abort == true)
                {
                    m_QueueInstance.WriteErrorMessage(291, m_QueueInstance.GetInstanceInfo(), inDC.AbortComments);
                    return;
                }
                if (inDC.Cancel == true)
                {
                    m_QueueInstance.WriteErrorMessage(292, m_QueueInstance.GetInstanceInfo(), inDC.CancelComments);
                    return;
                }

                // ダウンロード終了ログ
                m_QueueInstance.WriteInformationMessage(290, m_QueueInstance.GetInstanceInfo());

                // コマンド実行
                doCommand(commandInfo);
            }
        }

        // コマンド実行
        private void doCommand(CommandInfo inCommandInfo)
        {
            // コマンドを使用しない（空欄の）場合は、処理しない。
            if (inCommandInfo.UseCommand == false)
            {
                // Returning here logs nothing further, so a dataset without a command ends after
                // message 290.
                return;
            }

            // Every failure inside, including a command that cannot start, is logged as 309 and
            // swallowed. It therefore never reaches ExecQueue's catch, and the normal path still
            // removes the upload from the status dataset.
            try
            {
                // コマンド開始ログ
                m_QueueInstance.WriteInformationMessage(300, doGetCommandInfo(inCommandInfo));
                
                // コマンドの実行
                using (ProcessRedirect inProcessRedirect = new ProcessRedirect(true, true))
                {
                    // The process runs in the directory from GetWorkingDirectoryPath, with the
                    // configured encodings for both redirected streams.
                    inProcessRedirect.StartInfo.WorkingDirectory = inCommandInfo.GetWorkingDirectoryPath();
                    inProcessRedirect.StartInfo.FileName = inCommandInfo.CommandPath;
                    inProcessRedirect.StartInfo.Arguments = inCommandInfo.Arguments;
                    inProcessRedirect.StartInfo.StandardOutputEncoding = inCommandInfo.RedirectEncoding_StandardOutput;
                    inProcessRedirect.StartInfo.StandardErrorEncoding = inCommandInfo.RedirectEncoding_StandardError;

                    inProcessRedirect.Start();

                    // Whatever the outcome, the exit code, the command description from
                    // doGetCommandInfo and the captured output from doGetRedirect are logged
                    // together.
                    CallResult callResult = doCheckReturnCode(inCommandInfo, inProcessRedirect);

                    // 正常終了
                    if (callResult == CallResult.OK)
                    {
                        m_QueueInstance.WriteInformationMessage(301, inProcessRedirect.ExitCode.ToString(), doGetCommandInfo(inCommandInfo), doGetRedirect(inProcessRedirect));
                    }

                    // 終了コードが0以外異常終了
                    else if (callResult == CallResult.ErrorReturnCD)
                    {
                        m_QueueInstance.WriteErrorMessage(302, inProcessRedirect.ExitCode.ToString(), doGetCommandInfo(inCommandInfo), doGetRedirect(inProcessRedirect));
                    }

                    // 終了コードはOKだがエラー出力していた場合
                    else
                    {
                        m_QueueInstance.WriteErrorMessage(303, inProcessRedirect.ExitCode.ToString(), doGetCommandInfo(inCommandInfo), doGetRedirect(inProcessRedirect));
                    }
                }
            }
            catch (Exception er)
            {
                // その他異常
                m_QueueInstance.WriteErrorMessage(309, doGetCommandInfo(inCommandInfo), UserException.GetExceptionMessage(er));
            }
        }

        // コマンド戻り値のチェック
        private CallResult doCheckReturnCode(CommandInfo inCommandInfo, ProcessRedirect inProcessRedirect)
        {
            // 標準エラー出力の内容でチェックする(終了コードが許可されている場合).
            if (inCommandInfo.CheckStandardErrorOutput && !string.IsNullOrEmpty(inProcessRedirect.StandardErrorMessage)
                && (inCommandInfo.AcceptReturnCDs.Length == 0 || inCommandInfo.AcceptReturnCDs.Contains(inProcessRedirect.ExitCode)))
            {
                // Standard error decides only when the exit code is accepted. With AcceptReturnCDs
                // {0}, exit 0 and non-empty standard error give ErrorOutput, while exit 1 with
                // standard error skips this branch and ends as ErrorReturnCD below.
                return CallResult.ErrorOutput;
            }

            // An empty accept list means any exit code counts as success, both here and in the
            // standard error test above.
            if (inCommandInfo.AcceptReturnCDs.Length == 0)
            {
                return CallResult.OK;
            }

            foreach (int acceptCode in inCommandInfo.AcceptReturnCDs)
            {
                if (inProcessRedirect.ExitCode == acceptCode)
                {
                    return CallResult.OK;
                }
            }

            // Reached only with a non-empty list that does not contain ExitCode.
            return CallResult.ErrorReturnCD;
        }

        // コマンド情報
        private string doGetCommandInfo(CommandInfo inCommandInfo)
        {
            // Text appended to command messages: the instance info, followed by the labelled
            // command path, arguments, working directory and accepted codes.
            StringBuilder builder = new StringBuilder();

            builder.Append(m_QueueInstance.GetInstanceInfo() + Environment.NewLine);
            builder.Append("【CommandPath】" + Environment.NewLine);
            builder.Append(inCommandInfo.CommandPath + Environment.NewLine);
            builder.Append("【Arguments】" + Environment.NewLine);
            builder.Append(inCommandInfo.Arguments + Environment.NewLine);
            builder.Append("【WorkingDirectory】" + Environment.NewLine);
            builder.Append(inCommandInfo.WorkingDirectoryPath + Environment.NewLine);
            builder.Append("【AcceptReturnCDs】" + Environment.NewLine);
            builder.Append(inCommandInfo.AcceptReturnCDString + Environment.NewLine);

            return builder.ToString();
        }

        // コマンドリダイレクト
        private string doGetRedirect(ProcessRedirect inProcessRedirect)
        {
            StringBuilder builder = new StringBuilder();

            // Each stream section is added only when it has text, so a command with no output
            // yields an empty string.
            if (!string.IsNullOrEmpty(inProcessRedirect.StandardOutputMessage))
            {
                builder.Append("【Standard Output】" + Environment.NewLine);
                builder.Append(inProcessRedirect.StandardOutputMessage + Environment.NewLine);
            }
            if (!string.IsNullOrEmpty(inProcessRedirect.StandardErrorMessage))
            {
                builder.Append("【Standard Error】" + Environment.NewLine);
                builder.Append(inProcessRedirect.StandardErrorMessage + Environment.NewLine);
            }
            return builder.ToString();
        }

        // 指定ダウンロード処理
        private void doWorkerThread_Restart()
        {
            // ダウンロード開始ログ
            m_QueueInstance.WriteInformationMessage(201, m_QueueInstance.GetInstanceInfo());

            // ダウンロード情報
            using (DownloadControl inDC = new DownloadControl(m_QueueInstance.Service1.INIRelayENV, DownloadAgentTypeCode.Download, m_QueueInstance.OwnerID))
            {
                // Restart jobs carry no settings dataset, so the command comes from the download's
                // DownloadContinueFile rather than from settings; the JsonUpload passed here was
                // filled by doCheckInstance.
                inDC.Exec_Restart(m_QueueInstance.JsonUpload, m_QueueInstance.JsonDownload);

                // Same abort and cancel handling as a new download: log 291 or 292 and skip the
                // command.
                if (inDC.Abort == true)
                {
                    m_QueueInstance.WriteErrorMessage(291, m_QueueInstance.GetInstanceInfo(), inDC.AbortComments);
                    return;
                }
                if (inDC.Cancel == true)
                {
                    m_QueueInstance.WriteErrorMessage(292, m_QueueInstance.GetInstanceInfo(), inDC.CancelComments);
                    return;
                }

                // ダウンロード終了ログ
                m_QueueInstance.WriteInformationMessage(290, m_QueueInstance.GetInstanceInfo());

                // コマンド実行
                doCommand(inDC.DownloadContinueFile.CommandInfo);
            }
        }
    }
}
