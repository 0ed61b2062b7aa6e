/*
 * Runs one dataset download for an owner through the DTS REST API, either as a new download
 * (Exec_Start) or as a resumed one (Exec_Restart). Both entry points register the download with
 * the server, build the key file and storage access info from the response, and set up a continue
 * file on disk. They then call doExec, which runs two queue stages in order: the key file stage
 * writes KeyFilePath, and the data stage reads it back to fill the temp file, which is then moved
 * to the output path. Abort and cancel save the continue file and report through API_Abort or
 * API_AcceptCancel, while success reports API_Complete and deletes the continue file.
 */
using System;
using System.IO;
using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Common;
using lorrevia.com.DTS.Json;
using lorrevia.com.UCS.Rest;
using lorrevia.com.UCS.Relay.Common;

namespace lorrevia.com.DTS.Download
{
  public class DownloadControl : ClientControlBase
  {
    /// <summary>
    /// Name given to WaitSemaphore in the constructor, together with the configured run count.
    /// </summary>
    private const string c_WaitSemaphoreString = @"lorrevia.com.DTS.Download.DownloadControl";

    public TransportInfo TransportInfo { get; private set; }

    public UCSAPIControl UCSAPIControl { get; private set; }

    public DownloadAgentTypeCode DownloadAgentType { get; private set; }

    //  引数情報
    public string OwnerID { get; private set; }

    //  引数情報
    public string DatasetID { get; private set; }

    //  引数情報
    public string UploadID { get; private set; }

    // API呼出し時に提供される
    public bool AllowPipelineDownload { get; private set; }

    //  引数情報
    public bool Rewrite { get; private set; }

    //  引数情報
    public string WriteFilePath { get; private set; }

    public bool RestartMode { get; private set; }

    public string DownloadID { get; private set; }

    //  内部作成
    public KeyFileReader KeyFileReader { get; private set; }

    /// <summary>
    /// Key file parsed from the server's start or restart response. Its header gets
    /// ServerSideEncode from StorageAccessInfo, and its UploadLength is part of the progress total.
    /// </summary>
    public KeyFile KeyFile2nd { get; private set; }

    /// <summary>
    /// Exec_Start builds this as TempFolder\OwnerID_GUID.keyfile; Exec_Restart takes it from the
    /// loaded continue file.
    /// </summary>
    public string KeyFilePath { get; private set; }

    /// <summary>
    /// Null until Exec_Start creates one or Exec_Restart loads one from disk.
    /// </summary>
    public DownloadContinueFile DownloadContinueFile { get; private set; }

    /// <summary>
    /// Persists the continue file so an interrupted download can be resumed. It returns without
    /// writing while no continue file exists, which can be the case on the restart BadRequest path.
    /// </summary>
    public void SaveContinueFile()
    {
      if (DownloadContinueFile == null)
      {
        return;
      }

      DownloadContinueFile.Save();
    }

    //  引数情報
    public long DownloadLength { get; private set; }

    public StorageAccessInfo StorageAccessInfo { get; private set; }

    #region WaitSemaphore

    private WaitSemaphore m_WaitSemaphore = null;

    #endregion WaitSemaphore

    #region Constructor

    /// <summary>
    /// The configured run count must be at least 1, otherwise a UserException naming the INI file
    /// is thrown before the semaphore is created. doRelease, registered first, disposes the API
    /// control and the semaphore.
    /// </summary>
    public DownloadControl(INIRelayENV inINIRelayENV, DownloadAgentTypeCode inDownloadAgentType, string inOwnerID)
    {
      AddRelease(doRelease);

      DownloadAgentType = inDownloadAgentType;
      OwnerID = inOwnerID;

      UCSAPIControl = new UCSAPIControl(inINIRelayENV);

      if (INIDownload.INIInstance.MaximumRunCount < 1)
      {
        throw new UserException("Download_MaximumRunCount Error in " + INIDownload.INIInstance.FileName);
      }
      m_WaitSemaphore = new WaitSemaphore(c_WaitSemaphoreString, INIDownload.INIInstance.MaximumRunCount);
    }

    #endregion Constructor

    /// <summary>
    /// Each resource is disposed and then nulled, so a second call finds null and does nothing.
    /// </summary>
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

    #region Start

