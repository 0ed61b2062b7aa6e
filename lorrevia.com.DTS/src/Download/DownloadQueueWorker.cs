/*
 * Fetches one fragment of a piece from an S3 bucket per queue item, assembles the fragments into a
 * shared piece buffer, checks the finished piece against a stored hash and writes pieces out
 * strictly in position order. CallS3_1st gets the bytes, retrying only when pipeline download is
 * allowed. CallS3_2nd issues a HEAD only for the last fragment of a multi-fragment piece, so that
 * the header hash is available for it. AfterS3, also only on the last fragment, waits until all
 * fragments have arrived, decodes, verifies the hash, waits for its turn to write and records
 * progress. Fragments of one piece share a DownloadPieceInfo. All workers share the queue
 * control's stop flag and write position, and the continue file under a lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using lorrevia.com.DTS.Common;
using lorrevia.com.Bridge.Common;
using lorrevia.com.AWS.Common;
using System.Net;

namespace lorrevia.com.DTS.Download {
		/// <summary>
		/// Download処理のクラス(処理単位)
		/// </summary>
	public class DownloadQueueWorker : ClientQueueWorkerBase {
		/// <summary>
		/// Supplies the bucket, region and encryption settings for every request, plus the progress
		/// counter and the continue file that AfterS3 updates.
		/// </summary>
		public DownloadControl DownloadControl { get; private set; }
		public DownloadQueueControlBase DownloadQueueControl { get; private set; }
		public DownloadQueueWorker(string inMethodName, DownloadControl inDownloadControl, DownloadQueueControlBase inDownloadQueueControl)
			: base(inMethodName) {
			this.DownloadControl = inDownloadControl;
			DownloadQueueControl = inDownloadQueueControl;
		}
		/// <summary>
		/// １ピースのダウンロード
		/// パイプラインの場合は正常終了までリトライを行なう
		/// </summary>
		/// <param name="inClientQueueInstance"></param>
		public override void CallS3_1st(ClientQueueInstanceBase inClientQueueInstance) {
			var lDownloadQueueInstance = (DownloadQueueInstance)inClientQueueInstance;
			var lResultInfo = (S3ResultInfo)null;
			int lRetryCount = 0;
			while (true) {
				// The stop flag is checked before every attempt, retries included, so a stop
				// returns quietly without throwing and without counting the fragment.
				if (DownloadQueueControl.StopRequest) { return; }
				lResultInfo = S3Client.Get(DownloadControl.StorageAccessInfo.S3BucketName, "/" + lDownloadQueueInstance.KeyRec.AccessKey,
											null, doGetCallS3_1st_Header(lDownloadQueueInstance));
				// OK answers a whole-object GET and PartialContent answers a ranged GET; any other
				// status fails or retries.
				if (lResultInfo.HttpStatus == HttpStatusCode.OK ||
					lResultInfo.HttpStatus == HttpStatusCode.PartialContent) { break; }
				if (!DownloadControl.AllowPipelineDownload) {
					//S3からの応答がエラーで、パイプラインの対象ではない→エラー
					StringBuilder lSB = new StringBuilder();
					lSB.Append("Get Error(Piece Not Found) : ");
					lSB.Append(DownloadControl.StorageAccessInfo.S3RegionSystemName);
					lSB.Append("/");
					lSB.Append(DownloadControl.StorageAccessInfo.S3BucketName);
					lSB.Append("/");
					lSB.Append(lDownloadQueueInstance.KeyRec.AccessKey);
					throw new lorrevia.com.Bridge.Common.UserException(lSB.ToString());
				}
				// The check runs before the increment, so with PipelineMaximumRetryCount = 3 the
				// failed attempts at counts 0 to 3 are retried and the next failure at count 4
				// throws: five GETs and four sleeps in all.
				if (INIDownload.INIInstance.PipelineMaximumRetryCount < lRetryCount) {
					//パイプラインでリトライ回数を超えた→エラー
					StringBuilder lSB = new StringBuilder();
					lSB.Append("Pipeline Retry Over(Piece Not Found) : ");
					lSB.Append(DownloadControl.StorageAccessInfo.S3RegionSystemName);
					lSB.Append("/");
					lSB.Append(DownloadControl.StorageAccessInfo.S3BucketName);
					lSB.Append("/");
					lSB.Append(lDownloadQueueInstance.KeyRec.AccessKey);
					throw new lorrevia.com.Bridge.Common.UserException(lSB.ToString());
				}
				lRetryCount++;
				DownloadQueueControl.WriteWarningMessage("DownloadQueueWorker/CallS3_1st", 7300);
				System.Threading.Thread.Sleep(INIDownload.INIInstance.PipelineIntervalMilliseconds);
			}
			// A single-fragment piece takes the response body as the whole piece, and its header
			// hash comes from this GET response. In the other case the fragment is copied at
			// FragmentPosition into a Piece buffer that must already exist and be large enough, or
			// Array.Copy throws.
			if (lDownloadQueueInstance.DownloadPieceInfo.FragmentCount == 1) {
				//１ファイルで１回でダウンロード出来た場合
				lDownloadQueueInstance.DownloadPieceInfo.Piece = lResultInfo.Content;
				lDownloadQueueInstance.DownloadPieceInfo.SetHeadHash(DownloadControl, lResultInfo);
			} else {
				//複数ファイルから１つのピースを生成する場合→頭の位置指定で配列にコピー
				Array.Copy(lResultInfo.Content, 0, lDownloadQueueInstance.DownloadPieceInfo.Piece,
					lDownloadQueueInstance.FragmentPosition, lResultInfo.Content.Length);
			}
			// Counting the fragment is what lets the last fragment's AfterS3, which polls
			// DownloadComplete on this same piece info, move on.
			lDownloadQueueInstance.DownloadPieceInfo.CountupDownloadedCount();
			DownloadControl.AddProgressCurrentLength(lResultInfo.Content.Length * 5);
		}
		/// <summary>
		/// Builds a fresh header set for each request. It adds encryption headers when S3
		/// server-side encoding is on and range headers over FragmentPosition and AccessDataLength
		/// for ranged items; otherwise it returns an empty dictionary.
		/// </summary>
		private Dictionary<string, string> doGetCallS3_1st_Header(DownloadQueueInstance inDownloadQueueInstance){
			Dictionary<string, string> lHeader = new Dictionary<string, string>();
			if (DownloadControl.StorageAccessInfo.S3ServerSideEncoding) {
				S3Client.SetEncryptHeaders(inDownloadQueueInstance.KeyRec.EncodeKey, lHeader);
			}

			if (inDownloadQueueInstance.RangeDownload) {
				S3Client.SetRangeHeaders(inDownloadQueueInstance.FragmentPosition, inDownloadQueueInstance.AccessDataLength, lHeader);
			}
			return lHeader;
		}
		/// <summary>
		/// ２回目のダウンロード
		/// ＝複数ファイルを１ピースにダウンロードする場合の裏ヘッダー取得
		/// パイプラインの場合はエラー扱いとなった場合、ファイルを出さない→生成されていなければリトライ
		/// </summary>
		/// <param name="inClientQueueInstance"></param>
		public override void CallS3_2nd(ClientQueueInstanceBase inClientQueueInstance) {
			var lDownloadQueueInstance = (DownloadQueueInstance)inClientQueueInstance;
			// Single-fragment pieces already have their hash from the GET. For multi-fragment
			// pieces only the last fragment asks once, so the piece is not HEADed repeatedly.
			if (lDownloadQueueInstance.DownloadPieceInfo.FragmentCount == 1) { return; }		//1つのピースで作る場合は処理しない
			if (!lDownloadQueueInstance.LastFragment) { return; }                               //複数ファイルを１ピースにする場合、最後のみ実行
			// These headers carry no range, since the HEAD is for the whole object.
			var lHeadHeader = doGetCallS3_2nd_Header(lDownloadQueueInstance);
			var lResultInfo = S3Client.Head(DownloadControl.StorageAccessInfo.S3BucketName, "/" + lDownloadQueueInstance.KeyRec.AccessKey,
											null, lHeadHeader);
			// Unlike CallS3_1st there is no retry here, and any status other than OK throws.
			if (lResultInfo.HttpStatus != HttpStatusCode.OK) {
				StringBuilder lSB = new StringBuilder();
				lSB.Append("Head Error(Piece Not Found) : ");
				lSB.Append(DownloadControl.StorageAccessInfo.S3RegionSystemName);
				lSB.Append("/");
				lSB.Append(DownloadControl.StorageAccessInfo.S3BucketName);
				lSB.Append("/");
				lSB.Append(lDownloadQueueInstance.KeyRec.AccessKey);
				throw new lorrevia.com.Bridge.Common.UserException(lSB.ToString());
			}
			lDownloadQueueInstance.DownloadPieceInfo.SetHeadHash(DownloadControl, lResultInfo);
		}
		private Dictionary<string, string> doGetCallS3_2nd_Header(DownloadQueueInstance inDownloadQueueInstance) {
			Dictionary<string, string> lHeader = new Dictionary<string, string>();
			if (DownloadControl.StorageAccessInfo.S3ServerSideEncoding) {
				S3Client.SetEncryptHeaders(inDownloadQueueInstance.KeyRec.EncodeKey, lHeader);
			}
			return lHeader;
		}
		/// <summary>
		/// 後処理
		/// １ピース完成してからライトキャッシュキューに格納する
		/// 格納しようとするがキーが使用出来ないとWaitする
		/// </summary>
		/// <param name="inClientQueueInstance"></param>
		public override void AfterS3(ClientQueueInstanceBase inClientQueueInstance) {
			var lDownloadQueueInstance = (DownloadQueueInstance)inClientQueueInstance;
			if (!lDownloadQueueInstance.LastFragment) { return; }       //複数ファイルを１ピースにする場合、最後のみ実行

			// Fragments can finish in any order on different workers. This loop holds the last
			// fragment's worker until every fragment has been counted.
			while (true) {
				if (DownloadQueueControl.StopRequest) { return; }
				if (lDownloadQueueInstance.DownloadPieceInfo.DownloadComplete) { break; }
				System.Threading.Thread.Sleep(INIDownload.INIInstance.WriteIntervalMilliseconds);
			}
			// This tests ServerSideEncoding, a different property from the S3ServerSideEncoding
			// that chose the request headers.
			if (!DownloadControl.StorageAccessInfo.ServerSideEncoding) {
				//サーバー側で暗号化を行っていない場合、クライアント側で復号化
				lDownloadQueueInstance.DownloadPieceInfo.Piece = lDownloadQueueInstance.KeyRec.Decode(lDownloadQueueInstance.DownloadPieceInfo.Piece);
			}
			var lHash = DTSEnvironments.GetHash(lDownloadQueueInstance.DownloadPieceInfo.Piece);
			// The hash is taken after decoding, so it is compared in the decoded form with the
			// value SetHeadHash stored.
			if (lHash != lDownloadQueueInstance.DownloadPieceInfo.HeaderHash) {
				StringBuilder lSB = new StringBuilder();
				lSB.Append("Head Error(Hash Header Unmatch) : ");
				lSB.Append(DownloadControl.StorageAccessInfo.S3RegionSystemName);
				lSB.Append("/");
				lSB.Append(DownloadControl.StorageAccessInfo.S3BucketName);
				lSB.Append("/");
				lSB.Append(lDownloadQueueInstance.KeyRec.AccessKey);
				lSB.Append(Environment.NewLine);
				lSB.Append("DataHash[");
				lSB.Append(lHash);
				lSB.Append("] HeaderHash[");
				lSB.Append(lDownloadQueueInstance.DownloadPieceInfo.HeaderHash);
				lSB.Append("]");
				throw new lorrevia.com.Bridge.Common.UserException(lSB.ToString());
			}
			// Pieces are written strictly in PiecePosition order. A finished piece spins here
			// until the shared write position reaches it.
			while (true) {
				if (DownloadQueueControl.StopRequest) { return; }
				if (lDownloadQueueInstance.DownloadQueueControl.CurrentWritePosition == lDownloadQueueInstance.KeyRec.PiecePosition) { break; }    //書き込むべきところだったらWriteへ
				System.Threading.Thread.Sleep(INIDownload.INIInstance.WriteIntervalMilliseconds);
			}
			lDownloadQueueInstance.DownloadQueueControl.WritePiece(lDownloadQueueInstance.DownloadPieceInfo.Piece);
			// Releases this piece's share of the queue data budget only once its bytes have been
			// written.
			ClientQueueControl.SubtractCurrentQueueDataLength(lDownloadQueueInstance.KeyRec.SavePieceLength);
			DownloadControl.AddProgressCurrentLength(lDownloadQueueInstance.KeyRec.PieceLength * 4);
			// The lock serializes workers, so each added length and file save happens whole. The
			// continue file is saved after every piece.
			lock (DownloadControl.DownloadContinueFile) {
				DownloadControl.DownloadContinueFile.AddWriteLength(lDownloadQueueInstance.KeyRec.PieceLength);
				DownloadControl.SaveContinueFile();
			}
		}
	}
}
