/*
 * Runs one download job for an owner against the DTS REST API, from registering or resuming it on
 * the server to reporting how it ended. Exec_Start and Exec_Restart each fetch a key file
 * description and storage access details, prepare the continue file used for resuming, and then
 * call doExec. doExec downloads the key file to KeyFilePath, reads it back to fill the temp file
 * with the data, and moves the temp file to the output path. Each end is reported through one
 * Agent call (Complete, Abort or AcceptCancel), and the continue file is saved before an abort or
 * cancel is reported.
 */
using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Common;
using lorrevia.com.DTS.Json;
using lorrevia.com.UCS.Relay.Common;
using lorrevia.com.UCS.Rest;
using System;
using System.IO;

namespace lorrevia.com.DTS.Download
{
    public class DownloadControl : ClientControlBase
    {
        /// <summary>
        /// Fixed name given to the wait semaphore; every instance passes the same string.
        /// </summary>
        private const string c_WaitSemaphoreString = "lorrevia.com.DTS.Download.DownloadControl";

        public TransportInfo TransportInfo { get; private set; } = null;

        public UCSAPIControl UCSAPIControl { get; private set; } = null;

        private WaitSemaphore m_WaitSemaphore = null;

        public DownloadAgentTypeCode DownloadAgentType { get; private set; }

        public string OwnerID { get; private set; }
        public string DatasetID { get; private set; }
        public string UploadID { get; private set; }
        public bool AllowPipelineDownload { get; private set; }

        public bool Rewrite { get; private set; }
        public string WriteFilePath { get; private set; }

        public bool RestartMode { get; private set; }

        public string DownloadID { get; private set; }

        /// <summary>
        /// Reader over the downloaded key file, set only in the data phase of doExec;
        /// DownloadQueueControl_Data disposes it in its EndQueue and release step.
        /// </summary>
        public KeyFileReader KeyFileReader { get; private set; }

        /// <summary>
        /// Key file description from the Start or Restart response; its records drive the key file
        /// phase, and its header's UploadLength is part of the progress maximum.
        /// </summary>
        public KeyFile KeyFile2nd { get; private set; }
        /// <summary>
        /// Local path the key file is downloaded to: a new file in the temp folder on start, the
        /// path stored in the continue file on restart.
        /// </summary>
        public string KeyFilePath { get; private set; }

        /// <summary>
        /// Stays null until Exec_Start or Exec_Restart builds it.
        /// </summary>
        public DownloadContinueFile DownloadContinueFile { get; private set; } = null;

        /// <summary>
        /// Persists the resume state; does nothing while no continue file exists, which is the case
        /// when the Restart call itself is rejected.
        /// </summary>
        public void SaveContinueFile()
        {
            if (this.DownloadContinueFile == null) { return; }
            this.DownloadContinueFile.Save();
        }

        /// <summary>
        /// Length of the data to download, taken from the upload's UploadLength.
        /// </summary>
        public long DownloadLength { get; private set; }

        public StorageAccessInfo StorageAccessInfo { get; private set; }

        public override string MethodName { get { return nameof(DownloadControl); } }

        /// <summary>
        /// Rejects a configured MaximumRunCount below 1 before creating the wait semaphore with
        /// that count; the registered release step disposes the API control and the semaphore.
        /// </summary>
        public DownloadControl(INIRelayENV inINIRelayENV, DownloadAgentTypeCode inDownloadAgentType, string inOwnerID)
        {
            AddRelease(doRelease);

            this.DownloadAgentType = inDownloadAgentType;
            this.OwnerID = inOwnerID;
            this.UCSAPIControl = new UCSAPIControl(inINIRelayENV);
            if (INIDownload.INIInstance.MaximumRunCount < 1) { throw new UserException("Download_MaximumRunCount Error in " + INIDownload.INIInstance.FileName); }
            m_WaitSemaphore = new WaitSemaphore(c_WaitSemaphoreString, INIDownload.INIInstance.MaximumRunCount);
        }
        private void doRelease()
        {
            if (UCSAPIControl != null)
            {
                UCSAPIControl.Dispose();
                UCSAPIControl = null;
            }
            if (m_WaitSemaphore != null)
            {
                m_WaitSemaphore.Dispose();
                m_WaitSemaphore = null;
            }
        }

