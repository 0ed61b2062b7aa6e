/*
 * Base for a queue worker. ClientQueueControlBase assigns itself to ClientQueueControl, which
 * builds an S3 client for this worker, and then calls CallS3_1st, CallS3_2nd and AfterS3 on each
 * dequeued instance.
 */
using lorrevia.com.AWS.Common;

namespace lorrevia.com.DTS.Common
{
    /// <summary>
    /// キューワーカーの継承要求クラス
    /// </summary>
    public abstract class ClientQueueWorkerBase
    {
        /// <summary>
        /// メソッド名
        /// </summary>
        public string MethodName { get; private set; }
        /// <summary>
        /// ストレージクライアント
        /// </summary>
        protected S3Client S3Client { get; private set; }

        private ClientQueueControlBase m_ClientQueueControl;
        /// <summary>
        /// このワーカーを動かすキュー制御 (設定時にそのストレージ用のクライアントを作る)
        /// </summary>
        public ClientQueueControlBase ClientQueueControl
        {
            get { return m_ClientQueueControl; }
            set
            {
                m_ClientQueueControl = value;
                // A new client is built on every assignment, using the storage's region; S3Client
                // stays null until this setter runs, so derived S3 calls must come after it.
                S3Client = new S3Client(value.StorageAccessInfo.S3RegionSystemName);
                // HttpTimeoutSeconds is in seconds, so 120 gives 120000 ms.
                S3Client.TimeoutMilliseconds = value.TransportInfo.SpecifiedInfo.HttpTimeoutSeconds * 1000;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="inMethodName">メソッド名</param>
        protected ClientQueueWorkerBase(string inMethodName)
        {
            MethodName = inMethodName;
        }

        /// <summary>
        /// S3アクセス (1回目)
        /// </summary>
        public abstract void CallS3_1st(ClientQueueInstanceBase inClientQueueInstance);
        /// <summary>
        /// S3アクセス (2回目)
        /// </summary>
        public abstract void CallS3_2nd(ClientQueueInstanceBase inClientQueueInstance);
        /// <summary>
        /// S3アクセス後処理
        /// </summary>
        public abstract void AfterS3(ClientQueueInstanceBase inClientQueueInstance);
    }
}
