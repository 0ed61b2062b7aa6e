/*
 * Runs a queued Windows service that searches a REST API for uploads and restart-flagged downloads
 * and turns each match into a QueueInstance that worker threads process. The constructor loads the
 * settings and relay environment. The overridden hooks then do the work: InitializeEvent validates
 * and applies queue tuning, and MonitorStartEvent re-enqueues instances already recorded in each
 * dataset's status. CheckEnqueue runs a restart search and then, for each enabled dataset, a
 * time-windowed "simple" search and a status-only "pipeline" search, skipping uploads already
 * recorded. MonitorEvent starts file and log cleanup on background threads and keeps at most one
 * live thread of each kind. State shared across calls: the per-dataset status objects, a cached
 * owner list, and RestartInstanceList.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Common;
using lorrevia.com.DTS.Download;
using lorrevia.com.DTS.Json;
using lorrevia.com.UCS.Json;
using lorrevia.com.UCS.Relay.Common;
using lorrevia.com.UCS.Rest;

namespace DTSDownloadSRV
{
    public class Service1 : NTServiceQueueBase
    {
        #region 属性
        /// <summary>
        /// Settings singleton supplying the dataset list, queue tuning, start waits and
        /// OffsetSeconds; assigned only by the parameterised constructor.
        /// </summary>
        public INIDownloadSRV INIDownloadSRV { get; private set; }

        /// <summary>
        /// Relay environment; its FQDN decides whether initialisation succeeds, and it is handed to
        /// each UCSAPIControl4Enqueue.
        /// </summary>
        public INIRelayENV INIRelayENV { get; private set; }

        /// <summary>
        /// Every restart instance that doRestart has enqueued; doFindQueue_Restart searches it by
        /// DownloadID so a restart download is not queued twice.
        /// </summary>
        public List<QueueInstance> RestartInstanceList { get; private set; }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Service1()
        {
            // This constructor only sets the service name and leaves INIDownloadSRV, INIRelayENV
            // and RestartInstanceList null, so the event overrides need the other constructor.
            InitializeComponent();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="inSystemCD"></param>
        /// <param name="inResourceBase"></param>
        public Service1(string inSystemCD, ResourceBase inResourceBase)
            : base(inSystemCD, inResourceBase)
        {
            InitializeComponent();
            // Both settings objects are read once here and reused for the life of the service.
            this.INIDownloadSRV = INIDownloadSRV.INIInstance;
            this.INIRelayENV = INIRelayENV.GetInstance();
            this.RestartInstanceList = new List<QueueInstance>();

            //DTSファイル削除(起動時のみ、かつ、早すぎるタイミングで呼び出すと下位DLLで初期化されていないので抑止)
            UTCDateTime tempNow = UTCDateTime.NowDateTime;
            // Setting the due time to "now" makes the first MonitorEvent tick start a DTS file
            // removal.
            this.m_NextDTSFileRemoveTime = tempNow;

            // Log removal first becomes due 30 seconds after construction; after that it is
            // rescheduled by the configured hour interval.
            this.m_NextLogFileRemoveTime = new UTCDateTime(tempNow.DateTime.AddSeconds(30));
        }
        #endregion

        #region SQW:InitializeEvent
        /// <summary>
        /// 初期化時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void InitializeEvent(object sender, NTServiceEventArgs e)
        {
            // Any failure here, whether a false InitialProcess or an exception, sets e.Cancel so
            // that initialisation is reported as cancelled.
            try
            {
                //初期化処理
                if (InitialProcess() == false)
                {
                    e.Cancel = true;
                    return;
                }

                //サービスの起動時間
                if (this.CheckStartArguments(BRGEnvironments_Service.Argument_QuickStart) == true)
                {
                    // The quick-start argument selects the quick wait setting; otherwise the boot
                    // wait is used.
                    this.ServiceStartWaitSeconds = this.INIDownloadSRV.ServiceStartWaitSeconds_Quick;
                }
                else
                {
                    this.ServiceStartWaitSeconds = this.INIDownloadSRV.ServiceStartWaitSeconds_Boot;
                }

                //Queueワーカー制御
                this.WorkerThreadCount = this.INIDownloadSRV.WorkerThreadCount;
                this.WorkerThreadIntervalMilliseconds = this.INIDownloadSRV.WorkerThreadIntervalMilliSeconds;
                this.CheckEnqueueIntervalMilliseconds = this.INIDownloadSRV.CheckEnqueueIntervalMilliSeconds;
            }
            catch (Exception exp)
            {
                WriteExceptionMessage(exp);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// 初期処理
        /// </summary>
        /// <returns></returns>
        bool InitialProcess()
        {
            //UCS DBを使用しない場合の判定
            if (this.INIRelayENV.FQDN.Length == 0)
            {
                // An empty FQDN logs error 900 and fails initialisation. A null FQDN throws on
                // Length instead, and InitializeEvent's catch then cancels as well.
                this.WriteErrorMessage(900);
                return false;
            }

            return true;
        }
        #endregion

        #region SQW:MonitorStartEvent
        /// <summary>
        /// サービス起動後初回処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void MonitorStartEvent(object sender, NTServiceEventArgs e)
        {
            try
            {
                //サービス起動時に起動後の監視処理を実施
                this.MonitorEventIntervalSeconds = 15;

                foreach (INIDownloadSRV_Setting_Dataset inINIDownloadSRV_Setting_Dataset in this.INIDownloadSRV.INIDownloadSRV_Setting_Datasets)
                {
                    // A disabled dataset logs warning 905 with its DatasetCD, and its saved
                    // instances are not re-enqueued.
                    if (inINIDownloadSRV_Setting_Dataset.Enable == false)
                    {
                        StringBuilder temp_message = new StringBuilder();
                        temp_message.Append("DatasetCD:" + inINIDownloadSRV_Setting_Dataset.DatasetCD + Environment.NewLine);
                        this.WriteWarningMessage(905, temp_message.ToString());
                        continue;
                    }

                    // Each saved instance is re-enqueued with its recorded run mode and UploadID,
                    // so recorded work is queued again at start without a new API search.
                    foreach (SavedInstance temp_SavedInstance in inINIDownloadSRV_Setting_Dataset.INIDownloadSRV_Status_Dataset.SavedInstances)
                    {
                        QueueInstance temp_QueueInstance = new QueueInstance(this, temp_SavedInstance.RunMode, inINIDownloadSRV_Setting_Dataset, temp_SavedInstance.UploadID);
                        base.Enqueue(temp_QueueInstance);
                    }

                }

            }
            catch (Exception exp)
            {
                WriteExceptionMessage(exp);
                // An exception part way through leaves the instances enqueued so far in the queue
                // and cancels the event.
                e.Cancel = true;
            }
        }
        #endregion

        #region SQW:GetQueueWorker
        /// <summary>
        /// Queueワーカーのインスタンス生成
        /// </summary>
        /// <returns></returns>
        public override NTServiceQueueWorker GetQueueWorker()
        {
            // Each worker receives this service, so it can reach the settings and shared state
            // held here.
            return new QueueWorker(this);
        }
        #endregion

        #region SQW:MonitorEvent
        /// <summary>
        /// 監視イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void MonitorEvent(object sender, NTServiceEventArgs e)
        {
            try
            {
                UTCDateTime tempNow = UTCDateTime.NowDateTime;

                // Removal starts only when it is due and the previous removal thread has finished.
                // While the old thread is still alive, the due time is not advanced, so the check
                // repeats on the next tick.
                if (this.m_NextDTSFileRemoveTime.DateTime <= tempNow.DateTime && doDTSFileThreadAlive() == false)
                {
                    //DTSファイル削除の前回処理が終了していれば、別Threedで削除実行
                    this.m_DTSFileThread = new Thread(new ThreadStart(doRemoveDTSFile));
                    this.m_DTSFileThread.Start();

                    // The next run is scheduled from the current tick. For example, a tick at
                    // 10:00 with an interval of 60 minutes makes the next removal due at 11:00.
                    this.m_NextDTSFileRemoveTime = new UTCDateTime(tempNow.DateTime.AddMinutes(INIDownload.INIInstance.Remove_DTSFileIntervalMinutes));
                }

                if (this.m_NextLogFileRemoveTime.DateTime <= tempNow.DateTime)
                {
                    //PCMSの場合はログ削除処理を抑止
                    if (NTService.GetNTService(BRGEnvironments_Service.UCSConditionSRV) == null && doLogFileThreadAlive() == false)
                    {
                        //ログファイル削除の前回処理が終了していれば、別Threedで削除実行
                        this.m_LogFileThread = new Thread(new ThreadStart(doRemoveLogFile));
                        this.m_LogFileThread.Start();
                    }

                    // Unlike the DTS branch, the due time advances even when removal was skipped,
                    // so a skipped run waits a whole interval.
                    this.m_NextLogFileRemoveTime = new UTCDateTime(tempNow.DateTime.AddHours(INIDownload.INIInstance.Remove_LogFileIntervalHours));
                }
            }
            catch (Exception exp)
            {
                // Exceptions are only logged, with no cancel, so monitoring continues on later
                // ticks.
                WriteExceptionMessage(exp);
            }
        }

        /// <summary>
        /// Due time for the next DTS file removal; read and written only in MonitorEvent after the
        /// constructor seeds it.
        /// </summary>
        UTCDateTime m_NextDTSFileRemoveTime;
        /// <summary>
        /// Last DTS removal thread; null until the first removal, then kept so its IsAlive state
        /// can be checked.
        /// </summary>
        Thread m_DTSFileThread;
        /// <summary>
        /// Due time for the next log removal.
        /// </summary>
        UTCDateTime m_NextLogFileRemoveTime;
        /// <summary>
        /// Last log removal thread; null until one is started.
        /// </summary>
        Thread m_LogFileThread;
        #endregion

        #region SQW:RemoveFile(DTS)
        /// <summary>
        /// DLLコンテンツとリストイレクトファイルの削除判定
        /// </summary>
        /// <returns>true:Threedが実行中、false:Thread未実行または終了</returns>
        bool doDTSFileThreadAlive()
        {
            // A thread that was never created counts as not running, so the first removal is
            // allowed.
            if (this.m_DTSFileThread == null)
            {
                return false;
            }
            return this.m_DTSFileThread.IsAlive;
        }

        /// <summary>
        /// ファイル削除の実処理
        /// </summary>
        void doRemoveDTSFile()
        {
            try
            {
                // Both catch blocks log warning 499, so no exception escapes this thread method.
                // An unhandled exception on a background thread would end the process.
                try
                {
                    this.WriteInformationMessage(400);

                    //DLLコンテンツとリストイレクトファイルの削除
                    INIDownload.INIInstance.CleanContinueFile();

                    this.WriteInformationMessage(490);
                }
                catch (Exception exp)
                {
                    this.WriteWarningMessage(499, UserException.GetExceptionMessage(exp));
                }
            }
            catch (Exception exp)
            {
                this.WriteWarningMessage(499, UserException.GetExceptionMessage(exp));
            }
        }
        #endregion

        #region SQW:RemoveFile(R140側のログ)

        /// <summary>
        /// ログファイル削除判定
        /// </summary>
        /// <returns>true:Threedが実行中、false:Thread未実行または終了</returns>
        bool doLogFileThreadAlive()
        {
            if (this.m_LogFileThread == null)
            {
                return false;
            }

            return this.m_LogFileThread.IsAlive;
        }

        /// <summary>
        /// ログファイル削除の実処理
        /// </summary>
        void doRemoveLogFile()
        {
            try
            {
                // Messages 500 and 590 bracket the removal, and a failure logs 599 instead of 590.
                this.WriteInformationMessage(500);

                //ログファイルの削除
                DTSClientFunc.RemoveBridgeFile(doCancelCheck, INIDownload.INIInstance.Remove_LogFileKeepLimitDays, "DTS", "^DTSDownload.*");

                this.WriteInformationMessage(590);
            }
            catch (Exception exp)
            {
                this.WriteWarningMessage(599, UserException.GetExceptionMessage(exp));
            }
        }

        /// <summary>
        /// サービス停止判定
        /// </summary>
        /// <returns></returns>
        bool doCancelCheck()
        {
            // This returns the base class's StopRequested flag as it is at the moment of the call.
            return this.StopRequested;
        }
        #endregion

        #region SQW:CheckEnqueue
        /// <summary>
        /// サービス起動後のグローバルメッセージ検索処理
        /// 呼ばれないコメントは、BRGNTService,NTServiceQueueBaseの実装を参照
        /// </summary>
        public override void CheckEnqueue()
        {
            try
            {
                WriteDebugMessage("Start CheckEnqueue");

                // One API control is created per CheckEnqueue pass and disposed at the end of the
                // using block, even when a search throws.
                using (UCSAPIControl4Enqueue temp_UCSAPIControl4Enqueue = new UCSAPIControl4Enqueue(this.INIRelayENV))
                {
                    //再起動操作対象DownloadのQueue登録
                    doRestart(temp_UCSAPIControl4Enqueue);

                    foreach (INIDownloadSRV_Setting_Dataset temp_INIDownloadSRV_Setting_Dataset in this.INIDownloadSRV.INIDownloadSRV_Setting_Datasets)
                    {
                        //Datasetの無効化動作を考慮する
                        if (temp_INIDownloadSRV_Setting_Dataset.Enable)
                        {
                            //通常DownloadのQueue登録
                            doSimple(temp_UCSAPIControl4Enqueue, temp_INIDownloadSRV_Setting_Dataset);

                            //再取得DownloadのQueue登録
                            doPipeline(temp_UCSAPIControl4Enqueue, temp_INIDownloadSRV_Setting_Dataset);
                        }
                    }
                }
            }
            catch (UCSAPIControlException exp)
            {
                //認証エラーの場合はサービスを停止する。
                if (UCSAPIControl4Enqueue.CheckUnauthorized(exp.InnerException) == true)
                {
                    this.WriteExceptionMessage(exp.InnerException);
                    base.StopMyService();
                }
            }
            catch (Exception exp)
            {
                this.WriteExceptionMessage(exp);
            }
        }

        /// <summary>
        /// 通常処理
        /// </summary>
        /// <param name="inUCSAPIControl4Enqueue"></param>
        /// <param name="inINIDownloadSRV_Setting_Dataset"></param>
        void doSimple(UCSAPIControl4Enqueue inUCSAPIControl4Enqueue, INIDownloadSRV_Setting_Dataset inINIDownloadSRV_Setting_Dataset)
        {
            //Download検索
            JsonUpload[] temp_JsonUploads = doGetUploads_Simple(inUCSAPIControl4Enqueue, inINIDownloadSRV_Setting_Dataset);

            //Downloadの件数分、Queueに登録する
            foreach (JsonUpload temp_JsonUpload in temp_JsonUploads)
            {
                //Queueに登録するインスタンスの生成
                QueueInstance temp_QueueInstance = new QueueInstance(this, RunModeCode.Simple, inINIDownloadSRV_Setting_Dataset, temp_JsonUpload.UploadID);

                //同じインスタンスがキューに存在しているかチェックする
                if (inINIDownloadSRV_Setting_Dataset.INIDownloadSRV_Status_Dataset.FindSavedInstance(temp_JsonUpload.UploadID) == true)
                {
                    // An UploadID already recorded for the dataset logs warning 120 and is neither
                    // recorded again nor enqueued.
                    temp_QueueInstance.WriteWarningMessage(120, temp_QueueInstance.GetInstanceInfo());
                    continue;
                }
                else
                {
                    //現インスタンスの仕掛かり状況を保存する
                    inINIDownloadSRV_Setting_Dataset.INIDownloadSRV_Status_Dataset.AddInstance(RunModeCode.Simple, temp_JsonUpload.UploadID);

                    // The instance is recorded in the dataset status before it is enqueued, so
                    // later searches see it as a duplicate.
                    base.Enqueue(temp_QueueInstance);
                    temp_QueueInstance.WriteInformationMessage(100, temp_QueueInstance.GetInstanceInfo());
                }
            }

            //今回処理した最後のDownloadのEndTimeで次回以降検索するFromTimeを更新する。
            if (temp_JsonUploads.Length != 0)
            {
                // The last upload returned is taken to have the latest end time, which relies on
                // the search's requested sort order. When no uploads are found, NextFromTime is
                // left as it was and the same window start is searched again.
                UTCDateTime temp_EndTime = temp_JsonUploads[temp_JsonUploads.Length - 1].UploadEndTime_UTCDateTime;
                // One millisecond is added so the next window starts just after this upload. For
                // example, an end time of 12:00:00.250 gives a next start of 12:00:00.251.
                inINIDownloadSRV_Setting_Dataset.INIDownloadSRV_Status_Dataset.NextFromTime = new UTCDateTime(temp_EndTime.DateTime.AddMilliseconds(1));
            }
        }

        /// <summary>
        /// 通常処理のUpload検索
        /// </summary>
        /// <param name="inUCSAPIControl4Enqueue"></param>
        /// <param name="inINIDownloadSRV_Setting_Dataset"></param>
        /// <returns></returns>
        JsonUpload[] doGetUploads_Simple(UCSAPIControl4Enqueue inUCSAPIControl4Enqueue, INIDownloadSRV_Setting_Dataset inINIDownloadSRV_Setting_Dataset)
        {
            // On the first search for a dataset there is no start time. It is set to "now" and
            // nothing is returned, so uploads that ended before then are never picked up by this
            // search.
            if (inINIDownloadSRV_Setting_Dataset.INIDownloadSRV_Status_Dataset.NextFromTime == null)
            {
                inINIDownloadSRV_Setting_Dataset.INIDownloadSRV_Status_Dataset.NextFromTime = UTCDateTime.NowDateTime;

                return new JsonUpload[0];
            }
            UTCDateTime tempFrom = inINIDownloadSRV_Setting_Dataset.INIDownloadSRV_Status_Dataset.NextFromTime;

            // The window end trails the clock by OffsetSeconds. For example, with an offset of 60
            // at 12:05:00, the window closes at 12:04:00, and uploads ending later are left for a
            // later pass.
            UTCDateTime tempTo = new UTCDateTime(UTCDateTime.NowDateTime.DateTime.AddSeconds(this.INIDownloadSRV.OffsetSeconds * -1));

            Dictionary<string, string> temp_ArgumentDictionary = new Dictionary<string, string>();
            temp_ArgumentDictionary.Add("DatasetID", inINIDownloadSRV_Setting_Dataset.DatasetID);
            temp_ArgumentDictionary.Add("Status", 700.ToString());
            // Both bounds are sent as strings that include milliseconds, which matches the 1 ms
            // step used for NextFromTime.
            temp_ArgumentDictionary.Add("EndTimeFrom", tempFrom.SaveDateTimeWithMillisec);
            temp_ArgumentDictionary.Add("EndTimeTo", tempTo.SaveDateTimeWithMillisec);
            temp_ArgumentDictionary.Add("SortOrder", "300");

            // The owner is taken from the dataset settings and placed in the path; the query
            // arguments filter on dataset, status and end-time range.
            return doGetUploads(inUCSAPIControl4Enqueue, string.Format("/dtsapi/2017-12-27/Owners/{0}/Uploads", inINIDownloadSRV_Setting_Dataset.OwnerID), temp_ArgumentDictionary);
        }

        /// <summary>
        /// Upload情報を検索する。
        /// </summary>
        /// <param name="inUCSAPIControl4Enqueue"></param>
        /// <param name="inURI"></param>
        /// <param name="inArgumentDictionary"></param>
        /// <returns></returns>
        JsonUpload[] doGetUploads(UCSAPIControl4Enqueue inUCSAPIControl4Enqueue, string inURI, Dictionary<string, string> inArgumentDictionary)
        {
            // Results are fetched ten at a time and appended until the response reports no further
            // page.
            List<JsonUpload> temp_UploadSet = new List<JsonUpload>();

            //10件毎テーブルから取得
            int temp_Skip = 0;
            // The caller's dictionary gains Skip and Count. It must not already contain them,
            // because Add would throw, so each search builds a fresh dictionary.
            inArgumentDictionary.Add("Skip", string.Empty);
            inArgumentDictionary.Add("Count", 10.ToString());
            UCSResultInfo temp_UCSResultInfo;
            JsonUploads temp_JsonUploads;
            do
            {
                // Skip is the page index times 10: the first request sends 0, the second 10, the
                // third 20.
                inArgumentDictionary["Skip"] = (temp_Skip * 10).ToString();
                temp_Skip = temp_Skip + 1;

                temp_UCSResultInfo = inUCSAPIControl4Enqueue.Get(inURI, inArgumentDictionary);

                // A non-OK response ends paging without an exception, and the pages already
                // collected are returned. A failure on the first page gives an empty array.
                if (temp_UCSResultInfo.HttpStatus != System.Net.HttpStatusCode.OK)
                {
                    //エラーが発生したら処理を終了する。
                    break;
                }

                // Paging continues while the parsed page's hasNext is true.
                temp_JsonUploads = JsonUploads.GetObject(temp_UCSResultInfo.Content);

                temp_UploadSet.AddRange(temp_JsonUploads.Uploads);

            } while (temp_JsonUploads.hasNext);

            return temp_UploadSet.ToArray();
        }

        /// <summary>
        /// Download情報を検索する。
        /// </summary>
        /// <param name="inUCSAPIControl4Enqueue"></param>
        /// <param name="inURI"></param>
        /// <param name="inArgumentDictionary"></param>
        /// <returns></returns>
        JsonDownload[] doGetDownloads(UCSAPIControl4Enqueue inUCSAPIControl4Enqueue, string inURI, Dictionary<string, string> inArgumentDictionary)
        {
            // This repeats the paging of doGetUploads for download records, including the rule
            // that Skip and Count must not already be present.
            List<JsonDownload> temp_DownloadSet = new List<JsonDownload>();

            //10件毎テーブルから取得
            int temp_Skip = 0;
            inArgumentDictionary.Add("Skip", string.Empty);
            inArgumentDictionary.Add("Count", 10.ToString());
            UCSResultInfo temp_UCSResultInfo;
            JsonDownloads temp_JsonDownloads;
            do
            {
                inArgumentDictionary["Skip"] = (temp_Skip * 10).ToString();
                temp_Skip = temp_Skip + 1;

                temp_UCSResultInfo = inUCSAPIControl4Enqueue.Get(inURI, inArgumentDictionary);

                // As with uploads, an HTTP failure returns the downloads collected so far rather
                // than throwing.
                if (temp_UCSResultInfo.HttpStatus != System.Net.HttpStatusCode.OK)
                {
                    //エラーが発生したら処理を終了する。
                    break;
                }

                temp_JsonDownloads = JsonDownloads.GetObject(temp_UCSResultInfo.Content);

                temp_DownloadSet.AddRange(temp_JsonDownloads.Downloads);

            } while (temp_JsonDownloads.hasNext);

            return temp_DownloadSet.ToArray();
        }

        /// <summary>
        /// 再取得処理
        /// </summary>
        /// <param name="inUCSAPIControl4Enqueue"></param>
        /// <param name="inINIDownloadSRV_Setting_Dataset"></param>
        void doPipeline(UCSAPIControl4Enqueue inUCSAPIControl4Enqueue, INIDownloadSRV_Setting_Dataset inINIDownloadSRV_Setting_Dataset)
        {
            //Download検索
            JsonUpload[] temp_JsonUploads = doGetUploads_Pipeline(inUCSAPIControl4Enqueue, inINIDownloadSRV_Setting_Dataset);

            //Downloadの件数分、Queueに登録する
            foreach (JsonUpload temp_JsonUpload in temp_JsonUploads)
            {
                //Queueに登録するインスタンスの生成
                QueueInstance temp_QueueInstance = new QueueInstance(this, RunModeCode.Pipeline, inINIDownloadSRV_Setting_Dataset, temp_JsonUpload.UploadID);

                //同じインスタンスがキューに存在しているかチェックする
                if (inINIDownloadSRV_Setting_Dataset.INIDownloadSRV_Status_Dataset.FindSavedInstance(temp_JsonUpload.UploadID) == true)
                {
                    // Pipeline uses the same duplicate check as simple. Because its search has no
                    // time window, every pass can return the same uploads again, and this check is
                    // what keeps them from being queued twice.
                    temp_QueueInstance.WriteWarningMessage(120, temp_QueueInstance.GetInstanceInfo());
                    continue;
                }
                else
                {
                    //現インスタンスの仕掛かり状況を保存する
                    inINIDownloadSRV_Setting_Dataset.INIDownloadSRV_Status_Dataset.AddInstance(RunModeCode.Pipeline, temp_JsonUpload.UploadID);

                    // Unlike doSimple, no NextFromTime is written, so the pipeline search state
                    // lives only in the dataset's saved instances.
                    base.Enqueue(temp_QueueInstance);
                    temp_QueueInstance.WriteInformationMessage(100, temp_QueueInstance.GetInstanceInfo());
                }

            }
        }

        /// <summary>
        /// 再取得用Upload検索処理
        /// </summary>
        /// <param name="inUCSAPIControl4Enqueue"></param>
        /// <param name="inINIDownloadSRV_Setting_Dataset"></param>
        /// <returns></returns>
        JsonUpload[] doGetUploads_Pipeline(UCSAPIControl4Enqueue inUCSAPIControl4Enqueue, INIDownloadSRV_Setting_Dataset inINIDownloadSRV_Setting_Dataset)
        {
            // The search filters on dataset and status only, with no end-time range, so each call
            // returns every upload that currently matches.
            Dictionary<string, string> temp_ArgumentDictionary = new Dictionary<string, string>();
            temp_ArgumentDictionary.Add("DatasetID", inINIDownloadSRV_Setting_Dataset.DatasetID);
            temp_ArgumentDictionary.Add("Status", 100.ToString());
            temp_ArgumentDictionary.Add("SortOrder", "100");

            return doGetUploads(inUCSAPIControl4Enqueue, string.Format("/dtsapi/2017-12-27/Owners/{0}/Uploads", inINIDownloadSRV_Setting_Dataset.OwnerID), temp_ArgumentDictionary);
        }

        /// <summary>
        /// 再起動処理
        /// </summary>
        /// <param name="inUCSAPIControl4Enqueue"></param>
        void doRestart(UCSAPIControl4Enqueue inUCSAPIControl4Enqueue)
        {
            //オーナ検索
            foreach (JsonOwner temp_JsonOwner in doGetJsonOwner(inUCSAPIControl4Enqueue))
            {
                //Download検索
                foreach (JsonDownload temp_JsonDownload in doGetDownloads_Restart(inUCSAPIControl4Enqueue, temp_JsonOwner))
                {
                    //Queueに登録するインスタンスの生成
                    QueueInstance temp_QueueInstance = new QueueInstance(this, temp_JsonOwner.OwnerID, temp_JsonOwner.OwnerCD, temp_JsonDownload);

                    //同じインスタンスがキューに存在しているかチェックする
                    if (doFindQueue_Restart(temp_QueueInstance) == true)
                    {
                        // A DownloadID already in RestartInstanceList logs warning 120 and is
                        // skipped.
                        temp_QueueInstance.WriteWarningMessage(120, temp_QueueInstance.GetInstanceInfo());
                        continue;
                    }
                    else
                    {
                        // The instance is enqueued first and only then added to
                        // RestartInstanceList.
                        base.Enqueue(temp_QueueInstance);
                        temp_QueueInstance.WriteInformationMessage(100, temp_QueueInstance.GetInstanceInfo());
                        // The list is locked while an entry is added, so the add does not overlap
                        // other code that locks the same list.
                        lock (this.RestartInstanceList)
                        {
                            this.RestartInstanceList.Add(temp_QueueInstance);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// オーナ情報を検索する。
        /// </summary>
        /// <param name="inUCSAPIControl4Enqueue"></param>
        /// <returns></returns>
        JsonOwner[] doGetJsonOwner(UCSAPIControl4Enqueue inUCSAPIControl4Enqueue)
        {
            //チェック間隔を待つ
            if (doCheckOwnerInternal() == false)
            {
                // Within the refresh interval the cached array is returned. It is never null here,
                // because the first call always takes the fetch path.
                return m_JsonOwners;
            }


            List<JsonOwner> temp_OwnerSet = new List<JsonOwner>();

            //10件毎テーブルから取得
            int temp_Skip = 0;
            Dictionary<string, string> temp_ArgumentDictionary = new Dictionary<string, string>();

            temp_ArgumentDictionary.Add("Skip", string.Empty);
            temp_ArgumentDictionary.Add("Count", 10.ToString());
            UCSResultInfo temp_UCSResultInfo;
            JsonOwners temp_JsonOwners;
            do
            {
                temp_ArgumentDictionary["Skip"] = (temp_Skip * 10).ToString();
                temp_Skip = temp_Skip + 1;

                // Owners come from a separate endpoint and use the same ten-per-page paging as the
                // upload and download searches.
                temp_UCSResultInfo = inUCSAPIControl4Enqueue.Get("/api/2014-11-23/Owners", temp_ArgumentDictionary);

                // A failed page stops paging, and the owners gathered so far still replace the
                // cache.
                if (temp_UCSResultInfo.HttpStatus != System.Net.HttpStatusCode.OK)
                {
                    //エラーが発生したら処理を終了する。
                    break;
                }

                temp_JsonOwners = JsonOwners.GetObject(temp_UCSResultInfo.Content);

                temp_OwnerSet.AddRange(temp_JsonOwners.Owners);

            } while (temp_JsonOwners.hasNext);

            // The cache is replaced even when the fetch was partial or empty, and it is kept until
            // the next refresh.
            m_JsonOwners = temp_OwnerSet.ToArray();

            return m_JsonOwners;
        }

        /// <summary>
        /// オーナ検索抑止確認
        /// </summary>
        /// <returns>true:検索してよし、false:検索を抑止せよ</returns>
        bool doCheckOwnerInternal()
        {
            // The first call schedules the next refresh at now plus the interval and allows the
            // fetch.
            UTCDateTime tempNow = UTCDateTime.NowDateTime;

            if (m_JsonOwners == null)
            {
                m_NextRefreshTime_JsonOwners = new UTCDateTime(tempNow.DateTime.AddSeconds(INIDownload.INIInstance.CheckOwnerIntervalSeconds));
                return true;
            }

            // Before the scheduled time, the search is suppressed and the cached owners are
            // reused.
            if (m_NextRefreshTime_JsonOwners.DateTime > tempNow.DateTime)
            {
                return false;
            }

            // The next refresh is counted from the previous scheduled time, not from now. For
            // example, with a 300-second interval, a refresh scheduled at 10:00:00 that runs at
            // 10:02:00 schedules the next one for 10:05:00.
            m_NextRefreshTime_JsonOwners = new UTCDateTime(m_NextRefreshTime_JsonOwners.DateTime.AddSeconds(INIDownload.INIInstance.CheckOwnerIntervalSeconds));
            return true;
        }
        /// <summary>
        /// Cached owner list; null until the first fetch, which is what makes doCheckOwnerInternal
        /// allow that fetch.
        /// </summary>
        JsonOwner[] m_JsonOwners;
        /// <summary>
        /// When the owner cache may next be refreshed; meaningful only once m_JsonOwners is set.
        /// </summary>
        UTCDateTime m_NextRefreshTime_JsonOwners;

        /// <summary>
        /// 再起動対象Downloadを検索する。
        /// </summary>
        /// <param name="inUCSAPIControl4Enqueue"></param>
        /// <param name="inJsonOwner"></param>
        /// <returns></returns>
        JsonDownload[] doGetDownloads_Restart(UCSAPIControl4Enqueue inUCSAPIControl4Enqueue, JsonOwner inJsonOwner)
        {
            Dictionary<string, string> temp_ArgumentDictionary = new Dictionary<string, string>();
            // Only this host's downloads are requested, filtered on the Restart status code cast
            // to its integer value.
            temp_ArgumentDictionary.Add("HostID", DTSEnvironments.Instance.HostID);
            temp_ArgumentDictionary.Add("Status", ((int)DownloadStatusCode.Restart).ToString());
            temp_ArgumentDictionary.Add("SortOrder", "100");

            return doGetDownloads(inUCSAPIControl4Enqueue, string.Format("/dtsapi/2017-12-27/Owners/{0}/Downloads", inJsonOwner.OwnerID), temp_ArgumentDictionary);
        }

        /// <summary>
        /// Queueに同じDownloadの登録確認
        /// </summary>
        /// <param name="inNewQueueInstance">Queue内のDownloadと比較するDownload情報</param>
        /// <returns>true:Queue内に見つかった、false:見つからない</returns>
        bool doFindQueue_Restart(QueueInstance inNewQueueInstance)
        {
            // Every entry is compared by DownloadID, so the cost grows with the number of restart
            // instances held.
            foreach (QueueInstance temp_QueueInstance in this.RestartInstanceList)
            {
                if (inNewQueueInstance.JsonDownload.DownloadID == temp_QueueInstance.JsonDownload.DownloadID)
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region SQW:ThreadCheckEventArgs
        /// <summary>
        /// スレッドチェックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void ThreadCheckEvent(object sender, NTServiceThreadCheckEventArgs e)
        {
        }
        #endregion

        #region SQW：StopRequestEvent
        /// <summary>
        /// 停止要求時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void StopRequestEvent(object sender, NTServiceStopRequestEventArgs e)
        {
        }
        #endregion

        #region SQW:Dispose
        private IContainer components = null;

        /// <summary>
        /// Dispose側
        /// </summary>
        /// <param name="disposing">disposing</param>
        protected override void Dispose(bool disposing)
        {
            // The components container is disposed only on an explicit dispose, and only when it
            // exists.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region SQW:InitializeComponent
        /// <summary>
        /// InitializeComponent:
        /// </summary>
        private void InitializeComponent()
        {
            this.ServiceName = "DTS Download Service";

        }
        #endregion

    }
}