        /// <summary>
        /// Rewrite and WriteFilePath are stored here and then copied into the new continue file,
        /// which is where doExec reads them from.
        /// </summary>
        public void Exec_Start(SpecifiedInfo inSpecifiedInfo, CommandInfo inCommandInfo, JsonUpload inJsonUpload, string inWriteFilePath, bool inRewrite)
        {
            this.Rewrite = inRewrite;
            this.WriteFilePath = inWriteFilePath;
            doExec_Start(inSpecifiedInfo, inCommandInfo, inJsonUpload);
        }
        /// <summary>
        /// The Start call runs outside the try, so its failures reach the caller without an abort
        /// being reported; after it, failures while Running is still true become an abort, and
        /// later ones are only logged.
        /// </summary>
        private void doExec_Start(SpecifiedInfo inSpecifiedInfo, CommandInfo inCommandInfo, JsonUpload inJsonUpload)
        {
            this.DatasetID = inJsonUpload.DatasetID;
            this.UploadID = inJsonUpload.UploadID;
            this.TransportInfo = new TransportInfo_Download(INIDownload.INIInstance, inSpecifiedInfo, inJsonUpload.PieceLength);
            // Unique key file name per start: OwnerID "A1" gives A1_<guid>.keyfile in the
            // configured temp folder.
            this.KeyFilePath = Path.Combine(INIDownload.INIInstance.TempFolderInfo.FullName, this.OwnerID + "_" + GUID.GetGUID() + ".keyfile");

            // DownloadID is set before the continue file is built and saved, and a restart later
            // finds that file by OwnerID and DownloadID.
            JsonDownload_Start_Result JsonDownload_Start_Result = JsonDownload_Start_Result.GetObject(UCSAPIControl.CallAPI_RetryControl(doAPI_Start).Content);
            this.DownloadID = JsonDownload_Start_Result.DownloadID;

            try
            {
                this.DownloadContinueFile = new DownloadContinueFile(this, this.KeyFilePath, inSpecifiedInfo, inCommandInfo, this.WriteFilePath, this.Rewrite);
                // Saved at once, before any transfer, so an interrupted run leaves resume state
                // behind.
                this.SaveContinueFile();

                this.DownloadLength = inJsonUpload.UploadLength;
                this.KeyFile2nd = new KeyFile(JsonDownload_Start_Result.KeyFileString);
                this.AllowPipelineDownload = JsonDownload_Start_Result.AllowPipelineDownload;
                this.StorageAccessInfo = new StorageAccessInfo(JsonDownload_Start_Result);
                // The storage's server-side encoding flag is copied into the key file header
                // before the queue controls use it.
                this.KeyFile2nd.KeyHead.ServerSideEncode = this.StorageAccessInfo.ServerSideEncoding;
                // Progress runs on a tenfold scale of data plus key file bytes: 1,000 data bytes
                // and a 200-byte key file give a maximum of 12,000. LoadQueueFragment credits a
                // piece's PieceLength once when it is queued, or ten times when it is skipped as
                // already written.
                this.ProgressMaximumLength = this.DownloadLength + this.KeyFile2nd.KeyHead.UploadLength;
                this.ProgressMaximumLength *= 10L;

                // RestartMode false makes each queue control create its output file from scratch.
                this.RestartMode = false;
                doExec(nameof(Exec_Start));
            }
            catch (UserException ex)
            {
                // Running still true means the job has not completed, so the failure is recorded
                // as an abort, the resume state saved and the server told; once doExec has cleared
                // Running after Complete, errors such as a failed continue file delete are only
                // logged.
                if (this.Running)
                {
                    this.SetAbort(ex.Message);
                    WriteErrorMessage(nameof(Exec_Start), 9997, "Download Error", ex.Message);
                    this.SaveContinueFile();
                    this.UCSAPIControl.CallAPI_RetryControl(this.API_Abort);
                }
                else
                {
                    WriteErrorMessage(nameof(Exec_Start), 9997, "After Download Error", ex.Message);
                }
            }
            catch (Exception ex)
            {
                // Same split as above for any other exception, logging the full exception.
                if (Running)
                {
                    this.SetAbort(ex.Message);
                    WriteErrorExceptionMessage(nameof(Exec_Start), string.Empty, ex);
                    this.SaveContinueFile();
                    this.UCSAPIControl.CallAPI_RetryControl(this.API_Abort);
                }
                else
                {
                    WriteErrorExceptionMessage(nameof(Exec_Start), "After Download Error", ex);
                }
            }
        }

