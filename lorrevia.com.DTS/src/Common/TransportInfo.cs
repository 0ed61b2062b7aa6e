using System;

namespace lorrevia.com.DTS.Common
{
    /// <summary>
    /// 転送制御情報の継承要求クラス
    /// </summary>
    public abstract class TransportInfo
    {
        /// <summary>
        /// クライアントの設定
        /// </summary>
        public INIClientBase INIClient { get; private set; }
        /// <summary>
        /// 指定情報
        /// </summary>
        public SpecifiedInfo SpecifiedInfo { get; private set; }
        /// <summary>
        /// 1リクエストで取得する最大バイト数 (ワーカー1つあたりの毎秒の帯域)
        /// </summary>
        public int TargetPerformance { get; private set; }
        /// <summary>
        /// ワーカースレッド数
        /// </summary>
        public int WorkerThreadCount { get; private set; }
        /// <summary>
        /// 断片の長さ
        /// </summary>
        public int PieceLength { get; private set; }
        /// <summary>
        /// キューに置けるデータの最大バイト数
        /// </summary>
        public long MaximumQueueDataLength { get; private set; }

        /// <summary>
        /// コンストラクタ (派生クラスが最後に Load を呼ぶ)
        /// </summary>
        protected TransportInfo(INIClientBase inINIClient, SpecifiedInfo inSpecifiedInfo)
        {
            INIClient = inINIClient;
            SpecifiedInfo = inSpecifiedInfo;
        }

        /// <summary>
        /// 転送制御情報の算出
        /// </summary>
        protected void Load()
        {
            WorkerThreadCount = Math.Max(1, SpecifiedInfo.WorkerThreadCount ?? INIClient.Default_WorkerThreadCount);
            // The bandwidth is capped by the environment's maximum, then shared by the workers.
            // Example: 8 Mbps (1 MiB/s) with 2 workers gives 512 KiB a request.
            long bandwidthMbps = Math.Min(SpecifiedInfo.NetworkBandwidthMbps ?? INIClient.Default_NetworkBandwidthMbps, INIDTSEnvironments.INIInstance.MaximumNetworkBandwidthMbps);
            long bytesPerSecond = Math.Max(8, bandwidthMbps) * 1024 * 1024 / 8;
            TargetPerformance = (int)Math.Min(int.MaxValue, bytesPerSecond / WorkerThreadCount);
            PieceLength = GetPieceLength();
            MaximumQueueDataLength = GetMaximumQueueDataLength();
        }

        /// <summary>
        /// 断片の長さの算出
        /// </summary>
        protected abstract int GetPieceLength();

        /// <summary>
        /// キューに置けるデータの最大バイト数の算出
        /// </summary>
        protected abstract long GetMaximumQueueDataLength();
    }
}
