/*
 * Holds the per-dataset transfer settings and converts them to and from a single comma-separated
 * line. Optional integers are written as empty fields and read back as null, so EncodeString and
 * the string constructor round-trip the same six values in a fixed order.
 */
using System;
using System.Globalization;

namespace lorrevia.com.DTS.Common
{
    /// <summary>
    /// 転送の指定情報 (データセット毎)
    /// </summary>
    public class SpecifiedInfo
    {
        /// <summary>
        /// ネットワーク帯域幅 Mbps (null:既定値)
        /// </summary>
        public int? NetworkBandwidthMbps { get; private set; }
        /// <summary>
        /// ワーカースレッド数 (null:既定値)
        /// </summary>
        public int? WorkerThreadCount { get; private set; }
        /// <summary>
        /// キャッシュサイズ MB (null:既定値)
        /// </summary>
        public int? DataCacheLengthMB { get; private set; }
        /// <summary>
        /// ピースサイズ MB (null:アップロードのピースサイズ)
        /// </summary>
        public int? PieceLengthMB { get; private set; }
        /// <summary>
        /// 転送の高速化
        /// </summary>
        public bool TransferAcceleration { get; private set; }
        /// <summary>
        /// HTTPタイムアウト秒
        /// </summary>
        public int HttpTimeoutSeconds { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SpecifiedInfo(int? inNetworkBandwidthMbps, int? inWorkerThreadCount, int? inCacheMemorySizeMB, int? inPieceSizeMB, bool inTransferAcceleration, int inHttpTimeoutSeconds)
        {
            NetworkBandwidthMbps = inNetworkBandwidthMbps;
            WorkerThreadCount = inWorkerThreadCount;
            DataCacheLengthMB = inCacheMemorySizeMB;
            PieceLengthMB = inPieceSizeMB;
            TransferAcceleration = inTransferAcceleration;
            HttpTimeoutSeconds = inHttpTimeoutSeconds;
        }

        /// <summary>
        /// EncodeString からの復元
        /// </summary>
        /// <param name="inEncodeString">EncodeString</param>
        public SpecifiedInfo(string inEncodeString)
        {
            // The line must have at least six fields or the indexing throws; any fields past the
            // sixth are ignored.
            string[] fields = inEncodeString.Split(',');
            NetworkBandwidthMbps = doParse(fields[0]);
            WorkerThreadCount = doParse(fields[1]);
            DataCacheLengthMB = doParse(fields[2]);
            PieceLengthMB = doParse(fields[3]);
            // bool.Parse accepts the True or False text that EncodeString writes, in any letter
            // case.
            TransferAcceleration = bool.Parse(fields[4]);
            // The timeout is not optional, so an empty sixth field throws FormatException.
            HttpTimeoutSeconds = int.Parse(fields[5], CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 1行の文字列表現 (未指定は空)
        /// </summary>
        public string EncodeString
        {
            get
            {
                // Example: a bandwidth of 100, the three other numbers unset, no acceleration and
                // a 30-second timeout give 100,,,,False,30.
                return string.Join(",", doFormat(NetworkBandwidthMbps), doFormat(WorkerThreadCount), doFormat(DataCacheLengthMB), doFormat(PieceLengthMB),
                    TransferAcceleration.ToString(), HttpTimeoutSeconds.ToString(CultureInfo.InvariantCulture));
            }
        }

        private static string doFormat(int? inValue)
        {
            return (inValue == null) ? string.Empty : inValue.Value.ToString(CultureInfo.InvariantCulture);
        }

        private static int? doParse(string inText)
        {
            // Only an exactly empty field means unset; any other text must parse as an integer, or
            // int.Parse throws.
            return (inText.Length == 0) ? (int?)null : int.Parse(inText, CultureInfo.InvariantCulture);
        }
    }
}