        /// <summary>
        /// Registers a new download of UploadID for this host and agent type; doExec_Start reads
        /// the response.
        /// </summary>
        private UCSResultInfo doAPI_Start(UCSRestClient inUCSRestClient)
        {
            JsonDownload_Start JsonDownload_Start = new JsonDownload_Start();

            JsonDownload_Start.UploadID = UploadID;
            JsonDownload_Start.DownloadAgentType = DownloadAgentType;
            JsonDownload_Start.HostID = DTSEnvironments.Instance.HostID;
            JsonDownload_Start.HostName = BRGEnvironments.ComputerName;
            return inUCSRestClient.Post(string.Format("/dtsapi/2017-12-27/Owners/{0}/Downloads/", OwnerID), JsonDownload_Start);
        }

        /// <summary>
        /// Resumes a download already registered under inJsonDownload's DownloadID, reusing the
        /// continue file and partial files of the earlier run; output path, rewrite flag, key file
        /// path and specified info all come from that continue file.
        /// </summary>
        public void Exec_Restart(JsonUpload inJsonUpload, JsonDownload inJsonDownload)
        {
            this.DatasetID = inJsonDownload.DatasetID;
            this.UploadID = inJsonDownload.UploadID;
            this.DownloadID = inJsonDownload.DownloadID;

            UCSResultInfo UCSResultInfo;
            try
            {
                // A Bad Request from the Restart call ends the job as an abort without throwing;
                // the continue file is not loaded yet, so nothing is saved unless this instance
                // already had one. Other failures propagate to the caller.
                UCSResultInfo = UCSAPIControl.CallAPI_RetryControl(doAPI_Restart);
            }
            catch (UCSAPIControlBadRequest ex)
            {
                this.SetAbort(ex.Message);
                this.SaveContinueFile();
                this.UCSAPIControl.CallAPI_RetryControl(this.API_Abort);
                return;
            }
            catch
            {
                throw;
            }
            JsonDownload_Restart_Result JsonDownload_Restart_Result = JsonDownload_Restart_Result.GetObject(UCSResultInfo.Content);

            try
            {
                // Loaded and checked against the partial files first, so a mismatch ends as an
                // abort through the catch below.
                this.DownloadContinueFile = doGetRestartContinueFile();
                this.SaveContinueFile();

                this.DownloadLength = inJsonUpload.UploadLength;
                this.KeyFilePath = this.DownloadContinueFile.KeyFilePath;
                this.TransportInfo = new TransportInfo_Download(INIDownload.INIInstance, this.DownloadContinueFile.SpecifiedInfo, inJsonUpload.PieceLength);
                this.KeyFile2nd = new KeyFile(JsonDownload_Restart_Result.KeyFileString);
                this.AllowPipelineDownload = JsonDownload_Restart_Result.AllowPipelineDownload;
                this.StorageAccessInfo = new StorageAccessInfo(JsonDownload_Restart_Result);
                this.KeyFile2nd.KeyHead.ServerSideEncode = this.StorageAccessInfo.ServerSideEncoding;
                this.ProgressMaximumLength = this.DownloadLength + this.KeyFile2nd.KeyHead.UploadLength;
                this.ProgressMaximumLength *= 10L;

                // RestartMode true makes the queue controls append to existing partial files
                // instead of recreating them.
                this.RestartMode = true;
                doExec(nameof(Exec_Restart));
            }
            catch (UserException ex)
            {
                // Same abort-or-log split as in doExec_Start.
                if (Running)
                {
                    this.SetAbort(ex.Message);
                    WriteErrorMessage(nameof(Exec_Restart), 9997, "Download Error", ex.Message);
                    this.SaveContinueFile();
                    this.UCSAPIControl.CallAPI_RetryControl(this.API_Abort);
                }
                else
                {
                    WriteErrorMessage(nameof(Exec_Restart), 9997, "After Download Error", ex.Message);
                }
            }
            catch (Exception ex)
            {
                if (Running)
                {
                    this.SetAbort(ex.Message);
                    WriteErrorExceptionMessage(nameof(Exec_Restart), string.Empty, ex);
                    this.SaveContinueFile();
                    this.UCSAPIControl.CallAPI_RetryControl(this.API_Abort);
                }
                else
                {
                    WriteErrorExceptionMessage(nameof(Exec_Restart), "After Download Error", ex);
                }
            }
        }

