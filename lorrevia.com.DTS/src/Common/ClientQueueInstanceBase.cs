namespace lorrevia.com.DTS.Common
{
    /// <summary>
    /// キューインスタンスの継承要求クラス
    /// </summary>
    public abstract class ClientQueueInstanceBase
    {
        /// <summary>
        /// 鍵情報
        /// </summary>
        public KeyRec KeyRec { get; private set; }
        /// <summary>
        /// このインスタンスで取得するバイト数
        /// </summary>
        public abstract int AccessDataLength { get; }
        /// <summary>
        /// キューの上限に数えるバイト数
        /// </summary>
        public abstract long EnqueueDataLength { get; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="inKeyRec">鍵情報</param>
        protected ClientQueueInstanceBase(KeyRec inKeyRec)
        {
            KeyRec = inKeyRec;
        }
    }
}
