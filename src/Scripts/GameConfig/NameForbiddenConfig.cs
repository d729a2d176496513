/*
 * Checks names against a forbidden word list taken from the "name" entry of the "nameForbidden"
 * config, where words are separated by '、'. The singleton is built on the first HasForbiddenWord
 * call, and its constructor loads the list and registers Reload with ConfigTool.
 */
using RestSharp.Deserializers;
using System.Collections.Generic;
using System.Linq;

public class NameForbiddenConfig
{
    private NameForbiddenConfig()
    {
        Reload();
        ConfigTool.AddReloadFun("nameForbidden", Reload);
    }

    private static NameForbiddenConfig _instance;
    private string[] _arr;

    private void Reload()
    {
        JsonDeserializer jsonDeserializer = new JsonDeserializer();
        string jsonString = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("nameForbidden");
        Dictionary<string, string> js = jsonDeserializer.Deserialize<Dictionary<string, string>>(jsonString);
        // The list is lowercased before splitting, so matching ignores case. A missing "name" key
        // throws KeyNotFoundException.
        _arr = js["name"].ToLower().Split('、');
    }

    public static bool HasForbiddenWord(string str)
    {
        if (_instance == null)
        {
            _instance = new NameForbiddenConfig();
        }
        str = str.ToLower();
        var check = _instance._arr.Contains(str);
        if (!check)
        {
            // Tries every substring, trimmed of whitespace, and stops at the first listed one. For
            // example, "abc" tries "a", "ab", "abc", "b", "bc" and "c".
            for (int i = 0; i < str.Length; i++)
            {
                for (int j = i; j < str.Length; j++)
                {
                    string text = str.Substring(i, j - i + 1).Trim();
                    check = _instance._arr.Contains(text);
                    if (check)
                    {
                        break;
                    }
                }
                if (check)
                {
                    break;
                }
            }
        }
        return check;
    }
}
