// Stand-in for the maker's libraries lorrevia.com.Bridge.Json and lorrevia.com.Bridge.Rest (not available):
// the JSON base of the request and response classes, and the REST result and its exception.
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.Bridge.Json
{
    [DataContract]
    public abstract class JsonBase
    {
        private static readonly DateTime s_Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static T Deserialize<T>(string inJsonString)
        {
            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(inJsonString)))
            {
                return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(stream);
            }
        }

        public static string Serialize<T>(T inObject)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new DataContractJsonSerializer(typeof(T)).WriteObject(stream, inObject);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public abstract string GetJsonString();

        /// <summary>True for seconds since 1970-01-01 UTC up to the end of year 9999.</summary>
        public static bool CheckTimeNumber(long inSeconds)
        {
            return inSeconds >= 0 && inSeconds <= 253402300799L;
        }

        public static UTCDateTime GetUTCDateTime(long inSeconds)
        {
            return new UTCDateTime(s_Epoch.AddSeconds(inSeconds));
        }

        public static long GetTimeNumber(UTCDateTime inDateTime)
        {
            return (long)(inDateTime.DateTime - s_Epoch).TotalSeconds;
        }
    }
}

namespace lorrevia.com.Bridge.Rest
{
    public class BRGResultInfo
    {
        public HttpStatusCode HttpStatus { get; set; }
        public string Content { get; set; }
    }

    /// <summary>A REST call that did not end as asked.</summary>
    public class BRGRestException : Exception
    {
        public BRGResultInfo BRGResultInfo { get; private set; }

        public BRGRestException(BRGResultInfo inResultInfo, string inMessage) : base(inMessage)
        {
            BRGResultInfo = inResultInfo;
        }
    }
}
