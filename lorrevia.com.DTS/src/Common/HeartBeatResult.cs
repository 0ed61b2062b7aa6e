namespace lorrevia.com.DTS.Common
{
    /// <summary>
    /// 状態通知の結果
    /// </summary>
    public enum HeartBeatResult
    {
        /// <summary>
        /// 継続
        /// </summary>
        NoAbort,
        /// <summary>
        /// 中断要求
        /// </summary>
        Abort,
    }
}
