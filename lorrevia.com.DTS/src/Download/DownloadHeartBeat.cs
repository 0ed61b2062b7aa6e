/*
 * Status exchange for a running download queue: each call PUTs the owning control's current
 * Progress and the host ID to the download's HeartBeat endpoint and maps the server's reply to a
 * result. Only a DownloadStatus of Downloading maps to Running; every other status maps to Cancel.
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
            this.DownloadControl = inDownloadControl;
            this.DownloadQueueControl = inDownloadQueueControl;
        }

        public override HeartBeatResult CallAPI_HeartBeat()
        {
            // Uses the owning DownloadControl's API control and its retry handling, so heartbeats
            // go out with the same OwnerID and DownloadID as the rest of the job.
            JsonDownload_HeartBeat_Result JsonDownload_HeartBeat_Result = JsonDownload_HeartBeat_Result.GetObject(this.DownloadControl.UCSAPIControl.CallAPI_RetryControl(this.doHeartBeat).Content);

            if (JsonDownload_HeartBeat_Result.DownloadStatus == DownloadStatusCode.Downloading)
            { return HeartBeatResult.Running; }
            else
            { return HeartBeatResult.Cancel; }
        }

        private UCSResultInfo doHeartBeat(UCSRestClient inUCSRestClient)
        {
            JsonDownload_HeartBeat JsonDownload_HeartBeat = new JsonDownload_HeartBeat();
            JsonDownload_HeartBeat.HostID = DTSEnvironments.Instance.HostID;
            // Progress is read from the owning DownloadControl at the moment of each call.
            JsonDownload_HeartBeat.Progress = this.DownloadControl.Progress;
            return inUCSRestClient.Put(string.Format("/dtsapi/2017-12-27/Owners/{0}/Downloads/{1}/HeartBeat", this.DownloadControl.OwnerID, this.DownloadControl.DownloadID), JsonDownload_HeartBeat);
        }
    }
}
