/*
 * Keeps a dataset's download status in its own INI file: a NextFromTime timestamp and a list of
 * SavedInstance entries. Every change runs under a lock on the INIFile object and rewrites the
 * whole file at once through doSave, so there are no pending changes to save later. Reads of the
 * list return a copy taken under that lock.
 */
using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Common;
using System.Collections.Generic;

namespace lorrevia.com.DTS.Download
{
	public class INIDownloadSRV_Status_Dataset
	{
		public const string c_FileName = "DTSDownloadSRV_Status_{0}_{1}.ini";

		//コンストラクタで生成される
		private INIFile m_INIFile = null;
		public INIFile INIFile { get { return m_INIFile; } }

		// 
		// 各変数の管理
		//
		#region "変数管理"


		public string OwnerCD { get; private set; }
		public string DatasetID { get; private set; }

		private const string c_NextFromTime = "NextFromTime";
		private UTCDateTime m_NextFromTime = null;

		public UTCDateTime NextFromTime
		{
			get { return m_NextFromTime; }
			set
			{
				// The lock on m_INIFile serializes this write with AddInstance, RemoveInstance and
				// the SavedInstances copy.
				lock (m_INIFile)
				{
					m_NextFromTime = value;
					m_INIFile[c_NextFromTime].SetUTCDateTimeSingleValue(m_NextFromTime);
					doSave();
				}
			}
		}

		private const string c_SavedInstances = "SavedInstances";
		private List<SavedInstance> m_SavedInstanceList = null;

		public SavedInstance[] SavedInstances
		{
			get
			{
				// Returns a copy, taken under the lock, so callers can enumerate it while other
				// calls add or remove instances.
				lock(m_INIFile)
				{
					return m_SavedInstanceList.ToArray();
				}
			}
		}

		public void AddInstance(RunModeCode inRunMode, string inUploadID)
		{
			lock(m_INIFile)
			{
				m_SavedInstanceList.Add(new SavedInstance(inRunMode, inUploadID));
				doSave();
			}
		}

		public void RemoveInstance(string inUploadID)
		{
			// The lookup runs outside the lock. If no entry matches, null is passed to
			// List.Remove, which removes nothing, and the file is still saved.
			var tSavedInstance = GetSavedInstance(inUploadID);
			lock(m_INIFile)
			{
				m_SavedInstanceList.Remove(tSavedInstance);
				doSave();
			}
		}

		public SavedInstance GetSavedInstance(string inUploadID)
		{
			// Iterates over a locked copy and returns the first entry whose UploadID matches
			// exactly, or null when none matches.
			foreach (var y in SavedInstances)
			{
				if (y.UploadID == inUploadID)
				{
					return y;
				}
			}

			return null;
		}

		public bool FindSavedInstance(string inUploadID)
		{
			if (GetSavedInstance(inUploadID) == null)
			{
				return false;
			}

			return true;
		}
		#endregion			

		public INIDownloadSRV_Status_Dataset(string inOwnerCD, string inDatasetID)
		{
			OwnerCD = inOwnerCD;
			DatasetID = inDatasetID;
			m_INIFile = new INIFile(DTSEnvironments.Instance.INIFolderInfo.FullName, string.Format(c_FileName, OwnerCD, DatasetID), raiseIfNotExists: false, doCreate: false);
			// Null is passed as the fallback, so an absent key leaves NextFromTime null.
			m_NextFromTime = m_INIFile[c_NextFromTime].GetUTCDateTimeSingleValue((UTCDateTime)null);
			m_SavedInstanceList = new List<SavedInstance>();
			// Each parameter line under the SavedInstances key holds one encoded entry, decoded by
			// the SavedInstance string constructor.
			foreach (var tString in m_INIFile[c_SavedInstances].Params)
			{
				m_SavedInstanceList.Add(new SavedInstance(tString));
			}
		}

		/// <summary>
		/// Callers hold the lock. It rebuilds both keys from memory, writing each entry's
		/// EncodeString in list order, then saves the file.
		/// </summary>
		private void doSave()
		{
			m_INIFile[c_NextFromTime].SetUTCDateTimeSingleValue(m_NextFromTime);

			var tStrings = new string[m_SavedInstanceList.Count];
			for (int x = 0; x < tStrings.Length; x++)
			{
				tStrings[x] = m_SavedInstanceList[x].EncodeString;
			}

			m_INIFile[c_SavedInstances].Params = tStrings;
			m_INIFile.Save("DTS");
		}

		public void Remove()
		{
			var tPath = m_INIFile.INIAttribute.FilePath;
			if (System.IO.File.Exists(tPath)) System.IO.File.Delete(tPath);
		}

	}
}