    /// <summary>
    /// The rewrite flag and output path are stored before the start sequence because
    /// DownloadContinueFile captures both when it is created.
    /// </summary>
    public void Exec_Start(SpecifiedInfo inSpecifiedInfo, CommandInfo inCommandInfo, JsonUpload inJsonUpload, string inWriteFilePath, bool inRewrite)
    {
      Rewrite = inRewrite;
      WriteFilePath = inWriteFilePath;
      doExec_Start(inSpecifiedInfo, inCommandInfo, inJsonUpload);
    }

    /// <summary>
    /// The start API call sits outside the try, so a failure there reaches the caller and no abort
    /// is sent, since no DownloadID exists yet. Inside the try, an error while Running saves the
    /// continue file and sends API_Abort. Once doExec has cleared Running, errors are only logged
    /// as after-download errors.
    /// </summary>
    private void doExec_Start(SpecifiedInfo inSpecifiedInfo, CommandInfo inCommandInfo, JsonUpload inJsonUpload)
    {
      //  ダウンロード開始
      DatasetID = inJsonUpload.DatasetID;
      UploadID = inJsonUpload.UploadID;
      TransportInfo = new TransportInfo_Download(INIDownload.INIInstance, inSpecifiedInfo, inJsonUpload.PieceLength);
      // Each start gets its own key file, e.g. owner "A1" gives TempFolder\A1_<guid>.keyfile.
      KeyFilePath = Path.Combine(INIDownload.INIInstance.TempFolderInfo.FullName, OwnerID + "_" + GUID.GetGUID() + ".keyfile");

      JsonDownload_Start_Result result = JsonDownload_Start_Result.GetObject(UCSAPIControl.CallAPI_RetryControl(doAPI_Start).Content);
      DownloadID = result.DownloadID;

      try
      {
        // The continue file is saved as soon as the DownloadID is known and before any transfer,
        // so a restart can find it by owner and download ID.
        DownloadContinueFile = new DownloadContinueFile(this, KeyFilePath, inSpecifiedInfo, inCommandInfo, WriteFilePath, Rewrite);
        SaveContinueFile();

        DownloadLength = inJsonUpload.UploadLength;

        KeyFile2nd = new KeyFile(result.KeyFileString);
        AllowPipelineDownload = result.AllowPipelineDownload;
        StorageAccessInfo = new StorageAccessInfo(result);
        KeyFile2nd.KeyHead.ServerSideEncode = StorageAccessInfo.ServerSideEncoding;
        // Progress is counted in units of one tenth: e.g. DownloadLength 100 plus a key file
        // UploadLength of 20 gives a maximum of 1200, and the queue controls add to the current
        // length on this scale.
        ProgressMaximumLength = DownloadLength + KeyFile2nd.KeyHead.UploadLength;
        ProgressMaximumLength *= 10;

        RestartMode = false;
        doExec(@"Exec_Start");
      }
      catch (UserException error)
      {
        if (Running)
        {
          SetAbort(error.Message);
          WriteErrorMessage(@"Exec_Start", 9997, "Download Error", error.Message);
          SaveContinueFile();
          UCSAPIControl.CallAPI_RetryControl(API_Abort);
        }
        else
        {
          WriteErrorMessage(@"Exec_Start", 9997, "After Download Error", error.Message);
        }
      }
      catch (Exception error)
      {
        if (Running)
        {
          SetAbort(error.Message);
          WriteErrorExceptionMessage(@"Exec_Start", string.Empty, error);
          SaveContinueFile();
          UCSAPIControl.CallAPI_RetryControl(API_Abort);
        }
        else
        {
          WriteErrorExceptionMessage(@"Exec_Start", "After Download Error", error);
        }
      }
    }

    /// <summary>
    /// Registers a new download for UploadID with the host ID and computer name. The response
    /// supplies the DownloadID, the key file string, the pipeline flag and the storage access data.
    /// </summary>
    private UCSResultInfo doAPI_Start(UCSRestClient inUCSRestClient)
    {
      JsonDownload_Start jsonDownload_Start = new JsonDownload_Start();
      jsonDownload_Start.UploadID = UploadID;
      jsonDownload_Start.DownloadAgentType = DownloadAgentType;
      jsonDownload_Start.HostID = DTSEnvironments.Instance.HostID;
      jsonDownload_Start.HostName = BRGEnvironments.ComputerName;

      return inUCSRestClient.Post(string.Format("/dtsapi/2017-12-27/Owners/{0}/Downloads/", OwnerID), jsonDownload_Start);
    }

