using lorrevia.com.DTS.Json;

namespace lorrevia.com.DTS.Common
{
    /// <summary>
    /// ストレージアクセス情報
    /// </summary>
    public class StorageAccessInfo
    {
        /// <summary>
        /// true:サーバー側で復号 false:クライアント側で復号
        /// </summary>
        public bool ServerSideEncoding { get; private set; }
        /// <summary>
        /// S3 のサーバー側暗号化 (SSE-C) を使うか
        /// </summary>
        public bool S3ServerSideEncoding { get; private set; }
        /// <summary>
        /// S3 リージョン
        /// </summary>
        public string S3RegionSystemName { get; private set; }
        /// <summary>
        /// S3 バケット名
        /// </summary>
        public string S3BucketName { get; private set; }

        /// <summary>
        /// ダウンロード開始・再開の実行結果から
        /// </summary>
        public StorageAccessInfo(JsonDownload_Restart_Result inResult)
        {
            ServerSideEncoding = inResult.ServerSideEncoding;
            S3ServerSideEncoding = inResult.S3ServerSideEncoding;
            S3RegionSystemName = inResult.S3RegionSystemName;
            S3BucketName = inResult.S3BucketName;
        }
    }
}
