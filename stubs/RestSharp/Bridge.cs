// Bridge for the real RestSharp 106 package: the scripts name the JSON (de)serializers by their older namespaces,
// which moved to RestSharp.Serialization.Json in 106.
namespace RestSharp.Deserializers
{
    public class JsonDeserializer : RestSharp.Serialization.Json.JsonDeserializer
    {
        // The scripts also hand it the JSON text itself.
        public T Deserialize<T>(string content) { return Deserialize<T>(new RestResponse { Content = content }); }
    }
}

namespace RestSharp.Serializers
{
    public class JsonSerializer : RestSharp.Serialization.Json.JsonSerializer { }
}
