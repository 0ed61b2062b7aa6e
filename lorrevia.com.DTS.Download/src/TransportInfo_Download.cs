using System;
using System.Security.Cryptography;

using lorrevia.com.Bridge.Common;
using lorrevia.com.AWS.Common;
using lorrevia.com.DTS.Common;

namespace lorrevia.com.DTS.Download {
	/// <summary>
	/// DTS通信情報
	/// </summary>
	public class TransportInfo_Download : TransportInfo {
		/// <summary>
		/// 1.2.1-対象データサイズ
		/// </summary>
		public int UploadPieceLength { get; private set; }

		/// <summary>
		/// 指定情報ファイルコンストラクタ
		/// </summary>
		/// <param name="inINIClient">クライアント用通信情報INI</param>
		/// <param name="inSpecifiedInfo">指定情報</param>
		/// <param name="inUploadPieceLength">1.2.1-対象データサイズ</param>
		public TransportInfo_Download(INIClientBase inINIClient, SpecifiedInfo inSpecifiedInfo, int inUploadPieceLength)
			: base(inINIClient, inSpecifiedInfo) {
			//	1.2.1-対象データサイズ
			UploadPieceLength = inUploadPieceLength;
			Load();
		}

		/// <summary>
		/// 分割ピース長さ取得処理
		/// </summary>
		/// <returns>分割ピース長さ(Byte)</returns>
		protected override int GetPieceLength() {
			// 分割ピース長さ
			int pieceLength;
			// 指定がある場合は使用する
			if(SpecifiedInfo.PieceLengthMB == null) {
				//サーバ項目_対象ファイルの分割処理に係る指定情報の値が未指定の場合
				pieceLength = UploadPieceLength;
			} else {
				//指定の場合
				pieceLength = (int)SpecifiedInfo.PieceLengthMB;
				// Converts MB to bytes in long: 2048 MB or more, past int, is then cut to the upload
				// piece size below.
				pieceLength = (int)Math.Min((long)pieceLength * 1024 * 1024, int.MaxValue);
				//指定ピース長がダウンロードの対象データサイズを超える場合は対象データサイズ
				if(pieceLength > UploadPieceLength) {
					// A specified size never exceeds the upload piece size, for example 8 MB
					// specified with 5 MB pieces gives 5 MB.
					pieceLength = UploadPieceLength;
				}
			}
			//指定ピース長がキュー毎の1ピース分割データの最大サイズを超える場合はキュー毎の1ピース分割データの最大サイズを採用する
			//上記により指定ピース長は、以降、キュー毎の1ピース分割データの最大サイズを超えることがない
			if(pieceLength > TargetPerformance) {
				// Caps every piece length at TargetPerformance, whether specified or not.
				pieceLength = TargetPerformance;
			}
			return pieceLength;
		}

		/// <summary>
		/// 最大キューデータ長さ取得処理
		/// </summary>
		/// <returns>最大キューデータ長さ(Byte)</returns>
		protected override long GetMaximumQueueDataLength() {
			// 最大キューデータ長さ
			long length = UploadPieceLength;
			// Long arithmetic avoids overflow: one piece per worker thread, for example 5 MB times
			// 4 threads is 20 MB.
			length *= WorkerThreadCount;
			// 指定がある場合は使用する
			long mbLength;
			if(SpecifiedInfo.DataCacheLengthMB == null) {
				mbLength = INIDownload.INIInstance.Default_DataCacheLengthMB;
			} else {
				mbLength = SpecifiedInfo.DataCacheLengthMB.Value;
			}
			mbLength = mbLength * 1024 * 1024;
			// The cache limit wins when smaller, for example 20 MB needed with a 16 MB cache gives
			// 16 MB.
			if(length > mbLength) {
				length = mbLength;
			}
			return length;
		}
	}
}
