// Stand-in for the relay REST server and its storage: what it knows, computed from its data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using lorrevia.com.Bridge.Common;
using lorrevia.com.Bridge.Json;
using lorrevia.com.DTS.Json;

namespace RelayStandIn
{
    public class Owner
    {
        public string OwnerID;
        public string OwnerCD;
        public string AccessID;
        public string AccessPassword;
    }

    public class Dataset
    {
        public Owner Owner;
        public string DatasetID;
        public string DatasetCD;
        public string DatasetName;
        public DatasetTypeCode DatasetType;
        public StorageTypeCode? StorageType;
        public bool AllowDownload;
        public bool ServerSideEncoding;
    }

    /// <summary>One file of uploads/&lt;DatasetID&gt;/ (status 700) or uploading/&lt;DatasetID&gt;/ (status 100).</summary>
    public class Upload
    {
        public Dataset Dataset;
        public FileInfo File;
        public int Status;
        public string UploadID;
        public long EndTime;

        public JsonUpload ToJson()
        {
            return new JsonUpload
            {
                DatasetID = Dataset.DatasetID,
                UploadID = UploadID,
                FileName = File.Name,
                PieceLength = RelayData.c_PieceLength,
                UploadLength = File.Length,
                AllowDownload = Dataset.AllowDownload,
                Status = Status,
                UploadEndTime = (Status == RelayData.c_Status_Complete) ? EndTime : (long?)null,
            };
        }
    }

    /// <summary>A download as kept in downloads/&lt;DownloadID&gt;.json.</summary>
    [DataContract]
    public class DownloadRecord
    {
        [DataMember] public string OwnerID { get; set; }
        [DataMember] public JsonDownload Download { get; set; }
        [DataMember] public long CreateTicks { get; set; }
    }

    public class RelayData
    {
        public const int c_PieceLength = 1024 * 1024;
        public const int c_Status_Uploading = 100;
        public const int c_Status_Complete = 700;
        /// <summary>A download the agent accepted to cancel.</summary>
        public const int c_Status_Canceled = 910;
        public const string c_Bucket = "dts-standin";
        public const string c_Region = "ap-northeast-1";
        private const string c_RecordMutex = "RelayStandIn.DownloadRecords";

        public string Folder { get; private set; }

        public RelayData(string inFolder)
        {
            Folder = Path.GetFullPath(inFolder);
        }

        #region owners.txt

        /// <summary>
        /// owners.txt: "owner,OwnerCD,AccessID,AccessPassword" and
        /// "dataset,OwnerCD,DatasetID,DatasetCD,DatasetName,DatasetType,StorageType,AllowDownload,ServerSideEncoding" lines.
        /// </summary>
        public List<Dataset> LoadDatasets(out List<Owner> outOwners)
        {
            List<Owner> owners = new List<Owner>();
            List<Dataset> datasets = new List<Dataset>();
            foreach (string line in File.ReadAllLines(Path.Combine(Folder, "owners.txt")))
            {
                string[] f = line.Split(',').Select(s => s.Trim()).ToArray();
                if (f[0] == "owner" && f.Length == 4)
                {
                    owners.Add(new Owner { OwnerCD = f[1], OwnerID = Code_OwnerCD.GetID(f[1]), AccessID = f[2], AccessPassword = f[3] });
                }
                else if (f[0] == "dataset" && f.Length == 9)
                {
                    datasets.Add(new Dataset
                    {
                        Owner = owners.First(o => o.OwnerCD == f[1]),
                        DatasetID = f[2].ToUpperInvariant(),
                        DatasetCD = f[3],
                        DatasetName = f[4],
                        DatasetType = (DatasetTypeCode)int.Parse(f[5]),
                        StorageType = f[6].Length == 0 ? (StorageTypeCode?)null : (StorageTypeCode)int.Parse(f[6]),
                        AllowDownload = bool.Parse(f[7]),
                        ServerSideEncoding = bool.Parse(f[8]),
                    });
                }
            }
            outOwners = owners;
            return datasets;
        }

        #endregion

        #region uploads

        public List<Upload> LoadUploads(Dataset inDataset)
        {
            List<Upload> uploads = new List<Upload>();
            foreach (KeyValuePair<string, int> folder in new Dictionary<string, int> { { "uploads", c_Status_Complete }, { "uploading", c_Status_Uploading } })
            {
                DirectoryInfo directory = new DirectoryInfo(Path.Combine(Folder, folder.Key, inDataset.DatasetID));
                if (!directory.Exists)
                {
                    continue;
                }
                foreach (FileInfo file in directory.GetFiles())
                {
                    uploads.Add(new Upload
                    {
                        Dataset = inDataset,
                        File = file,
                        Status = folder.Value,
                        // The same file keeps the same ID when it moves from uploading/ to uploads/.
                        UploadID = Code_OwnerCD.GetID(inDataset.DatasetID + "/" + file.Name),
                        EndTime = JsonBase.GetTimeNumber(new UTCDateTime(file.LastWriteTimeUtc)),
                    });
                }
            }
            return uploads;
        }