    #endregion Start

    #region Restart

    /// <summary>
    /// Resumes a download using the IDs from inJsonDownload. A BadRequest from the restart API
    /// aborts on the server and returns without running, while any other API failure reaches the
    /// caller. After that the flow mirrors Exec_Start, except that the continue file, key file path
    /// and SpecifiedInfo come from disk and RestartMode is true, which makes the queue controls
    /// append to existing files.
    /// </summary>
    public void Exec_Restart(JsonUpload inJsonUpload, JsonDownload inJsonDownload)
    {
      DatasetID = inJsonDownload.DatasetID;
      UploadID = inJsonDownload.UploadID;
      DownloadID = inJsonDownload.DownloadID;

      UCSResultInfo ucsResultInfo;
      JsonDownload_Restart_Result result;
      try
      {
        ucsResultInfo = UCSAPIControl.CallAPI_RetryControl(doAPI_Restart);
      }
      catch (UCSAPIControlBadRequest error)
      {
        // DownloadContinueFile may still be null here, in which case SaveContinueFile writes
        // nothing.
        SetAbort(error.Message);
        SaveContinueFile();
        UCSAPIControl.CallAPI_RetryControl(API_Abort);
        return;
      }
      result = JsonDownload_Restart_Result.GetObject(ucsResultInfo.Content);

      try
      {
        // A mismatch between the files on disk and the continue file throws a UserException, which
        // lands in the catch below and aborts the download.
        DownloadContinueFile = doGetRestartContinueFile();
        SaveContinueFile();
        DownloadLength = inJsonUpload.UploadLength;
        KeyFilePath = DownloadContinueFile.KeyFilePath;
        TransportInfo = new TransportInfo_Download(INIDownload.INIInstance, DownloadContinueFile.SpecifiedInfo, inJsonUpload.PieceLength);

        KeyFile2nd = new KeyFile(result.KeyFileString);
        AllowPipelineDownload = result.AllowPipelineDownload;
        StorageAccessInfo = new StorageAccessInfo(result);
        KeyFile2nd.KeyHead.ServerSideEncode = StorageAccessInfo.ServerSideEncoding;
        ProgressMaximumLength = DownloadLength + KeyFile2nd.KeyHead.UploadLength;
        ProgressMaximumLength *= 10;

        RestartMode = true;
        doExec(@"Exec_Restart");
      }
      catch (UserException error)
      {
        if (Running)
        {
          SetAbort(error.Message);
          WriteErrorMessage(@"Exec_Restart", 9997, "Download Error", error.Message);
          SaveContinueFile();
          UCSAPIControl.CallAPI_RetryControl(API_Abort);
        }
        else
        {
          WriteErrorMessage(@"Exec_Restart", 9997, "After Download Error", error.Message);
        }
      }
      catch (Exception error)
      {
        if (Running)
        {
          SetAbort(error.Message);
          WriteErrorExceptionMessage(@"Exec_Restart", string.Empty, error);
          SaveContinueFile();
          UCSAPIControl.CallAPI_RetryControl(API_Abort);
        }
        else
        {
          WriteErrorExceptionMessage(@"Exec_Restart", "After Download Error", error);
        }
      }
    }

    /// <summary>
    /// Posts to the existing download's URL by DownloadID, sending only the host identity.
    /// </summary>
    private UCSResultInfo doAPI_Restart(UCSRestClient inUCSRestClient)
    {
      JsonDownload_Restart jsonDownload_Restart = new JsonDownload_Restart();
      jsonDownload_Restart.HostID = DTSEnvironments.Instance.HostID;
      jsonDownload_Restart.HostName = BRGEnvironments.ComputerName;

      return inUCSRestClient.Post(string.Format("/dtsapi/2017-12-27/Owners/{0}/Downloads/{1}", OwnerID, DownloadID), jsonDownload_Restart);
    }