        /// <summary>
        /// Asks the server to resume DownloadID on this host; the response carries a fresh key file
        /// string and storage access details.
        /// </summary>
        private UCSResultInfo doAPI_Restart(UCSRestClient inUCSRestClient)
        {
            JsonDownload_Restart JsonDownload_Restart = new JsonDownload_Restart();
            JsonDownload_Restart.HostID = DTSEnvironments.Instance.HostID;
            JsonDownload_Restart.HostName = BRGEnvironments.ComputerName;
            return inUCSRestClient.Post(string.Format("/dtsapi/2017-12-27/Owners/{0}/Downloads/{1}", OwnerID, DownloadID), JsonDownload_Restart);
        }

        /// <summary>
        /// Finds the continue file by OwnerID and DownloadID and checks the partial files on disk
        /// against its WriteLength, which these checks treat as key file bytes followed by temp
        /// file bytes.
        /// </summary>
        private DownloadContinueFile doGetRestartContinueFile()
        {
            string ContinueFilePath = DownloadContinueFile.GetContinueFilePath(OwnerID, DownloadID);
            if (!File.Exists(ContinueFilePath)) { throw new UserException("ContinueFile Not Found : " + ContinueFilePath); }
            DownloadContinueFile ContinueFile = new DownloadContinueFile(ContinueFilePath);

            System.IO.FileInfo FileInfo_KeyFile = new FileInfo(ContinueFile.KeyFilePath);
            FileInfo FileInfo_TempFile = new FileInfo(ContinueFile.TempFilePath);
            // Nothing written yet: a non-empty key file or any temp file means the disk state does
            // not match.
            if (ContinueFile.WriteLength == 0L)
            {
                if (FileInfo_KeyFile.Exists && FileInfo_KeyFile.Length != 0L) { throw new UserException("KeyFile Found : " + FileInfo_KeyFile.FullName); }
                if (FileInfo_TempFile.Exists) { throw new UserException("TempFile Found : " + FileInfo_TempFile.FullName); }
            }
            else
            {
                if (!FileInfo_KeyFile.Exists) { throw new UserException("KeyFile Not Found : " + FileInfo_KeyFile.FullName); }
                // Key file shorter than WriteLength means the rest is in the temp file:
                // WriteLength 1,000 with a 300-byte key file requires a temp file of exactly 700
                // bytes.
                if (FileInfo_KeyFile.Length < ContinueFile.WriteLength)
                {
                    if (!FileInfo_TempFile.Exists) { throw new UserException("TempFile Not Found : " + FileInfo_TempFile.FullName); }
                    long NeedTempFileLength = ContinueFile.WriteLength - FileInfo_KeyFile.Length;                    
                    if (FileInfo_TempFile.Length != NeedTempFileLength) { throw new UserException("TempFile Length Unmatch : " + FileInfo_TempFile.FullName + "/ContinueFile:" + NeedTempFileLength.ToString("#,##0") + "/CurrentLengh:" + FileInfo_TempFile.Length.ToString("#,##0")); }
                }
                else
                {
                    // The key file holds at least WriteLength bytes, so the temp file must be
                    // absent or empty.
                    if (FileInfo_TempFile.Exists && FileInfo_TempFile.Length != 0L) { throw new UserException("TempFile Found : " + FileInfo_TempFile.FullName); }
                }
            }

            return ContinueFile;
        }

