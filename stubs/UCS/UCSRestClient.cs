// Stand-in for the maker's libraries lorrevia.com.UCS.Rest and lorrevia.com.UCS.Relay.Common (not
// available): an HTTP JSON client for the relay REST server and the relay settings it is built from.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Text;
using lorrevia.com.Bridge.Common;
using lorrevia.com.Bridge.Json;
using lorrevia.com.Bridge.Rest;
using lorrevia.com.UCS.Rest;

namespace lorrevia.com.UCS.Rest
{
    /// <summary>Error codes of a BadRequest answer.</summary>
    public enum Error_Code
    {
        C7002_DatasetID = 7002,
        C9202_OwnerCD = 9202,
    }

    /// <summary>The body of a BadRequest (400) answer.</summary>
    [DataContract]
    public class JsonBadRequest : JsonBase
    {
        [DataMember]
        public int ErrorCD { get; set; }
        [DataMember]
        public string Description { get; set; }

        public override string GetJsonString()
        {
            return Serialize(this);
        }
    }

    public class UCSResultInfo : BRGResultInfo
    {
        public int BadRequest_ErrorCD { get; set; }
        public string BadRequest_Description { get; set; }

        /// <summary>The exception that stands for this result when it is not OK; null when it is.</summary>
        public BRGRestException BRGRestException
        {
            get
            {
                if (HttpStatus == HttpStatusCode.OK)
                {
                    return null;
                }
                if (HttpStatus == HttpStatusCode.BadRequest)
                {
                    return UCSBadRequestException;
                }
                if (HttpStatus == HttpStatusCode.Unauthorized)
                {
                    return new UCSUnauthorizedException(this);
                }
                return new BRGRestException(this, "HTTP " + ((int)HttpStatus).ToString() + " " + HttpStatus.ToString());
            }
        }

        public UCSBadRequestException UCSBadRequestException
        {
            get { return new UCSBadRequestException(this); }
        }
    }

    public class UCSBadRequestException : BRGRestException
    {
        public UCSResultInfo UCSResultInfo { get; private set; }

        public UCSBadRequestException(UCSResultInfo inResultInfo)
            : base(inResultInfo, "BadRequest [" + inResultInfo.BadRequest_ErrorCD.ToString() + "] " + inResultInfo.BadRequest_Description)
        {
            UCSResultInfo = inResultInfo;
        }
    }

    public class UCSUnauthorizedException : BRGRestException
    {
        public UCSUnauthorizedException(BRGResultInfo inResultInfo) : base(inResultInfo, "Unauthorized") { }
    }

    /// <summary>JSON over HTTP to http://host:port, with the access ID and password as Basic credentials.</summary>
    public class UCSRestClient : IDisposable
    {
        private readonly string m_BaseUri;
        private readonly int m_TimeoutMilliseconds;
        private readonly string m_Authorization;

        /// <summary>When true, a 400 throws UCSBadRequestException instead of coming back as a result.</summary>
        public bool BadRequest2Throw { get; set; }

        public UCSRestClient(string inHost, int inPort, int inTimeoutMilliseconds, string inPrimaryOwnerCD, string inAccessID, string inAccessPassword)
        {
            m_BaseUri = "http://" + inHost + ":" + inPort.ToString();
            m_TimeoutMilliseconds = inTimeoutMilliseconds;
            m_Authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(inAccessID + ":" + inAccessPassword));
        }

        public UCSResultInfo Get(string inUri, Dictionary<string, string> inQuery = null)
        {
            string uri = inUri;
            if (inQuery != null && inQuery.Count > 0)
            {
                uri += "?" + string.Join("&", inQuery.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? string.Empty)));
            }
            return doCall("GET", uri, null);
        }

        public UCSResultInfo Post(string inUri, JsonBase inBody)
        {
            return doCall("POST", inUri, inBody);
        }

        public UCSResultInfo Put(string inUri, JsonBase inBody)
        {
            return doCall("PUT", inUri, inBody);
        }

        private UCSResultInfo doCall(string inMethod, string inUri, JsonBase inBody)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(m_BaseUri + inUri);
            request.Method = inMethod;
            request.Timeout = m_TimeoutMilliseconds;
            request.ReadWriteTimeout = m_TimeoutMilliseconds;
            request.Headers[HttpRequestHeader.Authorization] = m_Authorization;
            request.Accept = "application/json";
            if (inBody != null)
            {
                byte[] body = Encoding.UTF8.GetBytes(inBody.GetJsonString());
                request.ContentType = "application/json; charset=utf-8";
                request.ContentLength = body.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
            }
            HttpWebResponse response = WebResponseMethod.GetAnyResponse(request);
            UCSResultInfo result = new UCSResultInfo();
            using (response)
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                result.HttpStatus = response.StatusCode;
                result.Content = reader.ReadToEnd();
            }
            if (result.HttpStatus == HttpStatusCode.Unauthorized)
            {
                throw new UCSUnauthorizedException(result);
            }
            if (result.HttpStatus == HttpStatusCode.BadRequest)
            {
                JsonBadRequest badRequest = JsonBase.Deserialize<JsonBadRequest>(result.Content);
                result.BadRequest_ErrorCD = badRequest.ErrorCD;
                result.BadRequest_Description = badRequest.Description;
                if (BadRequest2Throw)
                {
                    throw new UCSBadRequestException(result);
                }
            }
            return result;
        }

        public void Dispose()
        {
        }
    }
}

namespace lorrevia.com.UCS.Relay.Common
{
    /// <summary>Relay settings: &lt;root&gt;/UCS/INI/INIRelayENV.ini (FQDN, Port, PrimaryOwnerCD, AccessID, AccessPassword, HttpTimeoutMilliseconds).</summary>
    public class INIRelayENV
    {
        public const string c_FileName = "INIRelayENV.ini";
        private static INIRelayENV s_Instance;

        public string FQDN { get; private set; }
        public int Port { get; private set; }
        public string PrimaryOwnerCD { get; private set; }
        public string AccessID { get; private set; }
        public string AccessPassword { get; private set; }
        public int HttpTimeoutMilliseconds { get; private set; }

        public static INIRelayENV GetInstance()
        {
            if (s_Instance == null)
            {
                s_Instance = new INIRelayENV();
            }
            return s_Instance;
        }

        public INIRelayENV()
        {
            INIFile file = new INIFile(BRGEnvironments.GetSystemFolder("UCS", "INI").FullName, c_FileName, false);
            FQDN = file["FQDN"].GetStringSingleValue(string.Empty);
            Port = file["Port"].GetIntSingleValue(80);
            PrimaryOwnerCD = file["PrimaryOwnerCD"].GetStringSingleValue(string.Empty);
            AccessID = file["AccessID"].GetStringSingleValue(string.Empty);
            AccessPassword = file["AccessPassword"].GetStringSingleValue(string.Empty);
            HttpTimeoutMilliseconds = file["HttpTimeoutMilliseconds"].GetIntSingleValue(120000);
        }

        /// <summary>Throws when the relay is not configured.</summary>
        public void CheckSetting2Throw()
        {
            if (string.IsNullOrEmpty(FQDN) || string.IsNullOrEmpty(AccessID))
            {
                throw new UserException("Relay setting is not configured : " + c_FileName);
            }
        }

        public UCSRestClient GetUCSRestClient()
        {
            CheckSetting2Throw();
            return new UCSRestClient(FQDN, Port, HttpTimeoutMilliseconds, PrimaryOwnerCD, AccessID, AccessPassword);
        }
    }
}
