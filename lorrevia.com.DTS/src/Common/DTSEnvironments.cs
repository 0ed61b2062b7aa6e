using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.DTS.Common
{
    /// <summary>
    /// DTS環境情報
    /// </summary>
    public class DTSEnvironments
    {
        /// <summary>
        /// S3 オブジェクトのハッシュ値を持つヘッダ名
        /// </summary>
        public const string S3Header_Hash = "x-amz-meta-dts-hash";

        /// <summary>
        /// ホストID のキー名
        /// </summary>
        private const string c_HostID = "HostID";

        /// <summary>
        /// DTS環境情報
        /// </summary>
        private static DTSEnvironments s_DTSEnvironments = null;

        /// <summary>
        /// DTS環境情報オブジェクト
        /// </summary>
        public static DTSEnvironments Instance
        {
            get
            {
                if (s_DTSEnvironments == null)
                {
                    using (new WaitMutex("lorrevia.com.DTS.Common.DTSEnvironments"))
                    {
                        if (s_DTSEnvironments == null)
                        {
                            s_DTSEnvironments = new DTSEnvironments();
                        }
                    }
                }
                return s_DTSEnvironments;
            }
        }

        /// <summary>
        /// INIファイルフォルダ (&lt;root&gt;/DTS/INI)
        /// </summary>
        public DirectoryInfo INIFolderInfo { get; private set; }

        /// <summary>
        /// このホストのID (書式なしGUID)
        /// </summary>
        public string HostID { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        private DTSEnvironments()
        {
            INIFolderInfo = BRGEnvironments.GetSystemFolder("DTS", "INI");
            // The host ID is made on first use and kept, so the server sees the same host after a restart.
            INIFile iniFile = new INIFile(INIFolderInfo.FullName, INIDTSEnvironments.c_FileName, false, false);
            HostID = iniFile[c_HostID].GetStringSingleValue(string.Empty);
            if (!GUID.CheckGUIDString_UnFormat(HostID))
            {
                HostID = GUID.GetGUID();
                iniFile[c_HostID].SetStringSingleValue(HostID);
                iniFile.Save("DTS");
            }
        }

        /// <summary>
        /// ピースのハッシュ値 (SHA-256, 小文字16進)
        /// </summary>
        /// <param name="inPiece">平文のピース</param>
        /// <returns>ハッシュ値</returns>
        public static string GetHash(byte[] inPiece)
        {
            using (SHA256 sha256 = SHA256.Create())
            {
                return string.Concat(sha256.ComputeHash(inPiece).Select(b => b.ToString("x2")));
            }
        }
    }
}