        /// <summary>
        /// Runs the two transfer phases in order and finishes the job; an abort or cancel in either
        /// phase saves the continue file, reports to the server and returns without throwing.
        /// </summary>
        private void doExec(string inParentThreadName)
        {
            // Checked up front so a forbidden overwrite fails before any transfer; a missing
            // output folder is created.
            FileInfo FileInfo_WriteFile = new FileInfo(this.DownloadContinueFile.WriteFilePath);
            if (FileInfo_WriteFile.Exists)
            {
                if (!this.DownloadContinueFile.Rewrite) { throw new UserException("Output File Found(Not Allow Rewrite)"); }
            }
            else
            {
                if (!FileInfo_WriteFile.Directory.Exists) { FileInfo_WriteFile.Directory.Create(); }
            }
            
            if (this.ProgressStart != null) { this.ProgressStart(); }

            {
                string MethodName = inParentThreadName + "/KeyFile";
                WriteInformationMessage(MethodName, 7100);

                // Phase one writes the key file to KeyFilePath from KeyFile2nd's records; the
                // using block disposes this control before the key file is opened for reading
                // below.
                using (DownloadQueueControl_KeyFile DownloadQueueControl = new DownloadQueueControl_KeyFile(this, this.KeyFile2nd, this.KeyFilePath))
                {
                    DownloadQueueControl.Exec(MethodName);
                    // Abort is checked before Cancel; SetAbort runs before the Abort call because
                    // API_Abort sends AbortComments.
                    if (DownloadQueueControl.Abort)
                    {
                        this.SaveContinueFile();
                        this.SetAbort(DownloadQueueControl.AbortComments);
                        this.UCSAPIControl.CallAPI_RetryControl(this.API_Abort);
                        WriteWarningMessage(MethodName, 7000);
                        return;
                    }
                    if (DownloadQueueControl.Cancel)
                    {
                        this.SaveContinueFile();
                        this.SetCancel(DownloadQueueControl.CancelComments);
                        this.UCSAPIControl.CallAPI_RetryControl(this.API_AcceptCancel);
                        WriteWarningMessage(MethodName, 7010);
                        return;
                    }
                }
                
                WriteInformationMessage(MethodName, 7110);
            }

            {
                string MethodName = inParentThreadName + "/Data";
                WriteInformationMessage(MethodName, 7200);

                // Phase two reads back the just-written key file; this reader carries its own
                // header, so the server-side encoding flag is set on it again.
                this.KeyFileReader = new KeyFileReader(this.KeyFilePath);
                this.KeyFileReader.KeyHead.ServerSideEncode = this.StorageAccessInfo.ServerSideEncoding;
                using (DownloadQueueControl_Data DownloadQueueControl = new DownloadQueueControl_Data(this, this.KeyFileReader, this.DownloadContinueFile.TempFilePath))
                {
                    DownloadQueueControl.Exec(MethodName);
                    if (DownloadQueueControl.Abort)
                    {
                        this.SaveContinueFile();
                        this.SetAbort(DownloadQueueControl.AbortComments);
                        this.UCSAPIControl.CallAPI_RetryControl(this.API_Abort);
                        WriteWarningMessage(MethodName, 7020);
                        return;
                    }
                    if (DownloadQueueControl.Cancel)
                    {
                        this.SaveContinueFile();
                        this.SetCancel(DownloadQueueControl.CancelComments);
                        this.UCSAPIControl.CallAPI_RetryControl(this.API_AcceptCancel);
                        WriteWarningMessage(MethodName, 7030);
                        return;
                    }
                }

                WriteInformationMessage(MethodName, 7210);

                // Checked again because the output file may have appeared during the transfer;
                // File.Move does not overwrite, so an allowed rewrite deletes the old file first.
                if (File.Exists(this.DownloadContinueFile.WriteFilePath))
                {
                    if (!this.DownloadContinueFile.Rewrite) { throw new UserException("Output File Found(Not Allowed Rewrite)"); }
                    WriteInformationMessage(MethodName, 7230);
                    File.Delete(this.DownloadContinueFile.WriteFilePath);
                }
                File.Move(this.DownloadContinueFile.TempFilePath, this.DownloadContinueFile.WriteFilePath); 

                // Completion is reported before Running is cleared, so a failure in this call is
                // still handled as an abort by the callers' catch blocks.
                this.UCSAPIControl.CallAPI_RetryControl(this.API_Complete);
                this.Running = false;
                this.DownloadContinueFile.Delete();
            }
        }

