// Stand-in for the maker's libraries (not available): the HTTP answer of a request, error statuses included.
using System.Net;

namespace lorrevia.com.Bridge.Common
{
    internal static class WebResponseMethod
    {
        /// <summary>The response, also for a 4xx/5xx status; a failure with no response (no connection) still throws.</summary>
        internal static HttpWebResponse GetAnyResponse(HttpWebRequest inRequest)
        {
            try
            {
                return (HttpWebResponse)inRequest.GetResponse();
            }
            catch (WebException exception)
            {
                if (exception.Response == null)
                {
                    throw;
                }
                return (HttpWebResponse)exception.Response;
            }
        }
    }
}