    /// <summary>
    /// Loads the continue file saved for OwnerID and DownloadID and checks the key and temp files
    /// against its WriteLength. With WriteLength 0, neither a non-empty key file nor any temp file
    /// may exist. Otherwise the key file must exist, and if it is shorter than WriteLength the temp
    /// file must hold exactly the difference, e.g. WriteLength 1000 and a 600-byte key file require
    /// a 400-byte temp file. If the key file is not shorter, the temp file must be absent or empty.
    /// </summary>
    private DownloadContinueFile doGetRestartContinueFile()
    {
      var filePath = DownloadContinueFile.GetContinueFilePath(OwnerID, DownloadID);
      if (!File.Exists(filePath))
      {
        throw new UserException("ContinueFile Not Found : " + filePath);
      }

      var continueFile = new DownloadContinueFile(filePath);
      var keyFileInfo = new FileInfo(continueFile.KeyFilePath);
      var tmpFileInfo = new FileInfo(continueFile.TempFilePath);

      if (continueFile.WriteLength == 0)
      {
        if (keyFileInfo.Exists && keyFileInfo.Length != 0)
        {
          throw new UserException("KeyFile Found : " + keyFileInfo.FullName);
        }
        if (tmpFileInfo.Exists)
        {
          throw new UserException("TempFile Found : " + tmpFileInfo.FullName);
        }
      }
      else
      {
        if (!keyFileInfo.Exists)
        {
          throw new UserException("KeyFile Not Found : " + keyFileInfo.FullName);
        }
        if (keyFileInfo.Length < continueFile.WriteLength)
        {
          if (!tmpFileInfo.Exists)
          {
            throw new UserException("TempFile Not Found : " + tmpFileInfo.FullName);
          }
          long extendLength = continueFile.WriteLength - keyFileInfo.Length;
          if (tmpFileInfo.Length != extendLength)
          {
            throw new UserException("TempFile Length Unmatch : " + tmpFileInfo.FullName + "/ContinueFile:" + extendLength.ToString("#,##0") + "/CurrentLengh:" + tmpFileInfo.Length.ToString("#,##0"));
          }
        }
        else
        {
          if (tmpFileInfo.Exists && tmpFileInfo.Length != 0)
          {
            throw new UserException("TempFile Found : " + tmpFileInfo.FullName);
          }
        }
      }
      return continueFile;
    }

    #endregion Restart

    #region 基本ダウンロード

    private void doExec(string inParentThreadName)
    {
      // The output path is checked before any transfer, so a refused rewrite fails early; a
      // missing parent directory is created.
      var outputFileInfo = new FileInfo(DownloadContinueFile.WriteFilePath);
      if (outputFileInfo.Exists)
      {
        if (!DownloadContinueFile.Rewrite)
        {
          throw new UserException("Output File Found(Not Allow Rewrite)");
        }
      }
      else
      {
        if (!outputFileInfo.Directory.Exists)
        {
          outputFileInfo.Directory.Create();
        }
      }

      if (ProgressStart != null)
      {
        ProgressStart();
      }

      //  KeyFile
      {
        var threadName = inParentThreadName + @"/KeyFile";
        WriteInformationMessage(threadName, 7100);

        // Stage one writes the key file to KeyFilePath. An abort or cancel saves the continue
        // file, reports to the server and ends the run without clearing Running.
        using (var queueControl = new DownloadQueueControl_KeyFile(this, KeyFile2nd, KeyFilePath))
        {
          queueControl.Exec(threadName);
          if (queueControl.Abort)
          {
            SaveContinueFile();
            SetAbort(queueControl.AbortComments);
            UCSAPIControl.CallAPI_RetryControl(API_Abort);
            WriteWarningMessage(threadName, 7000);
            return;
          }
          if (queueControl.Cancel)
          {
            SaveContinueFile();
            SetCancel(queueControl.CancelComments);
            UCSAPIControl.CallAPI_RetryControl(API_AcceptCancel);
            WriteWarningMessage(threadName, 7010);
            return;
          }
        }

        WriteInformationMessage(threadName, 7110);
      }

      //  Piece
      {
        var threadName = inParentThreadName + @"/Data";
        WriteInformationMessage(threadName, 7200);

        // Stage two reads the key file written by stage one, so it must come second.
        // ServerSideEncode is applied again because this header comes from disk rather than from
        // KeyFile2nd.
        KeyFileReader = new KeyFileReader(KeyFilePath);
        KeyFileReader.KeyHead.ServerSideEncode = StorageAccessInfo.ServerSideEncoding;

        using (var queueControl = new DownloadQueueControl_Data(this, KeyFileReader, DownloadContinueFile.TempFilePath))
        {
          queueControl.Exec(threadName);
          if (queueControl.Abort)
          {
            SaveContinueFile();
            SetAbort(queueControl.AbortComments);
            UCSAPIControl.CallAPI_RetryControl(API_Abort);
            WriteWarningMessage(threadName, 7020);
            return;
          }
          if (queueControl.Cancel)
          {
            SaveContinueFile();
            SetCancel(queueControl.CancelComments);
            UCSAPIControl.CallAPI_RetryControl(API_AcceptCancel);
            WriteWarningMessage(threadName, 7030);
            return;
          }
        }

        WriteInformationMessage(threadName, 7210);
      }

      //  Move To OutputFile
      if (File.Exists(DownloadContinueFile.WriteFilePath))
      {
        // The output file is checked again because it may have appeared while the stages ran. With
        // Rewrite it is deleted, since File.Move throws when the target already exists.
        if (!DownloadContinueFile.Rewrite)
        {
          throw new UserException("Output File Found(Not Allowed Rewrite)");
        }
        else
        {
          WriteInformationMessage(inParentThreadName + @"/Data", 7230);
          File.Delete(DownloadContinueFile.WriteFilePath);
        }
      }

      // The temp file becomes the output only after both stages finish, and API_Complete is sent
      // only after the move succeeds.
      File.Move(DownloadContinueFile.TempFilePath, DownloadContinueFile.WriteFilePath);
      UCSAPIControl.CallAPI_RetryControl(API_Complete);

      // Running is cleared before the continue file is deleted, so any failure from here on is
      // logged by the callers as an after-download error and no abort is sent.
      Running = false;
      DownloadContinueFile.Delete();
    }

