using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Common;
using lorrevia.com.Bridge.Json;
using lorrevia.com.DTS.Json;
using Microsoft.VisualBasic.FileIO;

namespace lorrevia.com.DTS.Download {
		/// <summary>
		/// Client(Download)の転送に使用する住所録ファイル
		/// Client関連の固有情報
		/// </summary>
	public class TransportInfo_Download : TransportInfo {
		/// <summary>
		/// 転送元ピースサイズ(byte)
		/// </summary>
		public int UploadPieceLength{get;private set;}
		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="inINIClient"></param>
		/// <param name="inSpecifiedInfo"></param>
		/// <param name="inUploadPieceLength"></param>
		public TransportInfo_Download(INIClientBase inINIClient,SpecifiedInfo inSpecifiedInfo,int inUploadPieceLength) :
			base(inINIClient,inSpecifiedInfo) {
			UploadPieceLength = inUploadPieceLength;
			Load();
		}
		/// <summary>
		/// ピースサイズの決定
		/// 優先順位は
		/// DownloadSpecifiedInfoに指定されているピースサイズ
		/// UploadKeyFileのピースサイズ
		/// INIに指定されているMaximumPiecesSizeByte[MB]と送信側ファイルサイズから算出したピースサイズ比較し、小さい方
		/// </summary>
		/// <returns></returns>
		protected override int GetPieceLength() {
			// A requested size in MB is used only when it is not larger than the upload piece
			// size, and the result never exceeds TargetPerformance. Example: 8 MB against a 4 MB
			// upload piece gives 4 MB.
			int lPieceLength;
			if(SpecifiedInfo.PieceLengthMB == null){
				lPieceLength = UploadPieceLength;
			} else{
				lPieceLength =   SpecifiedInfo.PieceLengthMB.Value;
				// Multiplied in long; 2048 MB or more, past int, is then cut to the upload piece size.
				lPieceLength = (int)System.Math.Min((long)lPieceLength * 1024 * 1024, int.MaxValue);
				if(lPieceLength > UploadPieceLength){
					lPieceLength = UploadPieceLength;
				}
			}
			if (lPieceLength > TargetPerformance) {
				lPieceLength = TargetPerformance;
			}
			return lPieceLength;
		}
		/// <summary>
		/// キューデータ容量上限の決定
		/// ライトキャッシュデータ容量上限、ダウンロードコネクション数、ピースサイズから算出
		/// </summary>
		/// <returns></returns>
		protected override long GetMaximumQueueDataLength() {
			// Worst case is one upload-size piece per worker; the result is capped by the cache
			// limit. Example: 4 MB × 8 workers = 32 MB, cut to 16 MB when the cache is 16 MB.
			long lMaximumQueueDataLength = UploadPieceLength;
			// Widened to long before the multiply so a large product does not overflow int.
			lMaximumQueueDataLength *= WorkerThreadCount;
			long lDataCacheLength;
			if(SpecifiedInfo.DataCacheLengthMB == null){
				lDataCacheLength = INIDownload.INIInstance.Default_DataCacheLengthMB;
			} else{
				lDataCacheLength = SpecifiedInfo.DataCacheLengthMB.Value;
			}
			// Long arithmetic, so a large MB value does not overflow here.
			lDataCacheLength = lDataCacheLength*(1024*1024);
			if(lMaximumQueueDataLength > lDataCacheLength){
				lMaximumQueueDataLength = lDataCacheLength;
			}
			return lMaximumQueueDataLength;
		}
	}
}
