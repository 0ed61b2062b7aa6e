/*
 * Holds the download service's settings read from one INI file, as a process-wide singleton
 * created under a named mutex. doLoad reads each scalar setting straight into a field, and each
 * property setter raises a per-setting flag only when the value really changes. Updated reports
 * whether any flag, or any dataset object, is dirty. Dataset entries are kept twice: as a sorted
 * string list that is written to the INI file, and as dataset objects built lazily from that list.
 * Save writes only the flagged values, saves each dataset, saves the file, calls Remove on dropped
 * datasets and clears the flags; Refresh reloads everything when a file reports a change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Common;

namespace lorrevia.com.DTS.Download {
    public class INIDownloadSRV {
        /// <summary>
        /// Name of the mutex that guards creation of the singleton in INIInstance.
        /// </summary>
        private const String c_WaitMutexString = "lorrevia.com.DTS.Download.INIDownloadSRV";
        private static INIDownloadSRV s_INIDownloadSRV;
        public const String c_FileName = "DTSDownloadSRV.ini";
        /// <summary>
        /// Backing INI file opened in the constructor; every setting is read from it in doLoad and
        /// written to it in Save.
        /// </summary>
        private INIFile m_INIFile;

        private const String c_ServiceStartWaitSeconds_Boot = "ServiceStartWaitSeconds_Boot";
        private Int32 m_ServiceStartWaitSeconds_Boot;
        /// <summary>
        /// Flag pattern repeated for every setting below: the property setter raises it when the
        /// value changes, Updated and Save read it, and doClearUpdate clears it.
        /// </summary>
        private Boolean m_UpdatedServiceStartWaitSeconds_Boot;

        private const String c_ServiceStartWaitSeconds_Quick = "ServiceStartWaitSeconds_Quick";
        private Int32 m_ServiceStartWaitSeconds_Quick;
        private Boolean m_UpdatedServiceStartWaitSeconds_Quick;

        private const String c_OffsetSeconds = "OffsetSeconds";
        private Int32 m_OffsetSeconds;
        private Boolean m_UpdatedOffsetSeconds;

        private const String c_WorkerThreadCount = "WorkerThreadCount";
        private Int32 m_WorkerThreadCount;
        private Boolean m_UpdatedWorkerThreadCount;

        private const String c_WorkerThreadIntervalMilliSeconds = "WorkerThreadIntervalMilliSeconds";
        private Int32 m_WorkerThreadIntervalMilliSeconds;
        private Boolean m_UpdatedWorkerThreadIntervalMilliSeconds;

        private const String c_CheckEnqueueIntervalMilliSeconds = "CheckEnqueueIntervalMilliSeconds";
        private Int32 m_CheckEnqueueIntervalMilliSeconds;
        private Boolean m_UpdatedCheckEnqueueIntervalMilliSeconds;

        private const String c_HttpTimeoutSeconds = "HttpTimeoutSeconds";
        private Int32 m_HttpTimeoutSeconds;
        private Boolean m_UpdatedHttpTimeoutSeconds;

        private const String c_DatasetInfos = "DatasetInfos";
        /// <summary>
        /// Kept sorted with String.Compare whenever it is assigned, whether in doLoad or through
        /// the dataset setter.
        /// </summary>
        private String[] m_DatasetInfos;
        private Boolean m_UpdatedDatasetInfos;

        /// <summary>
        /// Lazy cache of dataset objects; null means the next read rebuilds it from DatasetInfos.
        /// </summary>
        private INIDownloadSRV_Setting_Dataset[] m_INIDownloadSRV_Setting_Datasets;

        /// <summary>
        /// Datasets dropped since the last Save or load; Save calls Remove on each of them only
        /// after the main file is saved.
        /// </summary>
        private List<INIDownloadSRV_Setting_Dataset> m_RemovedINIDownloadSRV_Setting_DatasetList;

        public static INIDownloadSRV INIInstance {
            get {
                // Double-checked creation: the outer test skips the mutex once the instance
                // exists, and the inner test stops a thread that waited on the mutex from building
                // a second instance.
                if (s_INIDownloadSRV == null) {
                    using (WaitMutex tWaitMutex = new WaitMutex(c_WaitMutexString)) {
                        if (s_INIDownloadSRV == null) {
                            s_INIDownloadSRV = new INIDownloadSRV();
                        }
                    }
                }
                return s_INIDownloadSRV;
            }
        }

        public Boolean Updated {
            get {
                // Any scalar or list flag returns true before the dataset objects are visited.
                if (m_UpdatedServiceStartWaitSeconds_Boot) {
                    return true;
                }
                if (m_UpdatedServiceStartWaitSeconds_Quick) {
                    return true;
                }
                if (m_UpdatedWorkerThreadCount) {
                    return true;
                }
                if (m_UpdatedOffsetSeconds) {
                    return true;
                }
                if (m_UpdatedWorkerThreadIntervalMilliSeconds) {
                    return true;
                }
                if (m_UpdatedCheckEnqueueIntervalMilliSeconds) {
                    return true;
                }
                if (m_UpdatedHttpTimeoutSeconds) {
                    return true;
                }
                if (m_UpdatedDatasetInfos) {
                    return true;
                }
                // Reading this property builds the dataset objects when the cache is empty, so
                // checking Updated can construct them.
                foreach (INIDownloadSRV_Setting_Dataset tINIDownloadSRV_Setting_Dataset in INIDownloadSRV_Setting_Datasets) {
                    if (tINIDownloadSRV_Setting_Dataset.Updated) {
                        return true;
                    }
                }
                return false;
            }
        }

        public Int32 ServiceStartWaitSeconds_Boot {
            get {
                return m_ServiceStartWaitSeconds_Boot;
            }

            set {
                // Assigning the current value leaves the flag alone; for example, setting 60 when
                // 60 was loaded keeps Updated false.
                if (m_ServiceStartWaitSeconds_Boot == value) {
                    return;
                }
                m_ServiceStartWaitSeconds_Boot = value;
                m_UpdatedServiceStartWaitSeconds_Boot = true;
            }
        }

        public Int32 ServiceStartWaitSeconds_Quick {
            get {
                return m_ServiceStartWaitSeconds_Quick;
            }

            set {
                if (m_ServiceStartWaitSeconds_Quick == value) {
                    return;
                }
                m_ServiceStartWaitSeconds_Quick = value;
                m_UpdatedServiceStartWaitSeconds_Quick = true;
            }
        }

        public int OffsetSeconds {
            get {
                return m_OffsetSeconds;
            }

            set {
                if (m_OffsetSeconds == value) {
                    return;
                }
                m_OffsetSeconds = value;
                m_UpdatedOffsetSeconds = true;
            }
        }

        public int WorkerThreadCount {
            get {
                return m_WorkerThreadCount;
            }

            set {
                if (m_WorkerThreadCount == value) {
                    return;
                }
                m_WorkerThreadCount = value;
                m_UpdatedWorkerThreadCount = true;
            }
        }

        public int WorkerThreadIntervalMilliSeconds {
            get {
                return m_WorkerThreadIntervalMilliSeconds;
            }

            set {
                if (m_WorkerThreadIntervalMilliSeconds == value) {
                    return;
                }
                m_WorkerThreadIntervalMilliSeconds = value;
                m_UpdatedWorkerThreadIntervalMilliSeconds = true;
            }
        }

        public int CheckEnqueueIntervalMilliSeconds {
            get {
                return m_CheckEnqueueIntervalMilliSeconds;
            }

            set {
                if (m_CheckEnqueueIntervalMilliSeconds == value) {
                    return;
                }
                m_CheckEnqueueIntervalMilliSeconds = value;
                m_UpdatedCheckEnqueueIntervalMilliSeconds = true;
            }
        }
        public Int32 HttpTimeoutSeconds {
            get {
                return m_HttpTimeoutSeconds;
            }

            set {
                if (m_HttpTimeoutSeconds == value) {
                    return;
                }
                m_HttpTimeoutSeconds = value;
                m_UpdatedHttpTimeoutSeconds = true;
            }
        }

        public String[] DatasetInfos {
            get {
                return m_DatasetInfos;
            }

            private set {
                // Equal arrays leave the flag untouched; once it is raised, it stays set until
                // Save or a reload, even if a later change restores the old list.
                if (CheckMethod.CompareStrings(m_DatasetInfos, value)) {
                    return;
                }
                m_DatasetInfos = value;
                m_UpdatedDatasetInfos = true;
            }
        }

        /// <summary>
        /// Built lazily from DatasetInfos, with one dataset object per entry, sorted by
        /// INIDownloadSRV_Setting_Dataset.Compare. doLoad replaces DatasetInfos and clears this
        /// cache, so after a Refresh the objects are built again from the new list.
        /// </summary>
        public INIDownloadSRV_Setting_Dataset[] INIDownloadSRV_Setting_Datasets {
                   get {
                // For example, DatasetInfos {"a","b"} yields two objects constructed from "a" and
                // "b", which are then ordered by Compare rather than by their strings.
                if (m_INIDownloadSRV_Setting_Datasets == null) {
                    List<INIDownloadSRV_Setting_Dataset> temp = new List<INIDownloadSRV_Setting_Dataset>();
                    foreach (String s in DatasetInfos) {
                        temp.Add(new INIDownloadSRV_Setting_Dataset(s));
                    }
                    temp.Sort(INIDownloadSRV_Setting_Dataset.Compare);
                    m_INIDownloadSRV_Setting_Datasets = temp.ToArray();
                }
                return m_INIDownloadSRV_Setting_Datasets;
            }

            private set {
                // The array is stored in the order given, and only the derived DatasetInfos is
                // re-sorted, so a dataset appended by AddINIDownloadSRV_Setting_Dataset stays last
                // until the cache is rebuilt.
                m_INIDownloadSRV_Setting_Datasets = value;
                List<String> temp = new List<String>();
                foreach (INIDownloadSRV_Setting_Dataset tINIDownloadSRV_Setting_Dataset in m_INIDownloadSRV_Setting_Datasets) {
                    temp.Add(tINIDownloadSRV_Setting_Dataset.DatasetInfo);
                }
                temp.Sort(String.Compare);
                // Goes through the DatasetInfos setter, so the list flag is raised only when the
                // sorted strings differ from the current ones.
                DatasetInfos = temp.ToArray();
            }
        }

        public void AddINIDownloadSRV_Setting_Dataset(INIDownloadSRV_Setting_Dataset inINIDownloadSRV_Setting_Dataset) {
            // Copies the current array (building it if needed), appends the new object and assigns
            // the result back so DatasetInfos is regenerated; no duplicate check is made.
            List<INIDownloadSRV_Setting_Dataset> temp = new List<INIDownloadSRV_Setting_Dataset>(INIDownloadSRV_Setting_Datasets);
            temp.Add(inINIDownloadSRV_Setting_Dataset);
            INIDownloadSRV_Setting_Datasets = temp.ToArray();
        }
        
        public void RemoveINIDownloadSRV_Setting_Dataset(INIDownloadSRV_Setting_Dataset inINIDownloadSRV_Setting_Dataset) {
            List<INIDownloadSRV_Setting_Dataset> temp = new List<INIDownloadSRV_Setting_Dataset>(INIDownloadSRV_Setting_Datasets);
            // List.Remove drops the first element equal to the argument; if none matches, the
            // array is unchanged, yet the object is still queued for Remove on the next Save.
            temp.Remove(inINIDownloadSRV_Setting_Dataset);
            INIDownloadSRV_Setting_Datasets = temp.ToArray();
            m_RemovedINIDownloadSRV_Setting_DatasetList.Add(inINIDownloadSRV_Setting_Dataset);
        }

        private INIDownloadSRV() {
            // The file is opened from the environment's INI folder before doLoad reads it.
            m_INIFile = new INIFile(DTSEnvironments.Instance.INIFolderInfo.FullName, c_FileName, false, false);
            doLoad();
        }

        private void doLoad() {
            // Fields are assigned directly rather than through the setters, so loading never
            // raises flags; the values passed here are 60 s for the boot wait, 0 s for the quick
            // wait and 30 s for the offset.
            m_ServiceStartWaitSeconds_Boot = m_INIFile[c_ServiceStartWaitSeconds_Boot].GetIntSingleValue(60);
            m_ServiceStartWaitSeconds_Quick = m_INIFile[c_ServiceStartWaitSeconds_Quick].GetIntSingleValue(0);
            m_OffsetSeconds = m_INIFile[c_OffsetSeconds].GetIntSingleValue(30);
            // Worker count and HTTP timeout take their passed values from the INIDownload
            // singleton, so reading them touches that instance.
            m_WorkerThreadCount = m_INIFile[c_WorkerThreadCount].GetIntSingleValue(INIDownload.INIInstance.MaximumRunCount);
            m_WorkerThreadIntervalMilliSeconds = m_INIFile[c_WorkerThreadIntervalMilliSeconds].GetIntSingleValue(1000);
            // 60 * 1000 ms is one minute.
            m_CheckEnqueueIntervalMilliSeconds = m_INIFile[c_CheckEnqueueIntervalMilliSeconds].GetIntSingleValue(60 * 1000);
            m_HttpTimeoutSeconds = m_INIFile[c_HttpTimeoutSeconds].GetIntSingleValue(INIDownload.INIInstance.DefaultHttpTimeoutSeconds);
            // Each param of the DatasetInfos key becomes one entry; sorting here matches the order
            // the dataset setter produces, so CompareStrings sees equal arrays when nothing has
            // really changed.
            List<String> tmp = new List<string>(m_INIFile[c_DatasetInfos].Params);
            tmp.Sort(String.Compare);
            m_DatasetInfos = tmp.ToArray();
            // Dropping the cache makes the next read rebuild the dataset objects from the reloaded
            // list, and any pending removals are discarded along with it.
            m_INIDownloadSRV_Setting_Datasets = null;
            m_RemovedINIDownloadSRV_Setting_DatasetList = new List<INIDownloadSRV_Setting_Dataset>();
            // Clears any flags raised before a Refresh, so unsaved edits are forgotten along with
            // their values.
            doClearUpdate();

        }

        /// <summary>
        /// Resets only this class's flags; the dataset objects keep their own Updated state.
        /// </summary>
        private void doClearUpdate() {
            m_UpdatedServiceStartWaitSeconds_Boot = false;
            m_UpdatedServiceStartWaitSeconds_Quick = false;
            m_UpdatedOffsetSeconds = false;
            m_UpdatedWorkerThreadCount = false;
            m_UpdatedWorkerThreadIntervalMilliSeconds = false;
            m_UpdatedCheckEnqueueIntervalMilliSeconds = false;
            m_UpdatedHttpTimeoutSeconds = false;
            m_UpdatedDatasetInfos = false;
        }

        /// <summary>
        /// Returns false and keeps the in-memory values, unsaved edits included, when no file
        /// reports a change; otherwise reloads every setting from the main file.
        /// </summary>
        public Boolean Refresh() {
            if (!doRefresh()) {
                return false;
            }
            doLoad();
            return true;
        }

        private Boolean doRefresh() {
            // Stops at the first file whose Refresh returns true, so the dataset files after it
            // are not refreshed in that call.
            if (m_INIFile.Refresh()) {
                return true;
            }
            foreach (INIDownloadSRV_Setting_Dataset tINIDownloadSRV_Setting_Dataset in INIDownloadSRV_Setting_Datasets) {
                if (tINIDownloadSRV_Setting_Dataset.INIFile.Refresh()) {
                    return true;
                }
            }
            return false;
        }

        public void Save() {
            // Only flagged keys are written, so untouched keys keep whatever the file already
            // holds.
            if (m_UpdatedServiceStartWaitSeconds_Boot) {
                m_INIFile[c_ServiceStartWaitSeconds_Boot].SetIntSingleValue(m_ServiceStartWaitSeconds_Boot);
            }
            if (m_UpdatedServiceStartWaitSeconds_Quick) {
                m_INIFile[c_ServiceStartWaitSeconds_Quick].SetIntSingleValue(m_ServiceStartWaitSeconds_Quick);
            }
            if (m_UpdatedOffsetSeconds) {
                m_INIFile[c_OffsetSeconds].SetIntSingleValue(m_OffsetSeconds);
            }
            if (m_UpdatedWorkerThreadCount) {
                m_INIFile[c_WorkerThreadCount].SetIntSingleValue(m_WorkerThreadCount);
            }
            if (m_UpdatedWorkerThreadIntervalMilliSeconds) {
                m_INIFile[c_WorkerThreadIntervalMilliSeconds].SetIntSingleValue(m_WorkerThreadIntervalMilliSeconds);
            }
            if (m_UpdatedCheckEnqueueIntervalMilliSeconds) {
                m_INIFile[c_CheckEnqueueIntervalMilliSeconds].SetIntSingleValue(m_CheckEnqueueIntervalMilliSeconds);
            }
            if (m_UpdatedHttpTimeoutSeconds) {
                m_INIFile[c_HttpTimeoutSeconds].SetIntSingleValue(m_HttpTimeoutSeconds);
            }
            if (m_UpdatedDatasetInfos) {
                // Replaces the whole param list of the key with the sorted strings.
                m_INIFile[c_DatasetInfos].Params = DatasetInfos;
            }
            // Each dataset saves itself before the main file is saved.
            foreach (INIDownloadSRV_Setting_Dataset tINIDownloadSRV_Setting_Dataset in INIDownloadSRV_Setting_Datasets) {
                tINIDownloadSRV_Setting_Dataset.Save();
            }
            m_INIFile.Save("DTS");
            // Removed datasets are handled only after the main file has been saved with a list
            // that no longer names them.
            foreach (INIDownloadSRV_Setting_Dataset tINIDownloadSRV_Setting_Dataset in m_RemovedINIDownloadSRV_Setting_DatasetList) {
                tINIDownloadSRV_Setting_Dataset.Remove();
            }
            // A fresh list, so the same datasets are not removed again on the next Save.
            m_RemovedINIDownloadSRV_Setting_DatasetList = new List<INIDownloadSRV_Setting_Dataset>();
            doClearUpdate();
        }
    }
}
