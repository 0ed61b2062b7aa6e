/*
 * Sends heartbeats for a running download: CallAPI_HeartBeat PUTs the DownloadControl's current
 * progress to the download's HeartBeat URL and maps the returned status. It returns Abort only for
 * Agent_Abort and NoAbort for every other status.
 */
using lorrevia.com.DTS.Common;
using lorrevia.com.DTS.Json;
using lorrevia.com.UCS.Rest;

namespace lorrevia.com.DTS.Download
{
  public class DownloadHeartBeat : ClientHeartBeatBase
  {
    public DownloadControl DownloadControl { get; private set; }
    public DownloadQueueControlBase DownloadQueueControl { get; private set; }

    public DownloadHeartBeat(DownloadControl inDownloadControl, DownloadQueueControlBase inDownloadQueueControl) : base(inDownloadControl, inDownloadQueueControl)
    {
      DownloadControl = inDownloadControl;
      DownloadQueueControl = inDownloadQueueControl;
    }

    public override HeartBeatResult CallAPI_HeartBeat()
    {
      var result = JsonDownload_HeartBeat_Result.GetObject(DownloadControl.UCSAPIControl.CallAPI_RetryControl(doHeartBeat).Content);
      if (result.DownloadStatus == DownloadStatusCode.Agent_Abort)
      {
        return HeartBeatResult.Abort;
      }
      return HeartBeatResult.NoAbort;
    }

    /// <summary>
    /// Sends the host ID and DownloadControl.Progress. OwnerID and DownloadID must already be set,
    /// which happens once start or restart has called the API.
    /// </summary>
    private UCSResultInfo doHeartBeat(UCSRestClient inUCSRestClient)
    {
      JsonDownload_HeartBeat jsonDownload_HeartBeat = new JsonDownload_HeartBeat();
      jsonDownload_HeartBeat.HostID = DTSEnvironments.Instance.HostID;
      jsonDownload_HeartBeat.Progress = DownloadControl.Progress;

      return inUCSRestClient.Put(string.Format("/dtsapi/2017-12-27/Owners/{0}/Downloads/{1}/HeartBeat", DownloadControl.OwnerID, DownloadControl.DownloadID), jsonDownload_HeartBeat);
    }
  }
}
