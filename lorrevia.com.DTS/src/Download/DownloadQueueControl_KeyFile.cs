/*
 * First download phase: queues the pieces listed in the key file description received from the
 * server and writes them to the key file path, which the data phase reads next. Records are looked
 * up directly by piece number in KeyFile2nd.KeyRecs, and the header of that same description
 * supplies the UploadLength and PieceLength used by the base constructor's restart check.
 */
using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Common;
using lorrevia.com.DTS.Json;

namespace lorrevia.com.DTS.Download
{
    public class DownloadQueueControl_KeyFile : DownloadQueueControlBase
    {
        public KeyFile KeyFile2nd { get; private set; }

        public override string MethodName { get { return "Download KeyFile"; } }

        public DownloadQueueControl_KeyFile(DownloadControl inDownloadControl, KeyFile inKeyFile2nd, string inKeyFilePath) : base(inKeyFilePath, inDownloadControl, inDownloadControl.StorageAccessInfo, inKeyFile2nd.KeyHead)
        {
            AddRelease(doRelease);
            this.KeyFile2nd = inKeyFile2nd;
        }

        private void doRelease()
        {
        }

        /// <summary>
        /// inPieceNumber indexes KeyRecs directly, so it must be within the list's range.
        /// </summary>
        public override void LoadQueue(int inPieceNumber)
        {
            lorrevia.com.DTS.Common.KeyRec KeyRec = this.KeyFile2nd.KeyRecs[inPieceNumber];
            LoadQueueFragment(KeyRec);
        }

        public override void EndQueue() { doRelease(); }

        public override ClientQueueWorkerBase CreateQueueWorker()
        {
            return new DownloadQueueWorker(this.MethodName, this.DownloadControl, this);
        }

        public override ClientHeartBeatBase CreateHeartBeat()
        {
            return new DownloadHeartBeat(this.DownloadControl, this);
        }
    }
}