    /// <summary>
    /// API_Complete, API_Abort and API_AcceptCancel PUT an agent action to the same download Agent
    /// URL. Abort sends AbortComments, so SetAbort is called before it on every path, and
    /// AcceptCancel sends the configured cancel comment.
    /// </summary>
    public UCSResultInfo API_Complete(UCSRestClient inUCSRestClient)
    {
      JsonDownload_AgentAction jsonDownload_AgentAction = new JsonDownload_AgentAction();
      jsonDownload_AgentAction.Action = DownloadAgentActionCode.Complete;
      jsonDownload_AgentAction.HostID = DTSEnvironments.Instance.HostID;

      return inUCSRestClient.Put(string.Format("/dtsapi/2017-12-27/Owners/{0}/Downloads/{1}/Agent", OwnerID, DownloadID), jsonDownload_AgentAction);
    }

    public UCSResultInfo API_Abort(UCSRestClient inUCSRestClient)
    {
      JsonDownload_AgentAction jsonDownload_AgentAction = new JsonDownload_AgentAction();
      jsonDownload_AgentAction.Action = DownloadAgentActionCode.Abort;
      jsonDownload_AgentAction.HostID = DTSEnvironments.Instance.HostID;
      jsonDownload_AgentAction.Comments = AbortComments;

      return inUCSRestClient.Put(string.Format("/dtsapi/2017-12-27/Owners/{0}/Downloads/{1}/Agent", OwnerID, DownloadID), jsonDownload_AgentAction);
    }

    public UCSResultInfo API_AcceptCancel(UCSRestClient inUCSRestClient)
    {
      JsonDownload_AgentAction jsonDownload_AgentAction = new JsonDownload_AgentAction();
      jsonDownload_AgentAction.Action = DownloadAgentActionCode.AcceptCancel;
      jsonDownload_AgentAction.HostID = DTSEnvironments.Instance.HostID;
      jsonDownload_AgentAction.Comments = INIDownload.INIInstance.AcceptCancelComments;

      return inUCSRestClient.Put(string.Format("/dtsapi/2017-12-27/Owners/{0}/Downloads/{1}/Agent", OwnerID, DownloadID), jsonDownload_AgentAction);
    }

    #endregion 基本ダウンロード

    public override string MethodName { get { return @"DownloadControl"; } }
  }
}
