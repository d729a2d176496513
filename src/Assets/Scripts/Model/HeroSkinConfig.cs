/*
 * Loads skin records from the "skin" JSON config, keyed by skin id text. Instance loads them on
 * first use and registers Reload with ConfigTool.
 */
using System.Collections.Generic;
using RestSharp.Deserializers;
using Spark;

public class HeroSkinConfig : Dictionary<string, OneSkinData>
{
    private static HeroSkinConfig instance;

    public static HeroSkinConfig Instance
    {
        get
        {
            if (instance == null)
            {
                Reload();
                ConfigTool.AddReloadFun("skin", Reload);
            }
            return instance;
        }
    }

    private static void Reload()
    {
        JsonDeserializer jsonDeserializer = new JsonDeserializer();
        // Both server and client read the stored config file here.
        string configText = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("skin");
        instance = jsonDeserializer.Deserialize<HeroSkinConfig>(configText);
    }

    public OneSkinData GetOneSkinData(int skinId)
    {
        string key = skinId.ToString();
        if (ContainsKey(key))
        {
            return this[key];
        }
        return null;
    }
}
