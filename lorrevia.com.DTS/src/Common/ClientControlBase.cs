using System;
using System.Threading;

namespace lorrevia.com.DTS.Common
{
    /// <summary>
    /// 通信制御の継承要求クラス
    /// </summary>
    public abstract class ClientControlBase : DTSWriteMessageBase
    {
        private long m_ProgressCurrentLength;

        /// <summary>
        /// 進捗の分母 (データ長 × 10)
        /// </summary>
        public long ProgressMaximumLength { get; protected set; }
        /// <summary>
        /// 進捗 (0-10000)
        /// </summary>
        public int Progress
        {
            get
            {
                if (ProgressMaximumLength <= 0)
                {
                    return 0;
                }
                return (int)Math.Min(10000, Interlocked.Read(ref m_ProgressCurrentLength) * 10000 / ProgressMaximumLength);
            }
        }
        /// <summary>
        /// 進捗の表示形式 (例 12.34%)
        /// </summary>
        public string EditedProgress
        {
            get { return (Progress / 100.0).ToString("0.00") + "%"; }
        }
        /// <summary>
        /// 進捗開始の通知
        /// </summary>
        public Action ProgressStart { get; set; }
        /// <summary>
        /// 実行中 (完了で false)
        /// </summary>
        public bool Running { get; protected set; }
        /// <summary>
        /// 中断したか
        /// </summary>
        public bool Abort { get; private set; }
        /// <summary>
        /// 中断のコメント
        /// </summary>
        public string AbortComments { get; private set; }
        /// <summary>
        /// キャンセルしたか
        /// </summary>
        public bool Cancel { get; private set; }
        /// <summary>
        /// キャンセルのコメント
        /// </summary>
        public string CancelComments { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        protected ClientControlBase()
        {
            Running = true;
        }

        /// <summary>
        /// 進捗の分子に加える
        /// </summary>
        public void AddProgressCurrentLength(long inLength)
        {
            Interlocked.Add(ref m_ProgressCurrentLength, inLength);
        }

        /// <summary>
        /// 中断とする
        /// </summary>
        public void SetAbort(string inComments)
        {
            Abort = true;
            AbortComments = inComments;
        }

        /// <summary>
        /// キャンセルとする
        /// </summary>
        public void SetCancel(string inComments)
        {
            Cancel = true;
            CancelComments = inComments;
        }
    }
}
