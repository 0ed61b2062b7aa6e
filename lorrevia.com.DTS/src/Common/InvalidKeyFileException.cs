using lorrevia.com.Bridge.Common;

namespace lorrevia.com.DTS.Common
{
    /// <summary>
    /// キーファイル不正 例外
    /// </summary>
    public class InvalidKeyFileException : UserException
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="inMessage">エラーメッセージ</param>
        public InvalidKeyFileException(string inMessage)
            : base(inMessage)
        {
        }
    }
}
