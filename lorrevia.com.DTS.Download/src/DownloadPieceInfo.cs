/*
 * Tracks one piece of a multi-threaded download: its key record, how many fragments it splits
 * into, how many are done, a lazily allocated piece buffer and a hash taken from an S3 response
 * header. Worker threads report finished fragments through CountupDownloadedCount, and
 * DownloadComplete compares that count with FragmentCount.
 */
using System;
using System.Linq;
using System.Text;

namespace lorrevia.com.DTS.Download {
	/// <summary>マルチスレッドダウンロード用ダウンロード断片の情報</summary>
	public class DownloadPieceInfo {
		/// <summary>鍵情報</summary>
		public Common.KeyRec KeyRec { get; private set; }
		/// <summary>断片長さ</summary>
		public int FragmentLength { get; private set; }
		/// <summary>断片数</summary>
		public int FragmentCount { get; private set; }
		/// <summary>ダウンロード済み断片数</summary>
		private int m_DownloadFragmentCount;
		/// <summary>ダウンロード済み断片数</summary>
		public int DownloadFragmentCount {
			get {
				return m_DownloadFragmentCount;
			}
		}
		/// <summary>ダウンロード済み断片数</summary>
		public void CountupDownloadedCount() {
			//ダウンロード済み数カウントアップ
			System.Threading.Interlocked.Add(ref m_DownloadFragmentCount, 1);
		}
		/// <summary>ダウンロード完了フラグ</summary>
		public Boolean DownloadComplete {
			// Completion needs exact equality, so a count that went past FragmentCount reads as
			// incomplete.
			get {
				//フラグ値を返す
				if (FragmentCount == DownloadFragmentCount) {
					return true;
				} else {
					return false;
				}
			}
		}
		/// <summary>断片配列</summary>
		private byte[] m_Piece;
		/// <summary>断片配列</summary>
		public byte[] Piece {
			get {
				// Double-checked locking on KeyRec makes concurrent first reads allocate a single
				// buffer of SavePieceLength bytes.
				if (m_Piece == null) {
					lock(KeyRec) {
						if (m_Piece == null) {
							m_Piece = new byte[KeyRec.SavePieceLength];
						}
					}
				}
				return m_Piece;
			}
			set {
				// The setter replaces the buffer without the lock. Setting null makes the next
				// read allocate a fresh buffer.
				m_Piece = value;
			}
		}
		/// <summary>ヘッダHash値</summary>
		public String HeaderHash { get; private set; }
		/// <summary>ヘッダHash値設定</summary>
		/// <param name="inDownloadControl">ダウンロード情報</param>
		/// <param name="inS3ResultInfo">S3制御結果情報</param>
		public void SetHeadHash(DownloadControl inDownloadControl, AWS.Common.S3ResultInfo inS3ResultInfo) {
			// A response without the hash header throws UserException naming region, bucket and
			// key, and leaves HeaderHash unchanged.
			if (!inS3ResultInfo.Headers.ContainsKey(Common.DTSEnvironments.S3Header_Hash)) {
				StringBuilder msgBuilder = new StringBuilder();
				msgBuilder.Append("Head Error(Hash Header Not Found) : ");
				msgBuilder.Append(inDownloadControl.StorageAccessInfo.S3RegionSystemName);
				msgBuilder.Append("/");
				msgBuilder.Append(inDownloadControl.StorageAccessInfo.S3BucketName);
				msgBuilder.Append("/");
				msgBuilder.Append(KeyRec.AccessKey);
				throw new Bridge.Common.UserException(msgBuilder.ToString());
			}
			HeaderHash = inS3ResultInfo.Headers[Common.DTSEnvironments.S3Header_Hash];
		}
		/// <summary>マルチスレッドダウンロード用ダウンロード断片の情報</summary>
		/// <param name="inKeyRec">鍵情報</param>
		/// <param name="inFragmentLength">断片長さ</param>
		public DownloadPieceInfo(Common.KeyRec inKeyRec, int inFragmentLength) {
			KeyRec = inKeyRec;
			FragmentLength = inFragmentLength;
			// Example: SavePieceLength 10000 with fragment length 4096 gives 2 whole fragments; the
			// check below then adds one for the 1808-byte remainder. FragmentLength must not be
			// zero.
			FragmentCount = KeyRec.SavePieceLength / FragmentLength;
			if (FragmentLength * FragmentCount != KeyRec.SavePieceLength) {
				FragmentCount++;
			}
			// A new piece starts with no fragments counted, no buffer and no hash.
			m_DownloadFragmentCount = 0;
			m_Piece = null;
			HeaderHash = null;
		}
	}
}
