// Stand-in for the (older, Hashtable-based) MiniJSON: MiniJSON.jsonEncode/jsonDecode and the string extension
// hashtableFromJson. Objects decode to Hashtable, arrays to ArrayList, numbers to double, plus string, bool and null;
// text that is not JSON decodes to null. The JSON itself is read and written by Newtonsoft.Json.
using System.Collections;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class MiniJSON
{
    public static object jsonDecode(string json)
    {
        if (json == null) return null;
        try
        {
            using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
            {
                JToken token = JToken.ReadFrom(reader);
                if (reader.Read()) return null;
                return ToPlain(token);
            }
        }
        catch (JsonException) { return null; }
    }

    public static string jsonEncode(object json)
    {
        try { return JsonConvert.SerializeObject(json); }
        catch (JsonException) { return null; }
    }

    static object ToPlain(JToken token)
    {
        switch (token.Type)
        {
            case JTokenType.Object:
                var table = new Hashtable();
                foreach (JProperty p in ((JObject)token).Properties()) table[p.Name] = ToPlain(p.Value);
                return table;
            case JTokenType.Array:
                var list = new ArrayList();
                foreach (JToken item in (JArray)token) list.Add(ToPlain(item));
                return list;
            case JTokenType.Integer:
            case JTokenType.Float: return token.Value<double>();
            case JTokenType.Boolean: return token.Value<bool>();
            case JTokenType.Null:
            case JTokenType.Undefined: return null;
            default: return token.Value<string>();
        }
    }
}

public static class MiniJsonExtensions
{
    public static Hashtable hashtableFromJson(this string json)
    {
        return MiniJSON.jsonDecode(json) as Hashtable;
    }
}