        /// <summary>
        /// All three Agent calls share one endpoint and differ in Action; Complete sends only the
        /// host.
        /// </summary>
        public UCSResultInfo API_Complete(UCSRestClient inUCSRestClient)
        {
            JsonDownload_AgentAction JsonDownload_AgentAction = new JsonDownload_AgentAction();

            JsonDownload_AgentAction.Action = DownloadAgentActionCode.Complete;
            JsonDownload_AgentAction.HostID = DTSEnvironments.Instance.HostID;

            return inUCSRestClient.Put(string.Format("/dtsapi/2017-12-27/Owners/{0}/Downloads/{1}/Agent", OwnerID, DownloadID), JsonDownload_AgentAction);
        }
        /// <summary>
        /// Sends AbortComments, so SetAbort must have run first.
        /// </summary>
        public UCSResultInfo API_Abort(UCSRestClient inUCSRestClient)
        {
            JsonDownload_AgentAction JsonDownload_AgentAction = new JsonDownload_AgentAction();

            JsonDownload_AgentAction.Action = DownloadAgentActionCode.Abort;
            JsonDownload_AgentAction.HostID = DTSEnvironments.Instance.HostID;
            JsonDownload_AgentAction.Comments = this.AbortComments;

            return inUCSRestClient.Put(string.Format("/dtsapi/2017-12-27/Owners/{0}/Downloads/{1}/Agent", OwnerID, DownloadID), JsonDownload_AgentAction);
        }
        /// <summary>
        /// Comments come from the configured AcceptCancelComments.
        /// </summary>
        public UCSResultInfo API_AcceptCancel(UCSRestClient inUCSRestClient)
        {
            JsonDownload_AgentAction JsonDownload_AgentAction = new JsonDownload_AgentAction();

            JsonDownload_AgentAction.Action = DownloadAgentActionCode.AcceptCancel;
            JsonDownload_AgentAction.HostID = DTSEnvironments.Instance.HostID;
            JsonDownload_AgentAction.Comments = INIDownload.INIInstance.AcceptCancelComments;

            return inUCSRestClient.Put(string.Format("/dtsapi/2017-12-27/Owners/{0}/Downloads/{1}/Agent", OwnerID, DownloadID), JsonDownload_AgentAction);
        }
    }
}
