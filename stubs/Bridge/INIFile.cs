// Stand-in for the maker's library lorrevia.com.Bridge.Common (not available): INI files as plain
// "key=value" text (a multi-value key is the same key on several lines), cross-process locks and UTC time.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace lorrevia.com.Bridge.Common
{
    public class INIAttribute
    {
        public string FilePath { get; internal set; }
    }

    /// <summary>One key of an INI file.</summary>
    public class INIEntry
    {
        internal List<string> Values = new List<string>();
        internal bool Dirty;

        private string doSingle()
        {
            return Values.Count == 0 ? null : Values[0];
        }

        private void doSet(params string[] inValues)
        {
            Values = new List<string>(inValues);
            Dirty = true;
        }

        public int GetIntSingleValue(int inDefault)
        {
            int value;
            return int.TryParse(doSingle(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : inDefault;
        }

        public void SetIntSingleValue(int inValue)
        {
            doSet(inValue.ToString(CultureInfo.InvariantCulture));
        }

        public int? GetIntSingleValue_Nullable()
        {
            int value;
            return int.TryParse(doSingle(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : (int?)null;
        }

        public void SetIntSingleValue_Nullable(int? inValue)
        {
            doSet(inValue == null ? string.Empty : inValue.Value.ToString(CultureInfo.InvariantCulture));
        }

        public string GetStringSingleValue(string inDefault)
        {
            return doSingle() ?? inDefault;
        }

        public void SetStringSingleValue(string inValue)
        {
            doSet(inValue ?? string.Empty);
        }

        public bool GetBoolSingleValue(bool inDefault)
        {
            bool value;
            return bool.TryParse(doSingle(), out value) ? value : inDefault;
        }

        public void SetBoolSingleValue(bool inValue)
        {
            doSet(inValue.ToString());
        }

        public UTCDateTime GetUTCDateTimeSingleValue(UTCDateTime inDefault)
        {
            string text = doSingle();
            return string.IsNullOrEmpty(text) ? inDefault : UTCDateTime.Parse(text);
        }

        public void SetUTCDateTimeSingleValue(UTCDateTime inValue)
        {
            doSet(inValue == null ? string.Empty : inValue.SaveDateTimeWithMillisec);
        }

        public string[] Params
        {
            get { return Values.ToArray(); }
            set { doSet(value ?? new string[0]); }
        }
    }

    public class INIFile
    {
        private Dictionary<string, INIEntry> m_Entries;
        private DateTime m_LoadedWriteTime;

        public INIAttribute INIAttribute { get; private set; }

        public INIFile(string inFolderPath, string inFileName, bool raiseIfNotExists, bool doCreate = false)
        {
            INIAttribute = new INIAttribute { FilePath = Path.Combine(inFolderPath, inFileName) };
            if (!File.Exists(INIAttribute.FilePath))
            {
                if (raiseIfNotExists)
                {
                    throw new FileNotFoundException("INI file not found", INIAttribute.FilePath);
                }
                if (doCreate)
                {
                    Directory.CreateDirectory(inFolderPath);
                    File.WriteAllText(INIAttribute.FilePath, string.Empty);
                }
            }
            doLoad();
        }

        public INIEntry this[string inKey]
        {
            get
            {
                INIEntry entry;
                if (!m_Entries.TryGetValue(inKey, out entry))
                {
                    entry = new INIEntry();
                    m_Entries.Add(inKey, entry);
                }
                return entry;
            }
        }

        private static Dictionary<string, INIEntry> doRead(string inPath)
        {
            // Keys compare case-sensitively here, because this is a plain Dictionary with the
            // default comparer. The Windows profile API matches INI keys without regard to case.
            Dictionary<string, INIEntry> entries = new Dictionary<string, INIEntry>();
            if (!File.Exists(inPath))
            {
                return entries;
            }
            foreach (string line in File.ReadAllLines(inPath, Encoding.UTF8))
            {
                int separator = line.IndexOf('=');
                // Lines without '=' are skipped, so section headers such as [Name] are dropped. A
                // key that appears under several sections therefore merges into one multi-value
                // key, unlike the common INI format, where sections keep same-named keys apart.
                // Lines starting with ';' are skipped, but a line such as "#a=b" is read as key
                // "#a".
                if (separator <= 0 || line.StartsWith(";"))
                {
                    continue;
                }
                string key = line.Substring(0, separator).Trim();
                INIEntry entry;
                if (!entries.TryGetValue(key, out entry))
                {
                    entry = new INIEntry();
                    entries.Add(key, entry);
                }
                entry.Values.Add(line.Substring(separator + 1));
            }
            return entries;
        }

        private void doLoad()
        {
            m_Entries = doRead(INIAttribute.FilePath);
            m_LoadedWriteTime = File.Exists(INIAttribute.FilePath) ? File.GetLastWriteTimeUtc(INIAttribute.FilePath) : DateTime.MinValue;
        }

        /// <summary>Reloads the file when it changed on disk; true when it did.</summary>
        public bool Refresh()
        {
            DateTime writeTime = File.Exists(INIAttribute.FilePath) ? File.GetLastWriteTimeUtc(INIAttribute.FilePath) : DateTime.MinValue;
            if (writeTime == m_LoadedWriteTime)
            {
                return false;
            }
            doLoad();
            return true;
        }

        /// <summary>Writes the keys set since the last load into the file as it is on disk now, keeping the others.</summary>
        public void Save(string inSystemCD)
        {
            using (new WaitMutex(INIAttribute.FilePath))
            {
                Dictionary<string, INIEntry> onDisk = doRead(INIAttribute.FilePath);
                foreach (KeyValuePair<string, INIEntry> pair in m_Entries.Where(p => p.Value.Dirty))
                {
                    onDisk[pair.Key] = pair.Value;
                    pair.Value.Dirty = false;
                }
                // Only parsed key=value pairs are written back, so comment lines, blank lines and
                // section headers are lost on every save. WritePrivateProfileString, by contrast,
                // rewrites the one key and keeps the rest of the file.
                StringBuilder text = new StringBuilder();
                foreach (KeyValuePair<string, INIEntry> pair in onDisk)
                {
                    foreach (string value in pair.Value.Values)
                    {
                        text.Append(pair.Key).Append('=').Append(value).Append(Environment.NewLine);
                    }
                }
                Directory.CreateDirectory(Path.GetDirectoryName(INIAttribute.FilePath));
                File.WriteAllText(INIAttribute.FilePath, text.ToString(), new UTF8Encoding(false));
            }
            doLoad();
        }
    }

    /// <summary>A named lock held across processes: an exclusively opened file under the temp folder.</summary>
    public class WaitMutex : IDisposable
    {
        private FileStream m_Lock;

        public WaitMutex(string inName)
        {
            m_Lock = OpenLockFile(inName, 0, Timeout.Infinite);
        }

        /// <summary>Opens lock file inName.inSlot exclusively, retrying until inWaitMilliseconds pass (-1: forever).</summary>
        internal static FileStream OpenLockFile(string inName, int inSlot, int inWaitMilliseconds)
        {
            string folder = Path.Combine(Path.GetTempPath(), "lorrevia.com.locks");
            Directory.CreateDirectory(folder);
            string fileName = string.Concat(inName.Select(c => char.IsLetterOrDigit(c) || c == '.' ? c : '_')) + "." + inSlot.ToString() + ".lock";
            DateTime limit = DateTime.UtcNow.AddMilliseconds(inWaitMilliseconds);
            while (true)
            {
                try
                {
                    return new FileStream(Path.Combine(folder, fileName), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                }
                catch (IOException)
                {
                    if (inWaitMilliseconds >= 0 && DateTime.UtcNow >= limit)
                    {
                        return null;
                    }
                    Thread.Sleep(20);
                }
            }
        }

        public void Dispose()
        {
            if (m_Lock != null)
            {
                m_Lock.Dispose();
                m_Lock = null;
            }
        }
    }

    /// <summary>A named limit of inCount holders across processes: one lock file a slot.</summary>
    public class WaitSemaphore : IDisposable
    {
        private FileStream m_Slot;

        public WaitSemaphore(string inName, int inCount)
        {
            while (m_Slot == null)
            {
                for (int slot = 0; slot < inCount && m_Slot == null; slot++)
                {
                    m_Slot = WaitMutex.OpenLockFile(inName, slot, 0);
                }
                if (m_Slot == null)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public void Dispose()
        {
            if (m_Slot != null)
            {
                m_Slot.Dispose();
                m_Slot = null;
            }
        }
    }

    /// <summary>A point in time in UTC.</summary>
    public class UTCDateTime
    {
        private const string c_Format = "yyyyMMddHHmmssfff";

        public DateTime DateTime { get; private set; }

        public UTCDateTime(DateTime inDateTime)
        {
            DateTime = DateTime.SpecifyKind(inDateTime, DateTimeKind.Utc);
        }

        public static UTCDateTime NowDateTime
        {
            get { return new UTCDateTime(DateTime.UtcNow); }
        }

        /// <summary>yyyyMMddHHmmssfff, as written to INI files and query arguments.</summary>
        public string SaveDateTimeWithMillisec
        {
            get { return DateTime.ToString(c_Format, CultureInfo.InvariantCulture); }
        }

        public static UTCDateTime Parse(string inText)
        {
            return new UTCDateTime(DateTime.ParseExact(inText, c_Format, CultureInfo.InvariantCulture));
        }
    }
}
