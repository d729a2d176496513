// Bridge for the real RestSharp 106 package: the scripts name the JSON (de)serializers by their older namespaces,
// which moved to RestSharp.Serialization.Json in 106.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace RestSharp.Deserializers
{
    public class JsonDeserializer : RestSharp.Serialization.Json.JsonDeserializer
    {
        // The scripts also hand it the JSON text itself.
        public T Deserialize<T>(string content) { return (T)DeserializeText(typeof(T), content); }

        // RestSharp 106 maps a class derived from Dictionary<,> like a plain object and leaves its entries empty; the
        // scripts' config tables are such classes (their rows may be such classes too, e.g. HeroUpgradeConfig), as the
        // older RestSharp filled them. Those are filled entry by entry here, everything else goes to RestSharp.
        private object DeserializeText(Type type, string content)
        {
            Type dictionary = DictionaryBase(type);
            if (dictionary == null)
            {
                var response = new RestResponse { Content = content };
                try
                {
                    return typeof(RestSharp.Serialization.Json.JsonDeserializer).GetMethod("Deserialize")
                        .MakeGenericMethod(type).Invoke(this, new object[] { response });
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    throw;
                }
            }
            Type[] args = dictionary.GetGenericArguments();
            var json = SimpleJson.DeserializeObject(content) as IDictionary<string, object>;
            if (json == null)
                throw new System.Runtime.Serialization.SerializationException("not a JSON object: " + type.Name);
            var target = (IDictionary)Activator.CreateInstance(type);
            foreach (KeyValuePair<string, object> entry in json)
            {
                object key = args[0] == typeof(string) ? entry.Key : Convert.ChangeType(entry.Key, args[0]);
                target[key] = DeserializeText(args[1], SimpleJson.SerializeObject(entry.Value));
            }
            return target;
        }

        private static Type DictionaryBase(Type type)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
                return null;
            for (Type t = type.BaseType; t != null; t = t.BaseType)
            {
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
                    return t;
            }
            return null;
        }
    }
}

namespace RestSharp.Serializers
{
    public class JsonSerializer : RestSharp.Serialization.Json.JsonSerializer { }
}

// Older RestSharp had its HTTP helpers in RestSharp.Extensions.MonoHttp; SystemSettingLogic.cs imports the namespace
// without using anything from it.
namespace RestSharp.Extensions.MonoHttp
{
    internal static class NamespaceMarker { }
}