        /// <summary>
        /// Cuts the upload into pieces stored as objects, then the data key file the same way, and gives back the
        /// key text of the key file (KeyFile2nd). Kept in state/ while the file stays as it is.
        /// </summary>
        public string PrepareKeyFile2nd(Upload inUpload)
        {
            string stateFolder = Path.Combine(Folder, "state");
            Directory.CreateDirectory(stateFolder);
            string keyPath = Path.Combine(stateFolder, inUpload.UploadID + ".keyfile2nd");
            string sourcePath = Path.Combine(stateFolder, inUpload.UploadID + ".source");
            string source = inUpload.File.Length.ToString() + "," + inUpload.File.LastWriteTimeUtc.Ticks.ToString() + "," + inUpload.Dataset.ServerSideEncoding.ToString();
            using (new WaitMutex("RelayStandIn.Prepare." + inUpload.UploadID))
            {
                if (File.Exists(keyPath) && File.Exists(sourcePath) && File.ReadAllText(sourcePath) == source)
                {
                    return File.ReadAllText(keyPath);
                }
                string dataKeyFile = doStorePieces(File.ReadAllBytes(inUpload.File.FullName), inUpload.UploadID + "/data/", inUpload.Dataset.ServerSideEncoding);
                string keyFile2nd = doStorePieces(Encoding.UTF8.GetBytes(dataKeyFile), inUpload.UploadID + "/key/", inUpload.Dataset.ServerSideEncoding);
                File.WriteAllText(keyPath, keyFile2nd);
                File.WriteAllText(sourcePath, source);
                return keyFile2nd;
            }
        }

        /// <summary>Stores each piece (AES-256-CBC with its own key and IV, or kept plain for SSE-C) and gives back their key file text.</summary>
        private string doStorePieces(byte[] inData, string inKeyPrefix, bool inServerSideEncoding)
        {
            int count = (inData.Length + c_PieceLength - 1) / c_PieceLength;
            StringBuilder keyFile = new StringBuilder();
            keyFile.Append(c_PieceLength).Append(',').Append(inData.Length).Append(',').Append(count).Append('\n');
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                for (int i = 0; i < count; i++)
                {
                    int position = i * c_PieceLength;
                    byte[] plain = new byte[Math.Min(c_PieceLength, inData.Length - position)];
                    Array.Copy(inData, position, plain, 0, plain.Length);
                    byte[] key = new byte[inServerSideEncoding ? 32 : 48];
                    random.GetBytes(key);
                    byte[] saved = inServerSideEncoding ? plain : doEncrypt(plain, key);
                    string accessKey = inKeyPrefix + (i + 1).ToString("D5");
                    Storage.Put(this, accessKey, saved, lorrevia.com.DTS.Common.DTSEnvironments.GetHash(plain), inServerSideEncoding ? Storage.KeyMD5(key) : null);
                    keyFile.Append(position).Append(',').Append(plain.Length).Append(',').Append(saved.Length).Append(',')
                        .Append(accessKey).Append(',').Append(Convert.ToBase64String(key)).Append('\n');
                }
            }
            return keyFile.ToString();
        }

        private static byte[] doEncrypt(byte[] inPlain, byte[] inKeyAndIV)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = inKeyAndIV.Take(32).ToArray();
                aes.IV = inKeyAndIV.Skip(32).ToArray();
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    return encryptor.TransformFinalBlock(inPlain, 0, inPlain.Length);
                }
            }
        }

        #endregion

        #region downloads

        private string doRecordPath(string inDownloadID)
        {
            string folder = Path.Combine(Folder, "downloads");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, inDownloadID + ".json");
        }

        public List<DownloadRecord> LoadDownloads(string inOwnerID)
        {
            string folder = Path.Combine(Folder, "downloads");
            if (!Directory.Exists(folder))
            {
                return new List<DownloadRecord>();
            }
            using (new WaitMutex(c_RecordMutex))
            {
                return Directory.GetFiles(folder, "*.json")
                    .Select(p => JsonBase.Deserialize<DownloadRecord>(File.ReadAllText(p)))
                    .Where(r => r.OwnerID == inOwnerID)
                    .OrderBy(r => r.CreateTicks).ToList();
            }
        }

        /// <summary>Changes one download under the records' lock; null when there is no such download.</summary>
        public DownloadRecord UpdateDownload(string inDownloadID, Action<DownloadRecord> inChange)
        {
            string path = doRecordPath(inDownloadID);
            using (new WaitMutex(c_RecordMutex))
            {
                if (!File.Exists(path))
                {
                    return null;
                }
                DownloadRecord record = JsonBase.Deserialize<DownloadRecord>(File.ReadAllText(path));
                inChange(record);
                File.WriteAllText(path, JsonBase.Serialize(record));
                return record;
            }
        }

        public void AddDownload(DownloadRecord inRecord)
        {
            using (new WaitMutex(c_RecordMutex))
            {
                File.WriteAllText(doRecordPath(inRecord.Download.DownloadID), JsonBase.Serialize(inRecord));
            }
        }

        #endregion
    }
}
