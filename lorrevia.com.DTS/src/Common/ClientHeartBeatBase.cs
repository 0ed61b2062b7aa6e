namespace lorrevia.com.DTS.Common
{
    /// <summary>
    /// 状態通知の継承要求クラス
    /// </summary>
    public abstract class ClientHeartBeatBase
    {
        /// <summary>
        /// 通信制御
        /// </summary>
        public ClientControlBase ClientControl { get; private set; }
        /// <summary>
        /// キュー制御
        /// </summary>
        public ClientQueueControlBase ClientQueueControl { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="inClientControl">通信制御</param>
        /// <param name="inClientQueueControl">キュー制御</param>
        protected ClientHeartBeatBase(ClientControlBase inClientControl, ClientQueueControlBase inClientQueueControl)
        {
            ClientControl = inClientControl;
            ClientQueueControl = inClientQueueControl;
        }

        /// <summary>
        /// 状態通知 API の実施
        /// </summary>
        /// <returns>Abort:中断要求あり</returns>
        public abstract HeartBeatResult CallAPI_HeartBeat();
    }
}
