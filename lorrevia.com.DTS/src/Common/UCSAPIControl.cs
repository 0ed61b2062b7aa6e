/*
 * Runs UCS-API calls through a single cached UCSRestClient and retries them on failure. A caller
 * passes a CallAPI delegate to CallAPI_RetryControl, which creates the client when needed, either
 * from relay settings or from explicit logon credentials depending on the constructor used.
 * BadRequest and Unauthorized exceptions are logged and rethrown at once as
 * UCSAPIControlBadRequest. Any other failure, including a result that is neither OK nor
 * BadRequest, drops the client, logs a warning, sleeps and retries until the retry limit from
 * INIDTSEnvironments is passed. Disposing the object disposes the cached client.
 */
using System;
using System.Net;
using System.Text;
using lorrevia.com.Bridge.Common;
using lorrevia.com.Bridge.Rest;
using lorrevia.com.UCS.Relay.Common;
using lorrevia.com.UCS.Rest;

namespace lorrevia.com.DTS.Common
{
    /// <summary>
    /// UCS-API実施クラス
    /// </summary>
    public class UCSAPIControl : DTSWriteMessageBase
    {
        /// <summary>
        /// UCS-API呼出しデリゲート
        /// </summary>
        /// <param name="inUCSRestClient">クライアント</param>
        /// <returns>UCS-API 実行結果</returns>
        public delegate UCSResultInfo CallAPI(UCSRestClient inUCSRestClient);

        /// <summary>
        /// UCS-API クライアント
        /// </summary>
        private UCSRestClient m_UCSRestClient;

