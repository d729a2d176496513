/*
 * Holds hero unlock requirements from the "heroUnlock" config, keyed by hero id as a string.
 * Instance loads the table on first access from PlayerPrefsManager and registers Reload with
 * ConfigTool, so a reload replaces the table. UnlockType numbers four unlock routes from 1 to 4.
 */
using System.Collections.Generic;
using RestSharp.Deserializers;

public class HeroUnlock : Dictionary<string, OneHeroUnlockData>
{
    public enum UnlockType
    {
        diamond = 1,
        growthTask = 2,
        token = 3,
        seasonToken = 4,
    }

    private static HeroUnlock instance;

    public HeroUnlock()
    {
    }

    public static HeroUnlock Instance
    {
        get
        {
            if (instance == null)
            {
                Reload();
                ConfigTool.AddReloadFun("heroUnlock", Reload);
            }
            return instance;
        }
    }

    private static void Reload()
    {
        JsonDeserializer deserial = new JsonDeserializer();
        string cfgFile = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("heroUnlock");
       
        instance = deserial.Deserialize<HeroUnlock>(cfgFile);
    }

    /// <summary>
    /// Returns null for a hero with no entry, where the indexer would throw.
    /// </summary>
    public OneHeroUnlockData GetHeroUnlockData(int heroId)
    {
        string key = heroId.ToString();
        if (ContainsKey(key))
            return this[key];

        return null;
    }
}

public class OneHeroUnlockData
{
    public OneHeroUnlockData()
    {
    }

    public int condition { get; set; }
    public int diamond { get; set; }
}
