/*
 * Tracks one piece of a download. It holds the piece's KeyRec and the number of
 * FragmentLength-byte fragments that cover it. It also counts how many fragments have arrived,
 * allocates a buffer of the piece's full length on first use, and keeps the hash taken from the
 * storage response header. The counter is raised with Interlocked and the buffer is created under
 * a lock, so several threads can work on the same piece.
 */
using System.Text;
using lorrevia.com.AWS.Common;
using lorrevia.com.DTS.Common;

namespace lorrevia.com.DTS.Download
{
    /// <summary>
    /// ダウンロードするピースクラス
    /// </summary>
    public class DownloadPieceInfo
    {
        /// <summary>
        /// ファイルキー情報管理
        /// </summary>
        public KeyRec KeyRec { get; private set; }
        /// <summary>
        /// フラグメント長
        /// </summary>
        public int FragmentLength { get; private set; }
        /// <summary>
        /// フラグメント数
        /// </summary>
        public int FragmentCount { get; private set; }
        /// <summary>
        /// ダウンロードしたフラグメント数
        /// </summary>
        private int m_DownloadFragmentCount;
        /// <summary>
        /// ダウンロードしたフラグメント数
        /// </summary>
        public int DownloadFragmentCount
        {
            get { return m_DownloadFragmentCount; }
        }
        /// <summary>
        /// ダウンロード済みフラグメント数をインクリメント
        /// </summary>
        public void CountupDownloadedCount()
        {
            // Interlocked keeps concurrent increments from being lost.
            System.Threading.Interlocked.Add(ref m_DownloadFragmentCount, 1);
        }
        /// <summary>
        /// ダウンロードが完了したかどうかを取得(true:完了)
        /// </summary>
        public bool DownloadComplete
        {
            get
            {
                // Completion requires an exact match; a count that went past FragmentCount would
                // never read as complete.
                if (FragmentCount == DownloadFragmentCount)
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// ピースのデータ
        /// </summary>
        private byte[] m_Piece;
        /// <summary>
        /// ピースのデータ
        /// </summary>
        public byte[] Piece
        {
            get
            {
                if (m_Piece == null)
                {
                    // Double-checked allocation locks on the KeyRec object, so only one buffer of
                    // KeyRec.SavePieceLength bytes is created even if threads ask at the same
                    // time. Any other code locking the same KeyRec waits on this lock too.
                    lock (KeyRec)
                    {
                        if (m_Piece == null)
                        {
                            m_Piece = new byte[KeyRec.SavePieceLength];
                        }
                    }
                }
                return m_Piece;
            }
            // The setter replaces the buffer without the lock; setting null lets the next get
            // allocate a new zeroed buffer.
            set { m_Piece = value; }
        }
        /// <summary>
        /// 元データのハッシュ値(S3レスポンスヘッダから取得)
        /// </summary>
        public string HeaderHash { get; private set; }
        /// <summary>
        /// レスポンスヘッダから元データのハッシュ値を取得する
        /// </summary>
        /// <param name="inDownloadControl">ダウンロード制御</param>
        /// <param name="inS3ResultInfo">結果情報</param>
        public void SetHeadHash(DownloadControl inDownloadControl, S3ResultInfo inS3ResultInfo)
        {
            // A response without the hash header throws UserException naming region, bucket and
            // access key, and HeaderHash keeps its previous value.
            if (inS3ResultInfo.Headers.ContainsKey(DTSEnvironments.S3Header_Hash) == false)
            {
                StringBuilder exceptionmessage = new StringBuilder();
                exceptionmessage.Append("Head Error(Hash Header Not Found) : ");
                exceptionmessage.Append(inDownloadControl.StorageAccessInfo.S3RegionSystemName);
                exceptionmessage.Append("/");
                exceptionmessage.Append(inDownloadControl.StorageAccessInfo.S3BucketName);
                exceptionmessage.Append("/");
                exceptionmessage.Append(KeyRec.AccessKey);
                throw new Bridge.Common.UserException(exceptionmessage.ToString());
            }

            HeaderHash = inS3ResultInfo.Headers[DTSEnvironments.S3Header_Hash];
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="inKeyRec">キーレコード</param>
        /// <param name="inFragmentLength">フラグメント長</param>
        public DownloadPieceInfo(KeyRec inKeyRec, int inFragmentLength)
        {
            KeyRec = inKeyRec;
            FragmentLength = inFragmentLength;
            // Integer division rounds down, and one is added when the fragments fall short of the
            // piece. Example: 10,000,000 bytes in 4,194,304-byte fragments gives 2, and 2 ×
            // 4,194,304 = 8,388,608 falls short, so FragmentCount is 3. A FragmentLength of zero
            // throws DivideByZeroException.
            FragmentCount = KeyRec.SavePieceLength / FragmentLength;
            if ((FragmentLength * FragmentCount) != KeyRec.SavePieceLength)
            {
                FragmentCount += 1;
            }
            m_DownloadFragmentCount = 0;
            m_Piece = null;
            HeaderHash = null;
        }
    }
}