        /// <summary>
        /// UCS-API 中継クライアント
        /// </summary>
        public INIRelayENV INIRelayENV { get; private set; }
        /// <summary>
        /// UCS-API 簡易ログオン(主管理者企業ID)
        /// </summary>
        public string APIPrimaryOwnerCD { get; private set; }
        /// <summary>
        /// UCS-API 簡易ログオン(アクセスID)
        /// </summary>
        public string APIAccessID { get; private set; }
        /// <summary>
        /// UCS-API 簡易ログオン(アクセスパスワード)
        /// </summary>
        public string APIAccessPassword { get; private set; }
        /// <summary>
        /// BadRequest 例外を有効とする
        /// </summary>
        public bool BadRequest2Throw { get; private set; }
        /// <summary>
        /// メソッド名
        /// </summary>
        public override string MethodName { get { return "UCSAPIControl"; } }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="inAPIPrimaryOwnerCD">UCS-API 簡易ログオン(主管理者企業ID)</param>
        /// <param name="inAPIAccessID">UCS-API 簡易ログオン(アクセスID)</param>
        /// <param name="inAPIAccessPassword">UCS-API 簡易ログオン(アクセスパスワード)</param>
        public UCSAPIControl(string inAPIPrimaryOwnerCD, string inAPIAccessID, string inAPIAccessPassword)
            : this(true, inAPIPrimaryOwnerCD, inAPIAccessID, inAPIAccessPassword)
        { }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="inBadRequest2Throw">BadRequest 例外を有効とする</param>
        /// <param name="inAPIPrimaryOwnerCD">UCS-API 簡易ログオン(主管理者企業ID)</param>
        /// <param name="inAPIAccessID">UCS-API 簡易ログオン(アクセスID)</param>
        /// <param name="inAPIAccessPassword">UCS-API 簡易ログオン(アクセスパスワード)</param>
        public UCSAPIControl(bool inBadRequest2Throw, string inAPIPrimaryOwnerCD, string inAPIAccessID, string inAPIAccessPassword)
            : base()
        {
            // doRelease is passed to AddRelease so that the cached client is disposed along with
            // this object.
            AddRelease(doRelease);

            BadRequest2Throw = inBadRequest2Throw;

            APIPrimaryOwnerCD = inAPIPrimaryOwnerCD;
            APIAccessID = inAPIAccessID;
            APIAccessPassword = inAPIAccessPassword;

            // No client is built here; the first CallAPI_RetryControl call creates it.
            m_UCSRestClient = null;
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="inINIRelayENV">UCS-API 中継クライアント</param>
        public UCSAPIControl(INIRelayENV inINIRelayENV)
            : this(inINIRelayENV, true)
        { }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="inINIRelayENV">UCS-API 中継クライアント</param>
        /// <param name="inBadRequest2Throw">BadRequest 例外を有効とする</param>
        public UCSAPIControl(INIRelayENV inINIRelayENV, bool inBadRequest2Throw)
        {
            AddRelease(doRelease);

            INIRelayENV = inINIRelayENV;
            BadRequest2Throw = inBadRequest2Throw;

            // Leaving APIAccessID null is what makes doCreateUCSRestClient use the relay settings
            // instead of credentials.
            APIPrimaryOwnerCD = null;
            APIAccessID = null;
            APIAccessPassword = null;

            // The relay settings are checked once here, before any client is created from them.
            INIRelayENV.CheckSetting2Throw();
            m_UCSRestClient = null;
        }
        /// <summary>
        /// UCSRestClient インスタンスの生成
        /// </summary>
        private void doCreateUCSRestClient()
        {
            if (APIAccessID == null)
            {
                m_UCSRestClient = INIRelayENV.GetUCSRestClient();
            }
            else
            {
                // The credential client takes its HTTP timeout from INIDTSEnvironments when it is
                // created, so a changed timeout applies only to clients created afterwards.
                m_UCSRestClient = new UCSRestClient("127.0.0.1", 80, INIDTSEnvironments.INIInstance.API_HttpTimeoutMilliseconds, APIPrimaryOwnerCD, APIAccessID, APIAccessPassword);
            }
            // The BadRequest2Throw choice is copied onto each newly created client, including ones
            // rebuilt after a failure.
            m_UCSRestClient.BadRequest2Throw = BadRequest2Throw;
        }
        /// <summary>
        /// UCSRestClient インスタンスの破棄
        /// </summary>
        private void doDisposeUCSRestClient()
        {
            if (m_UCSRestClient != null)
            {
                m_UCSRestClient.Dispose();
                m_UCSRestClient = null;
            }
        }
        /// <summary>
        /// オブジェクトの破棄時に呼出すメソッド
        /// </summary>
        private void doRelease()
        {
            doDisposeUCSRestClient();
        }
        /// <summary>
        /// UCS-API リトライ実行関数
        /// </summary>
        /// <param name="inCallAPI">API</param>
        /// <returns>API実行結果</returns>
        public UCSResultInfo CallAPI_RetryControl(CallAPI inCallAPI)
        {
            // retryCount counts attempts, not retries, and becomes 1 before the first call. With
            // the default API_MaximumRetry of 24, failures 1 to 24 sleep and retry and the 25th
            // throws, so at most 25 attempts are made.
            long retryCount = 0;
            while (true)
            {
                retryCount++;
                try
                {
                    if (m_UCSRestClient == null)
                    {
                        doCreateUCSRestClient();
                    }
                    UCSResultInfo ucsResultInfo = inCallAPI.Invoke(m_UCSRestClient);
                    // OK and BadRequest results are returned to the caller as they are. A
                    // BadRequest that arrives as a return value rather than as
                    // UCSBadRequestException is therefore not retried.
                    if ((ucsResultInfo.HttpStatus != HttpStatusCode.OK) && (ucsResultInfo.HttpStatus != HttpStatusCode.BadRequest))
                    {
                        // The result's own exception is thrown so that the general catch below
                        // logs it, drops the client and retries.
                        throw ucsResultInfo.BRGRestException;
                    }
                    return ucsResultInfo;
                }
                catch (UCSBadRequestException inBadRequestException)
                {
                    // Code 5000 receives the server's BadRequest error code, its description and
                    // the exception message. The client is kept here, unlike in the general catch.
                    WriteErrorMessage("CallAPI", 5000, new string[] { inBadRequestException.UCSResultInfo.BadRequest_ErrorCD.ToString(), inBadRequestException.UCSResultInfo.BadRequest_Description, inBadRequestException.Message });
                    // The new message puts the error code in brackets on a second line, and the
                    // original exception is kept as InnerException.
                    throw new UCSAPIControlBadRequest("API BadRequest" + Environment.NewLine + "[" + inBadRequestException.UCSResultInfo.BadRequest_ErrorCD.ToString() + "]" + inBadRequestException.UCSResultInfo.BadRequest_Description, inBadRequestException);
                }
                catch (UCSUnauthorizedException inUnauthorizedException)
                {
                    // A 401 is not retried either, because the same credentials would be sent
                    // again. It is reported as UCSAPIControlBadRequest too, with the 401 kept as
                    // InnerException for UCSAPIControl4Enqueue.CheckUnauthorized.
                    WriteErrorMessage("CallAPI", 5010, new string[] { inUnauthorizedException.Message });
                    throw new UCSAPIControlBadRequest("API Unauthorized Exception", inUnauthorizedException);
                }
                catch (Exception inException)
                {
                    // Dropping the client makes the next attempt build a fresh one, so a client
                    // that just failed is not reused.
                    doDisposeUCSRestClient();
                    StringBuilder errorMessage = new StringBuilder();
                    // %RetryMode% is a placeholder that is replaced below with "Retry" or "Retry
                    // Over", so one text serves both outcomes.
                    errorMessage.Append("Occurred Exception (%RetryMode%) ");
                    errorMessage.Append("CallAPI");
                    errorMessage.Append(Environment.NewLine);
                    errorMessage.Append(inException.Message);
                    string outMessage = errorMessage.ToString();
                    // The limit is read from INIDTSEnvironments on every failure, so a change made
                    // through its setter takes effect during a running retry loop.
                    if (retryCount > INIDTSEnvironments.INIInstance.API_MaximumRetry)
                    {
                        outMessage = outMessage.Replace("%RetryMode%", "Retry Over");
                        WriteErrorExceptionMessage("CallAPI", outMessage, inException);
                        // The final exception carries only the message text. The original
                        // exception is logged just above but is not attached to it.
                        throw new UCSAPIControlException(outMessage);
                    }
                    outMessage = outMessage.Replace("%RetryMode%", "Retry");
                    WriteWarningExceptionMessage("CallAPI", outMessage, inException);

                    // The interval is also read on each failure. With the defaults of 500 ms and
                    // 24 retries, a call that always fails sleeps about 12 seconds in total before
                    // giving up.
                    System.Threading.Thread.Sleep(INIDTSEnvironments.INIInstance.API_RetryIntervalMilliseconds);
                }
            }
        }
    }
}
