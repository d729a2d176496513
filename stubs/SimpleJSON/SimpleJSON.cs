// Stand-in for SimpleJSON: JSON.Parse gives a JSONNode over Newtonsoft.Json's JToken; node["key"] reads a member
// (a missing one gives an empty node rather than null, as in SimpleJSON) and AsInt reads the value as a number (0 if it is none).
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            return new JSONNode(JToken.Parse(aJSON));
        }
    }

    public class JSONNode
    {
        readonly JToken token;
        internal JSONNode(JToken token) { this.token = token; }

        public JSONNode this[string aKey]
        {
            get { return new JSONNode((token as JObject)?[aKey]); }
        }

        public int AsInt
        {
            get
            {
                string text = token is JValue v && v.Value != null ? System.Convert.ToString(v.Value, CultureInfo.InvariantCulture) : "";
                return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? (int)d : 0;
            }
        }
    }
}
