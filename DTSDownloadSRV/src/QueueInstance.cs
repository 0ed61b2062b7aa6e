/*
 * Holds one queued download job for the service: its run mode, owner, settings dataset, upload ID,
 * the upload and download records, and its creation time. There are two ways to build it: from a
 * configured dataset plus an upload ID, or, for Restart, from an existing download record with no
 * dataset. The logging methods forward to Service1, tagged with the current thread ID and OwnerCD.
 * GetInstanceInfo renders the identifying fields that those messages carry. Compare orders jobs by
 * run mode and then by time.
 */
using System;
using System.Text;

using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Download;
using lorrevia.com.DTS.Json;

namespace DTSDownloadSRV
{
    public class QueueInstance : NTServiceQueueInstance
    {
        public Service1 Service1 { get; private set; }
        public RunModeCode RunMode { get; private set; }
        public string OwnerID { get; private set; }
        public string OwnerCD { get; private set; }
        public INIDownloadSRV_Setting_Dataset INIDownloadSRV_Setting_Dataset { get; private set; }
        public string UploadID { get; private set; }
        /// <summary>
        /// Publicly settable because the worker fills it after the upload API call; both
        /// constructors leave it null until then.
        /// </summary>
        public JsonUpload JsonUpload { get; set; }
        public JsonDownload JsonDownload { get; private set; }
        public UTCDateTime CreateTime { get; private set; }

        /// <summary>
        /// Used for jobs from a configured dataset; OwnerID and OwnerCD are copied from the
        /// dataset, so the dataset must not be null here.
        /// </summary>
        public QueueInstance(Service1 inService1, RunModeCode inRunMode, INIDownloadSRV_Setting_Dataset inINIDownloadSRV_Setting_Dataset, string inUploadID)
        {
            Service1 = inService1;
            RunMode = inRunMode;
            INIDownloadSRV_Setting_Dataset = inINIDownloadSRV_Setting_Dataset;
            OwnerID = INIDownloadSRV_Setting_Dataset.OwnerID;
            OwnerCD = INIDownloadSRV_Setting_Dataset.OwnerCD;
            UploadID = inUploadID;
            JsonUpload = null;
            JsonDownload = null;
            CreateTime = UTCDateTime.NowDateTime;
        }

        /// <summary>
        /// Restart jobs carry no settings dataset, so GetInstanceInfo omits the dataset lines;
        /// UploadID is read from the download record, which therefore must not be null.
        /// </summary>
        public QueueInstance(Service1 inService1, string inOwnerID, string inOwnerCD, JsonDownload inJsonDownload)
        {
            Service1 = inService1;
            RunMode = RunModeCode.Restart;
            OwnerID = inOwnerID;
            OwnerCD = inOwnerCD;
            INIDownloadSRV_Setting_Dataset = null;
            JsonUpload = null;
            JsonDownload = inJsonDownload;
            UploadID = JsonDownload.UploadID;
            CreateTime = UTCDateTime.NowDateTime;
        }

        public void WriteInformationMessage(int inMessageCD, params string[] inMessageValues)
        {
            Service1.WriteInformationMessage(doGetThreadID(), OwnerCD, inMessageCD, inMessageValues);
        }

        public void WriteWarningMessage(int inMessageCD, params string[] inMessageValues)
        {
            Service1.WriteWarningMessage(doGetThreadID(), OwnerCD, inMessageCD, inMessageValues);
        }

        public void WriteErrorMessage(int inMessageCD, params string[] inMessageValues)
        {
            Service1.WriteErrorMessage(doGetThreadID(), OwnerCD, inMessageCD, inMessageValues);
        }

        private string doGetThreadID()
        {
            // Yields text such as ThreadID:12, so each message shows which managed thread wrote
            // it.
            return "ThreadID:" + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString();
        }

        public string GetInstanceInfo()
        {
            StringBuilder builder = new StringBuilder();

            builder.Append("RunMode:" + RunMode.ToString() + Environment.NewLine);

            // Null for Restart jobs made by the second constructor, so only the run mode, upload
            // and download IDs appear for them.
            if (INIDownloadSRV_Setting_Dataset != null)
            {
                builder.Append("DatasetCD:" + INIDownloadSRV_Setting_Dataset.DatasetCD + Environment.NewLine);
                builder.Append("DatasetType:" + INIDownloadSRV_Setting_Dataset.DatasetType.ToString() + Environment.NewLine);
            }
            if (UploadID != null)
            {
                builder.Append("UploadID:" + UploadID + Environment.NewLine);
            }
            if (JsonDownload != null)
            {
                builder.Append("DownloadID:" + JsonDownload.DownloadID + Environment.NewLine);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Comparison delegate: the difference is taken as inY minus inX, so the higher RunMode
        /// value sorts first, and equal modes fall back to the earlier time first.
        /// </summary>
        public static int Compare(QueueInstance inX, QueueInstance inY)
        {
            // RunMode比較
            int runModeCompare = inY.RunMode - inX.RunMode;
            if(runModeCompare != 0)
            {
                return runModeCompare;
            }

            // 処理時間比較
            if (inX.RunMode == RunModeCode.Upload)
            {
                // Upload jobs order by the upload's end time, so both instances must already have
                // JsonUpload set; other modes order by when the instance was created.
                return DateTime.Compare(inX.JsonUpload.UploadEndTime_UTCDateTime.DateTime, inY.JsonUpload.UploadEndTime_UTCDateTime.DateTime);
            }
            else
            {
                return DateTime.Compare(inX.CreateTime.DateTime, inY.CreateTime.DateTime);
            }
        }
    }
}
