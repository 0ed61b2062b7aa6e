/*
 * Keeps per-owner, per-dataset status for the download service in an INI file in the DTS INI
 * folder, named from c_FileName. The file holds a NextFromTime value and a list of saved instances
 * keyed by upload ID. The constructor loads both, and each setter call or list change rewrites the
 * whole file through doSave while holding a lock on the INIFile object.
 */
using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Common;
using System.Collections.Generic;
using System.IO;

namespace lorrevia.com.DTS.Download
{
  public class INIDownloadSRV_Status_Dataset
  {
    private const string c_NextFromTime = "NextFromTime";
    private UTCDateTime m_NextFromTime;
    private const string c_SavedInstances = "SavedInstances";
    private List<SavedInstance> m_SavedInstanceList;

    public const string c_FileName = "DTSDownloadSRV_Status_{0}_{1}.ini";

    private INIFile m_INIFile;
    public INIFile INIFile { get { return m_INIFile; } }

    public string OwnerCD { get; private set; }
    public string DatasetID { get; private set; }

    public UTCDateTime NextFromTime
    {
      get
      {
        return m_NextFromTime;
      }
      set
      {
        lock (m_INIFile)
        {
          m_NextFromTime = value;
          m_INIFile[c_NextFromTime].SetUTCDateTimeSingleValue(m_NextFromTime);
          doSave();
        }
      }
    }

    /// <summary>
    /// Returns a copy taken under the lock, so callers can iterate it while other threads add or
    /// remove instances.
    /// </summary>
    public SavedInstance[] SavedInstances { get { lock (m_INIFile) { return m_SavedInstanceList.ToArray(); } } }

    public void AddInstance(RunModeCode inRunMode, string inUploadID)
    {
      lock (m_INIFile)
      {
        m_SavedInstanceList.Add(new SavedInstance(inRunMode, inUploadID));
        doSave();
      }
    }

    /// <summary>
    /// The lookup runs before the lock. If no instance has this UploadID, nothing is removed but
    /// the file is still saved.
    /// </summary>
    public void RemoveInstance(string inUploadID)
    {
      var instance = GetSavedInstance(inUploadID);

      lock (m_INIFile)
      {
        m_SavedInstanceList.Remove(instance);
        doSave();
      }
    }

    /// <summary>
    /// Searches a snapshot and returns the first match. AddInstance doesn't check for duplicates,
    /// so with a repeated upload ID only the first is found; returns null if there is none.
    /// </summary>
    public SavedInstance GetSavedInstance(string inUploadID)
    {
      foreach (SavedInstance i in SavedInstances)
      {
        if (i.UploadID == inUploadID)
        {
          return i;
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

    public INIDownloadSRV_Status_Dataset(string inOwnerCD, string inDatasetID)
    {
      OwnerCD = inOwnerCD;
      DatasetID = inDatasetID;

      m_INIFile = new INIFile(DTSEnvironments.Instance.INIFolderInfo.FullName, string.Format(c_FileName, OwnerCD, DatasetID), false, false);

      // A missing NextFromTime entry yields null.
      m_NextFromTime = m_INIFile[c_NextFromTime].GetUTCDateTimeSingleValue((UTCDateTime)null);
      m_SavedInstanceList = new List<SavedInstance>();

      foreach (string i in m_INIFile[c_SavedInstances].Params)
      {
        m_SavedInstanceList.Add(new SavedInstance(i));
      }
    }

    private void doSave()
    {
      m_INIFile[c_NextFromTime].SetUTCDateTimeSingleValue(m_NextFromTime);
      string[] strings = new string[m_SavedInstanceList.Count];
      for (int i = 0; i < strings.Length; i++)
      {
        strings[i] = m_SavedInstanceList[i].EncodeString;
      }
      m_INIFile[c_SavedInstances].Params = strings;
      m_INIFile.Save("DTS");
    }

    /// <summary>
    /// Deletes only the file on disk; the in-memory values stay, and a later save through this
    /// object writes the file again.
    /// </summary>
    public void Remove()
    {
      var filePath = m_INIFile.INIAttribute.FilePath;
      if (File.Exists(filePath))
      {
        File.Delete(filePath);
      }
    }

  }
}
