/*
 * Fetches one fragment of a piece from S3 per call, gathers fragments into a shared piece buffer,
 * and writes finished pieces to the output strictly in position order. CallS3_1st does a GET with
 * encryption and range headers, retrying only when pipeline download is allowed. For a piece split
 * into several fragments, CallS3_2nd runs on the last fragment and takes the expected hash from a
 * HEAD response. AfterS3, also on the last fragment, waits for every fragment, decodes client-side
 * if needed, checks the hash, waits for the shared write position to reach the piece, then writes
 * and records progress. Each wait loop returns early on StopRequest, leaving the piece unwritten.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

using lorrevia.com.Bridge.Common;
using lorrevia.com.AWS.Common;
using lorrevia.com.DTS.Common;

namespace lorrevia.com.DTS.Download {
	/// <summary>
	/// ダウンロード用WorkerControl
	/// </summary>
	public class DownloadQueueWorker : ClientQueueWorkerBase {
		/// <summary>
		/// 通信制御情報
		/// </summary>
		public DownloadControl DownloadControl { get; private set; }

		/// <summary>
		/// ダウンロードキューコントロール
		/// </summary>
		public DownloadQueueControlBase DownloadQueueControl { get; private set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="inMethodName">メソッド名(OC用)</param>
		/// <param name="inDownloadControl">通信制御情報</param>
		/// <param name="inDownloadQueueControl">ダウンロードキューコントロール</param>
		public DownloadQueueWorker(string inMethodName, DownloadControl inDownloadControl, DownloadQueueControlBase inDownloadQueueControl)
			: base(inMethodName) {
			// 通信制御情報
			DownloadControl = inDownloadControl;
			// ダウンロードキューコントロール
			DownloadQueueControl = inDownloadQueueControl;
		}

		/// <summary>
		/// S3アクセス前処理
		/// </summary>
		/// <param name="inClientQueueInstance">ダウンロードキューインスタンス</param>
		public override void CallS3_1st(ClientQueueInstanceBase inClientQueueInstance) {
			//	ダウンロードキューインスタンス
			DownloadQueueInstance inst = (DownloadQueueInstance)inClientQueueInstance;
			//	S3結果
			S3ResultInfo rslt = null;
			//	パイプライン用リトライカウント
			int pipelineRetryCount = 0;
			// Retry loop. With PipelineMaximumRetryCount 3, the GETs run with counts 0 to 4, so
			// five requests and four sleeps happen before the retry-over error.
			while(true) {
				// コンテンツ取得
				if(DownloadQueueControl.StopRequest) {
					// Stopping returns before any content is stored, so this fragment is never
					// counted as downloaded.
					return;
				}
				// The access key is prefixed with "/" to form the object path; rslt is reused
				// after the loop.
				rslt = S3Client.Get(
					// バケット名
					DownloadControl.StorageAccessInfo.S3BucketName
					// キー
					, "/" + inst.KeyRec.AccessKey
					// パラメータ
					, null
					// ヘッダ
					, doGetCallS3_1st_Header(inst)
				);
				//	アップロード済みかどうか
				if(rslt.HttpStatus == HttpStatusCode.OK || rslt.HttpStatus == HttpStatusCode.PartialContent) {
					// Both 200 and 206 count as success, since range requests answer with partial
					// content.
					break;
				}
				//	パイプラインダウンロード以外は異常終了で終了
				if(!DownloadControl.AllowPipelineDownload) {
					// Without pipeline mode, a missing piece fails on the first miss with no
					// retry.
					StringBuilder errMsg = new StringBuilder();
					errMsg.Append("Get Error(Piece Not Found) : ");
					errMsg.Append(DownloadControl.StorageAccessInfo.S3RegionSystemName);
					errMsg.Append("/");
					errMsg.Append(DownloadControl.StorageAccessInfo.S3BucketName);
					errMsg.Append("/");
					errMsg.Append(inst.KeyRec.AccessKey);
					throw new UserException(errMsg.ToString());
				}
				//	リトライ回数を超えた場合は異常終了で終了
				if(INIDownload.INIInstance.PipelineMaximumRetryCount < pipelineRetryCount) {
					StringBuilder errMsg = new StringBuilder();
					errMsg.Append("Pipeline Retry Over(Piece Not Found) : ");
					errMsg.Append(DownloadControl.StorageAccessInfo.S3RegionSystemName);
					errMsg.Append("/");
					errMsg.Append(DownloadControl.StorageAccessInfo.S3BucketName);
					errMsg.Append("/");
					errMsg.Append(inst.KeyRec.AccessKey);
					throw new UserException(errMsg.ToString());
				}
				//	リトライカウント
				pipelineRetryCount++;
				// Logs a warning before each sleep, so every retry leaves a trace.
				DownloadQueueControl.WriteWarningMessage("DownloadQueueWorker/CallS3_1st", 7300);
				//	リトライ間隔
				Thread.Sleep(INIDownload.INIInstance.PipelineIntervalMilliseconds);
			}
			// An unsplit piece takes the response body as its whole buffer and its hash from this
			// GET's headers. Otherwise the fragment is copied into the piece buffer at
			// FragmentPosition, which must already be large enough or Array.Copy throws.
			if(inst.DownloadPieceInfo.FragmentCount == 1) {
				// コンテンツ保存
				inst.DownloadPieceInfo.Piece = rslt.Content;
				//	ヘッダハッシュ保存
				inst.DownloadPieceInfo.SetHeadHash(DownloadControl, rslt);
			} else {
				// 指定位置にコピー
				Array.Copy(rslt.Content, 0, inst.DownloadPieceInfo.Piece, inst.FragmentPosition, rslt.Content.Length);
			}
			//	ダウンロード済み数インクリメント
			inst.DownloadPieceInfo.CountupDownloadedCount();
			// 進捗ハンドリング
			DownloadControl.AddProgressCurrentLength(rslt.Content.Length * 5);
		}

		/// <summary>
		/// S3アクセスヘッダ情報取得
		/// </summary>
		/// <param name="inDownloadQueueInstance">ダウンロードキューインスタンス</param>
		/// <returns>ヘッダ</returns>
		private Dictionary<string, string> doGetCallS3_1st_Header(DownloadQueueInstance inDownloadQueueInstance) {
			// ヘッダ
			Dictionary<string, string> headers = new Dictionary<string, string>();
			// Encryption headers come first; the range headers are added to the same dictionary.
			if(DownloadControl.StorageAccessInfo.S3ServerSideEncoding) {
				// サーバ側暗号化の場合は、暗号化キーをセット
				S3Client.SetEncryptHeaders(inDownloadQueueInstance.KeyRec.EncodeKey, headers);
			}
			// 分割コンテンツヘッダー
			if(inDownloadQueueInstance.RangeDownload) {
				// Requests only AccessDataLength bytes starting at FragmentPosition.
				S3Client.SetRangeHeaders(inDownloadQueueInstance.FragmentPosition, inDownloadQueueInstance.AccessDataLength, headers);
			}
			return headers;
		}

		/// <summary>
		/// S3アクセス後処理
		/// </summary>
		/// <param name="inClientQueueInstance">ダウンロードキューインスタンス</param>
		public override void CallS3_2nd(ClientQueueInstanceBase inClientQueueInstance) {
			//	ダウンロードキューインスタンス
			DownloadQueueInstance inst = (DownloadQueueInstance)inClientQueueInstance;
			// 分割しなかった場合
			if(inst.DownloadPieceInfo.FragmentCount == 1) {
				//	処理しない
				return;
			}
			// Only the last fragment's call issues the HEAD, so the expected hash is read once per
			// piece.
			if(!inst.LastFragment) {
				//	最後の分割以外は処理しない
				return;
			}
			// ヘッダ情報取得
			Dictionary<string, string> headers = doGetCallS3_2nd_Header(inst);
			// ヘッダー取得
			S3ResultInfo headResult = S3Client.Head(
				// バケット名
				DownloadControl.StorageAccessInfo.S3BucketName
				// キー
				, "/" + inst.KeyRec.AccessKey
				// パラメータ
				, null
				// ヘッダ
				, headers
			);
			// アップロード済みかどうか
			if(headResult.HttpStatus != HttpStatusCode.OK) {
				//	エラー終了
				StringBuilder errMsg = new StringBuilder();
				errMsg.Append("Head Error(Piece Not Found) : ");
				errMsg.Append(DownloadControl.StorageAccessInfo.S3RegionSystemName);
				errMsg.Append("/");
				errMsg.Append(DownloadControl.StorageAccessInfo.S3BucketName);
				errMsg.Append("/");
				errMsg.Append(inst.KeyRec.AccessKey);
				throw new UserException(errMsg.ToString());
			}
			//	ヘッダ情報ハッシュ保存
			inst.DownloadPieceInfo.SetHeadHash(DownloadControl, headResult);
		}

		/// <summary>
		/// S3アクセスヘッダ情報取得
		/// </summary>
		/// <param name="inDownloadQueueInstance">ダウンロードキューインスタンス</param>
		/// <returns>ヘッダ</returns>
		private Dictionary<string, string> doGetCallS3_2nd_Header(DownloadQueueInstance inDownloadQueueInstance) {
			// ヘッダ
			Dictionary<string, string> headers = new Dictionary<string, string>();
			// Unlike the GET headers, no range is set, so the HEAD describes the whole object.
			if(DownloadControl.StorageAccessInfo.S3ServerSideEncoding) {
				// サーバ側暗号化の場合は、暗号化キーをセット
				S3Client.SetEncryptHeaders(inDownloadQueueInstance.KeyRec.EncodeKey, headers);
			}
			return headers;
		}

		/// <summary>
		/// S3アクセス後処理
		/// →全分割完了で復号・ハッシュチェックを行い、ファイルに書き込む
		/// →サーバ側暗号化でない場合はピース全体を復号
		/// </summary>
		/// <param name="inClientQueueInstance">ダウンロードキューインスタンス</param>
		public override void AfterS3(ClientQueueInstanceBase inClientQueueInstance) {
			//	ダウンロードキューインスタンス
			DownloadQueueInstance inst = (DownloadQueueInstance)inClientQueueInstance;
			// Earlier fragments return at once; only the last one finishes the piece.
			if(!inst.LastFragment) {
				//	最後の分割以外は処理しない
				return;
			}
			// ダウンロード完了まで待機
			while(true) {
				// Polls at WriteIntervalMilliseconds until the piece reports DownloadComplete;
				// fragments are counted up in CallS3_1st.
				if(DownloadQueueControl.StopRequest) {
					return;
				}
				// ダウンロード済みかどうか
				if(inst.DownloadPieceInfo.DownloadComplete) {
					break;
				}
				//	ピース単位の待機
				Thread.Sleep(INIDownload.INIInstance.WriteIntervalMilliseconds);
			}
			// クライアント側復号
			if(!DownloadControl.StorageAccessInfo.ServerSideEncoding) {
				// 復号
				inst.DownloadPieceInfo.Piece = inst.KeyRec.Decode(inst.DownloadPieceInfo.Piece);
			}
			//	ハッシュ取得
			string hash = DTSEnvironments.GetHash(inst.DownloadPieceInfo.Piece);
			//	ハッシュチェック
			if(hash != inst.DownloadPieceInfo.HeaderHash) {
				//	エラー終了
				StringBuilder errMsg = new StringBuilder();
				// The hash is taken after client-side decoding, so it is compared with HeaderHash
				// on the plain data; a mismatch throws with both values.
				errMsg.Append("Head Error(Hash Header Unmatch) : ");
				errMsg.Append(DownloadControl.StorageAccessInfo.S3RegionSystemName);
				errMsg.Append("/");
				errMsg.Append(DownloadControl.StorageAccessInfo.S3BucketName);
				errMsg.Append("/");
				errMsg.Append(inst.KeyRec.AccessKey);
				errMsg.Append(Environment.NewLine);
				errMsg.Append("DataHash[");
				errMsg.Append(hash);
				errMsg.Append("] HeaderHash[");
				errMsg.Append(inst.DownloadPieceInfo.HeaderHash);
				errMsg.Append("]");
				throw new UserException(errMsg.ToString());
			}
			// 書き込み位置まで待機
			while(true) {
				// Pieces are written in order: each waits until CurrentWritePosition equals its
				// own PiecePosition, so one piece that never arrives holds back every later one
				// until StopRequest.
				if(DownloadQueueControl.StopRequest) {
					return;
				}
				// 書き込み位置
				if(inst.DownloadQueueControl.CurrentWritePosition == inst.KeyRec.PiecePosition) {
					// 現在のピースの書き込み位置
					break;
				}
				//	ピース単位の待機
				Thread.Sleep(INIDownload.INIInstance.WriteIntervalMilliseconds);
			}
			// 書き込み
			inst.DownloadQueueControl.WritePiece(inst.DownloadPieceInfo.Piece);
			// QueueDataLength
			ClientQueueControl.SubtractCurrentQueueDataLength(inst.KeyRec.SavePieceLength);
			// 進捗ハンドリング
			DownloadControl.AddProgressCurrentLength(inst.KeyRec.PieceLength * 4);
			// 再開ファイルを更新
			lock(DownloadControl.DownloadContinueFile) {
				// The lock serializes continue-file updates across worker threads. The length is
				// added only after the piece has been written, so a restart resumes after the last
				// written piece.
				DownloadControl.DownloadContinueFile.AddWriteLength(inst.KeyRec.PieceLength);
				DownloadControl.SaveContinueFile();
			}
		}
	}
}
