using System;
using System.Collections.Generic;
using System.Net;
using lorrevia.com.Bridge.Common;
using lorrevia.com.Bridge.Rest;
using lorrevia.com.UCS.Relay.Common;
using lorrevia.com.UCS.Rest;

namespace lorrevia.com.DTS.Common
{
    /// <summary>
    /// キュー登録用UCS-API 実施クラス
    /// </summary>
    public class UCSAPIControl4Enqueue : DisposeBase
    {
        /// <summary>
        /// UCSAPIControl
        /// </summary>
        private UCSAPIControl m_UCSAPIControl;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="inINIRelayENV">UCS-API 中継クライアント</param>
        public UCSAPIControl4Enqueue(INIRelayENV inINIRelayENV)
            : base()
        {
            AddRelease(doRelease);

            // This constructor chains with BadRequest exceptions enabled and uses the relay
            // settings for the client.
            m_UCSAPIControl = new UCSAPIControl(inINIRelayENV);
        }
        /// <summary>
        /// オブジェクトの破棄時に呼出すメソッド
        /// </summary>
        private void doRelease()
        {
            if (m_UCSAPIControl != null)
            {
                m_UCSAPIControl.Dispose();
                m_UCSAPIControl = null;
            }
        }

        #region Get API
        /// <summary>
        /// URL
        /// </summary>
        private string m_URI;
        /// <summary>
        /// 呼出し引数
        /// </summary>
        private Dictionary<string, string> m_ArgumentDictionary;
        /// <summary>
        /// (GetAPI) - UCS-API 実施
        /// </summary>
        /// <param name="inURL">URL</param>
        /// <param name="inArgumentDictionary">引数</param>
        /// <returns>UCS-API 実行結果</returns>
        public UCSResultInfo Get(string inURL, Dictionary<string, string> inArgumentDictionary)
        {
            // The URL and arguments are kept in fields because the CallAPI delegate receives only
            // the client. Every retry of this Get reuses them, so one instance serves one Get at a
            // time.
            m_URI = inURL;
            m_ArgumentDictionary = inArgumentDictionary;

            return m_UCSAPIControl.CallAPI_RetryControl(doCallAPI_Get);
        }
        /// <summary>
        /// BRGRestClient 呼出し用
        /// (GetAPI) - UCS-API 実施
        /// </summary>
        /// <param name="inUCSRestClient">クライアント</param>
        /// <returns>UCS-API 実行結果</returns>
        private UCSResultInfo doCallAPI_Get(UCSRestClient inUCSRestClient)
        {
            return inUCSRestClient.Get(m_URI, m_ArgumentDictionary);
        }
        #endregion

        /// <summary>
        /// 認証エラー(401)チェック
        /// </summary>
        /// <param name="inException">例外</param>
        /// <returns>true:認証エラー(401)</returns>
        public static bool CheckUnauthorized(Exception inException)
        {
            // Returns true only for a BRGRestException whose status is 401. Null and every other
            // exception type give false.
            if (inException == null)
            {
                return false;
            }
            if ((inException is BRGRestException) == false)
            {
                return false;
            }
            if (((BRGRestException)inException).BRGResultInfo.HttpStatus != HttpStatusCode.Unauthorized)
            {
                return false;
            }
            return true;
        }
    }
    /// <summary>
    /// IF 実施 例外
    /// </summary>
    public class UCSAPIControlException : UserException
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="inMessage">エラーメッセージ</param>
        public UCSAPIControlException(string inMessage)
            : base(inMessage)
        {
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="inMessage">エラーメッセージ</param>
        /// <param name="inInnerException">原因の例外</param>
        public UCSAPIControlException(string inMessage, Exception inInnerException)
            : base(inMessage, inInnerException)
        {
        }
    }
    /// <summary>
    /// IF 実施 BadRequest 例外
    /// </summary>
    public class UCSAPIControlBadRequest : UCSAPIControlException
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="inMessage">エラーメッセージ</param>
        public UCSAPIControlBadRequest(string inMessage)
            : base(inMessage)
        {
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="inMessage">エラーメッセージ</param>
        /// <param name="inInnerException">原因の例外</param>
        public UCSAPIControlBadRequest(string inMessage, Exception inInnerException)
            : base(inMessage, inInnerException)
        {
        }
    }
}
