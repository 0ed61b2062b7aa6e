// Stand-in for the maker's library lorrevia.com.UCS.Json (not available): the owner list of the relay API.
using System.Runtime.Serialization;
using lorrevia.com.Bridge.Json;

namespace lorrevia.com.UCS.Json
{
    [DataContract]
    public class JsonOwner
    {
        [DataMember]
        public string OwnerID { get; set; }
        [DataMember]
        public string OwnerCD { get; set; }
    }

    [DataContract]
    public class JsonOwners : JsonBase
    {
        [DataMember]
        public JsonOwner[] Owners { get; set; }
        [DataMember]
        public bool hasNext { get; set; }

        public static JsonOwners GetObject(string inJsonString)
        {
            return Deserialize<JsonOwners>(inJsonString);
        }

        public override string GetJsonString()
        {
            return Serialize(this);
        }
    }
}
