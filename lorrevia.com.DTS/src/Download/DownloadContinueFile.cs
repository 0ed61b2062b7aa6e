/*
 * Stores the state needed to resume a download in a small text file under the INIDownload temp
 * folder, named from the owner and download IDs. The first line is a format version. The second
 * line packs seven fields into one BSTRX string: key file path, encoded specified and command
 * info, output path, rewrite flag, temp file path and bytes written. A new download builds the
 * state in memory and writes it with Save. A resumed download is rebuilt by the loading
 * constructors, which reject a file with a missing line or a different version.
 */
using System;
using System.IO;
using System.Text;
using lorrevia.com.AWS.Common;
using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Common;
using TextReader = lorrevia.com.Bridge.Common.TextReader;
using TextWriter = lorrevia.com.Bridge.Common.TextWriter;

namespace lorrevia.com.DTS.Download
{
    /// <summary>
    /// ダウンロード継続ファイルの情報を管理するクラス
    /// </summary>
    public class DownloadContinueFile
    {
        /// <summary>
        /// 継続ファイル拡張子
        /// </summary>
        public const string c_ContinueFileExtension = ".downloadcontinue";
        /// <summary>
        /// 現在のレコードバージョン
        /// </summary>
        private const string c_CurrentFileVersion = "010000";
        /// <summary>
        /// 継続ファイルフルパス
        /// </summary>
        public string DownloadContinueFilePath { get; private set; }
        /// <summary>
        /// キーファイルパス
        /// </summary>
        public string KeyFilePath { get; private set; }
        /// <summary>
        /// 指定情報
        /// </summary>
        public SpecifiedInfo SpecifiedInfo { get; private set; }
        /// <summary>
        /// コマンド情報
        /// </summary>
        public CommandInfo CommandInfo { get; private set; }
        /// <summary>
        /// 書き込みファイルパス
        /// </summary>
        public string WriteFilePath { get; private set; }
        /// <summary>
        /// 上書きモード
        /// </summary>
        public bool Rewrite { get; private set; }
        /// <summary>
        /// テンポラリファイルパス
        /// </summary>
        public string TempFilePath { get; private set; }
        /// <summary>
        /// テンポラリファイルに書込んだ長さ
        /// </summary>
        private long m_WriteLength;
        /// <summary>
        /// テンポラリファイルに書込んだ長さ
        /// </summary>
        public long WriteLength
        {
            // Reads and AddWriteLength use Interlocked so the 64-bit count stays whole when
            // several threads add to it.
            get { return System.Threading.Interlocked.Read(ref m_WriteLength); }
        }

        /// <summary>
        /// テンポラリファイルに書込んだ長さをインクリメント
        /// </summary>
        /// <param name="inWriteLength">書込んだサイズ</param>
        public void AddWriteLength(long inWriteLength)
        {
            System.Threading.Interlocked.Add(ref m_WriteLength, inWriteLength);
        }

        /// <summary>
        /// コンストラクタ - 新規作成
        /// </summary>
        /// <param name="inDownloadControl">ダウンロード管理クラス</param>
        /// <param name="inKeyFilePath">キーファイルのパス</param>
        /// <param name="inSpecifiedInfo">指定情報</param>
        /// <param name="inCommandInfo">コマンド情報</param>
        /// <param name="inWriteFilePath">出力ファイルのパス</param>
        /// <param name="inRewrite">上書きモード(true:上書き)</param>
        public DownloadContinueFile(DownloadControl inDownloadControl, string inKeyFilePath, SpecifiedInfo inSpecifiedInfo, CommandInfo inCommandInfo, string inWriteFilePath, bool inRewrite)
        {
            doGetContinueFilePath(inDownloadControl);
            KeyFilePath = inKeyFilePath;    // キーファイルパス
            SpecifiedInfo = inSpecifiedInfo; // 指定情報
            CommandInfo = inCommandInfo; // コマンド情報
            WriteFilePath = inWriteFilePath; // 書き込みファイルパス
            Rewrite = inRewrite; // 上書きモード
            // The temp file sits in the output file's folder. A fresh GUID name is drawn until no
            // file of that name exists there; the file itself is not created here.
            string rootFolder = Path.GetDirectoryName(WriteFilePath);
            do
            {
                TempFilePath = Path.Combine(rootFolder, GUID.GetGUID() + ".tmp"); // テンポラリファイルパス
            } while (File.Exists(TempFilePath));
            // A new download starts with zero bytes written; the loading constructors take the
            // count from the file instead.
            m_WriteLength = 0;   // テンポラリファイルに書込んだサイズ
        }
        /// <summary>
        /// 継続ファイルのフルパスを取得する
        /// </summary>
        /// <param name="inDownloadControl">ダウンロード管理クラス</param>
        private void doGetContinueFilePath(DownloadControl inDownloadControl)
        {
            DownloadContinueFilePath = GetContinueFilePath(inDownloadControl.OwnerID, inDownloadControl.DownloadID);
        }
        /// <summary>
        /// 継続ファイルのフルパスを取得する
        /// </summary>
        /// <param name="inOwnerID">オーナーID</param>
        /// <param name="inDownloadID">ダウンロードID</param>
        /// <returns>継続ファイルのフルパス</returns>
        public static string GetContinueFilePath(string inOwnerID, string inDownloadID)
        {
            // Example: owner "A1" and download "42" give "A1_42.downloadcontinue" in the temp
            // folder.
            return Path.Combine(INIDownload.INIInstance.TempFolderInfo.FullName, inOwnerID + "_" + inDownloadID + c_ContinueFileExtension);
        }

