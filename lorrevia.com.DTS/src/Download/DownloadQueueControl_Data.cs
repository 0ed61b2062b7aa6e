/*
 * Second download phase: reads the downloaded key file record by record and queues each record's
 * piece for download into the temp file path given by the caller. Workers and heartbeats are
 * created with the shared download types, and this control disposes the key file reader it was
 * given.
 */
using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Common;
using lorrevia.com.DTS.Json;

namespace lorrevia.com.DTS.Download
{
    public class DownloadQueueControl_Data : DownloadQueueControlBase
    {
        public KeyFileReader KeyFileReader { get; private set; }
        
        public override string MethodName { get { return "Download DataFile"; } }

        public DownloadQueueControl_Data(DownloadControl inDownloadControl, KeyFileReader inKeyFileReader, string inWriteFilePath) : base(inWriteFilePath, inDownloadControl, inDownloadControl.StorageAccessInfo,  inKeyFileReader.KeyHead)
        {
            AddRelease(doRelease);

            this.KeyFileReader = inKeyFileReader;
        }
        private void doRelease()
        {
            if (this.KeyFileReader != null)
            {
                this.KeyFileReader.Dispose();
                this.KeyFileReader = null;
            }
        }

        /// <summary>
        /// inPieceNumber appears only in the error text; each call takes the next record from the
        /// reader, so records are consumed in call order and a key file with too few records
        /// throws.
        /// </summary>
        public override void LoadQueue(int inPieceNumber)
        {
            if (!this.KeyFileReader.Read()) { throw new UserException("KeyFile Read Error:" + this.KeyFileReader.FilePath + "/PieceNumber:" + inPieceNumber.ToString()); }
            LoadQueueFragment(this.KeyFileReader.KeyRec);
        }

        /// <summary>
        /// Disposes the reader once queuing ends; the release step then finds the field null and
        /// does nothing.
        /// </summary>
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
