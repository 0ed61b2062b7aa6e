using lorrevia.com.Bridge.Common;

namespace lorrevia.com.DTS.Resource
{
    /// <summary>
    /// DTS メッセージリソース
    /// </summary>
    public class DTSResource : ResourceBase
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="inResourceName">リソース名 (モジュール名)</param>
        public DTSResource(string inResourceName)
            : base(inResourceName)
        {
        }
    }
}