        /// <summary>
        /// コンストラクタ - 継続ファイルの読込み
        /// </summary>
        /// <param name="inFilePath">継続ファイルのパス</param>
        public DownloadContinueFile(string inFilePath)
        {
            DownloadContinueFilePath = inFilePath;
            doLoad();
        }
        /// <summary>
        /// コンストラクタ - 継続ファイルの読込み
        /// </summary>
        /// <param name="inDownloadControl">ダウンロードコントロール</param>
        public DownloadContinueFile(DownloadControl inDownloadControl)
        {
            doGetContinueFilePath(inDownloadControl);
            doLoad();
        }
        /// <summary>
        /// 継続ファイルを読込む
        /// </summary>
        private void doLoad()
        {
            // The file is opened so that others may read, write and delete it while it is being
            // read.
            using (TextReader textReader = new TextReader(DownloadContinueFilePath, FileShare.Read | FileShare.Write | FileShare.Delete, Encoding.UTF8))
            {
                if (textReader.Read() == false)
                {
                    throw new UserException("Continue File 1st Read Error : " + DownloadContinueFilePath);
                }
                // Only the exact version "010000" is accepted; any other first line throws before
                // the record is parsed.
                if (textReader.Line != c_CurrentFileVersion)
                {
                    throw new UserException("Continue File Version Error : " + DownloadContinueFilePath);
                }
                if (textReader.Read() == false)
                {
                    throw new UserException("Continue File 2nd Read Error : " + DownloadContinueFilePath);
                }
                Record2ndString = textReader.Line;
            }
        }
        /// <summary>
        /// Record2ndStringを取得・設定する
        /// </summary>
        private string Record2ndString
        {
            get
            {
                // The index order here must match the setter below. A field added or moved in one
                // and not the other breaks files already saved.
                BSTRX bstrx = new BSTRX(7);

                bstrx[0] = KeyFilePath;
                bstrx[1] = SpecifiedInfo.EncodeString;
                bstrx[2] = CommandInfo.EncodeString;
                bstrx[3] = WriteFilePath;
                // bool.ToString gives "True" or "False", which bool.Parse in the setter reads
                // back.
                bstrx[4] = Rewrite.ToString();
                bstrx[5] = TempFilePath;
                bstrx[6] = m_WriteLength.ToString();

                return bstrx.Base64Extension;
            }
            set
            {
                BSTRX bstrx = new BSTRX(value, BSTRX.StringStyle.Base64Extension);

                KeyFilePath = bstrx[0];
                SpecifiedInfo = new SpecifiedInfo(bstrx[1]);
                CommandInfo = new CommandInfo(bstrx[2]);
                WriteFilePath = bstrx[3];
                Rewrite = bool.Parse(bstrx[4]);
                TempFilePath = bstrx[5];
                // bool.Parse and long.Parse throw FormatException on a damaged record, so a bad
                // second line makes the load fail.
                m_WriteLength = long.Parse(bstrx[6]);
            }
        }

        /// <summary>
        /// ファイルに保存する
        /// </summary>
        public void Save()
        {
            // FileMode.Create replaces any earlier content, and FileShare.None keeps other handles
            // out while the two lines are written in the order doLoad reads them.
            using (TextWriter textWriter = new TextWriter(DownloadContinueFilePath, FileShare.None, FileMode.Create, Encoding.UTF8))
            {
                textWriter.Write(c_CurrentFileVersion);
                textWriter.Write(Record2ndString);
            }
        }
        /// <summary>
        /// このダウンロード継続情報の情報を削除する
        /// </summary>
        public void Delete()
        {
            // Each file is removed only if it exists, so Delete can run again after a partial
            // delete. The continue file goes last, so if an earlier delete throws it remains and
            // still names the other files.
            if (File.Exists(KeyFilePath))
            {
                File.Delete(KeyFilePath);
            }
            if (File.Exists(TempFilePath))
            {
                File.Delete(TempFilePath);
            }
            if (File.Exists(DownloadContinueFilePath))
            {
                File.Delete(DownloadContinueFilePath);
            }
        }
    }
}
