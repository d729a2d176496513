/*
 * Holds hero specs loaded from the "Hero" JSON config as a dictionary keyed by hero id text. It
 * also keeps static tables that map HeroView values to prefab names and list the player views.
 * Instance loads the data on first use and registers Reload with ConfigTool under "Hero". Reload
 * reads the text from ConfigTool on the server and from the PlayerPrefsManager config file on
 * clients. The star-based fragment costs are fixed in code, not read from the config.
 */
using System.Collections.Generic;
using RestSharp.Deserializers;
using Spark;
using UnityEngine;
using RalbeTia.GameConfig;
using RalbeTia.Models;

public class HeroConfigData : Dictionary<string, OneHeroSpecData>
{
    /// <summary>
    /// Prefab name for each view, which is not always the enum name; HeroRabbit, for example, maps
    /// to "HeroGrassSkin".
    /// </summary>
    private static Dictionary<HeroView, string> heroView;

    /// <summary>
    /// Nine player hero views; IsHeroAI tests membership in this list.
    /// </summary>
    public static List<HeroView> PlayerView;

    private static HeroConfigData instance;

    static HeroConfigData()
    {
        Dictionary<HeroView, string> dictionary = new Dictionary<HeroView, string>();
        dictionary.Add(HeroView.BlackMan_1, "BlackMan_1");
        dictionary.Add(HeroView.HeroRabbit, "HeroGrassSkin");
        dictionary.Add(HeroView.HeroYueFei, "HeroSuperSkin");
        dictionary.Add(HeroView.HeroDouxiao, "HeroFire_douxiao");
        dictionary.Add(HeroView.AI_grass_01, "AI_grass_01");
        dictionary.Add(HeroView.AI_grass_02, "AI_grass_02");
        dictionary.Add(HeroView.AI_grass_03, "AI_grass_03");
        dictionary.Add(HeroView.AI_water_01, "AI_water_01");
        dictionary.Add(HeroView.AI_water_02, "AI_water_02");
        dictionary.Add(HeroView.AI_water_03, "AI_water_03");
        dictionary.Add(HeroView.AI_ghost_01, "AI_ghost_01");
        dictionary.Add(HeroView.AI_ghost_02, "AI_ghost_02");
        dictionary.Add(HeroView.AI_ghost_03, "AI_ghost_03");
        dictionary.Add(HeroView.AI_rock_01, "AI_rock_01");
        dictionary.Add(HeroView.AI_rock_02, "AI_rock_02");
        dictionary.Add(HeroView.AI_rock_03, "AI_rock_03");
        dictionary.Add(HeroView.AI_fly_01, "AI_fly_01");
        dictionary.Add(HeroView.AI_fly_02, "AI_fly_02");
        dictionary.Add(HeroView.AI_fly_03, "AI_fly_03");
        dictionary.Add(HeroView.AI_machine_01, "AI_machine_01");
        dictionary.Add(HeroView.AI_machine_02, "AI_machine_02");
        dictionary.Add(HeroView.AI_machine_03, "AI_machine_03");
        dictionary.Add(HeroView.HeroFire, "HeroFire");
        dictionary.Add(HeroView.HeroWater, "HeroWater");
        dictionary.Add(HeroView.HeroGrass, "HeroGrass");
        dictionary.Add(HeroView.HeroGhost, "HeroGhost");
        dictionary.Add(HeroView.HeroRock, "HeroRock");
        dictionary.Add(HeroView.HeroFly, "HeroFly");
        dictionary.Add(HeroView.HeroSuper, "HeroSuper");
        dictionary.Add(HeroView.HeroNWater, "HeroNWater");
        dictionary.Add(HeroView.HeroQueen, "HeroQueen");
        heroView = dictionary;
        PlayerView = new List<HeroView>
        {
            HeroView.HeroFire,
            HeroView.HeroGhost,
            HeroView.HeroGrass,
            HeroView.HeroWater,
            HeroView.HeroRock,
            HeroView.HeroFly,
            HeroView.HeroSuper,
            HeroView.HeroNWater,
            HeroView.HeroQueen
        };
    }

    /// <summary>
    /// True only for views in PlayerView.
    /// </summary>
    public static bool IsHeroAI(HeroView AIView)
    {
        return PlayerView.Contains(AIView);
    }

    /// <summary>
    /// True only for the five listed hero ids.
    /// </summary>
    public static bool IsGirl(int heroId)
    {
        return heroId == 101 || heroId == 102 || heroId == 104 || heroId == 107 || heroId == 108;
    }

    /// <summary>
    /// Returns null for a view with no mapping.
    /// </summary>
    public static string GetHeroView(HeroView view)
    {
        if (heroView.ContainsKey(view))
        {
            return heroView[view];
        }
        return null;
    }

    /// <summary>
    /// Reload replaces the static instance, so read Instance each time instead of keeping the
    /// returned object.
    /// </summary>
    public static HeroConfigData Instance
    {
        get
        {
            if (instance == null)
            {
                Reload();
                ConfigTool.AddReloadFun("Hero", Reload);
            }
            return instance;
        }
    }

    private static void Reload()
    {
        JsonDeserializer jsonDeserializer = new JsonDeserializer();
        string configText;
        // On the server the text comes from ConfigTool; on clients it comes from the locally
        // stored config file.
        if (SparkNetwork.isServer)
        {
            configText = ConfigTool.GetConfigText("Hero");
        }
        else
        {
            configText = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("Hero");
        }
        instance = jsonDeserializer.Deserialize<HeroConfigData>(configText);
    }

    /// <summary>
    /// Returns null for an unknown id instead of throwing.
    /// </summary>
    public OneHeroSpecData GetOneHeroSpecData(int heroId)
    {
        string key = heroId.ToString();
        if (this.ContainsKey(key))
        {
            return this[key];
        }
        return null;
    }

    /// <summary>
    /// Returns the spec's ani value for any star, or null when the id is missing.
    /// </summary>
    public string GetHeroViewName(int heroCfg, int star = 1)
    {
        string key = heroCfg.ToString();
        if (ContainsKey(key))
        {
            if (star >= 1 && star <= 5)
            {
                return this[key].ani;
            }
            return this[key].ani;
        }
        return null;
    }

    /// <summary>
    /// Star 1 gives 7, star 2 gives 18, and every other value, including 0, gives 30.
    /// </summary>
    public int GetFragmentByStar(int initStar)
    {
        switch (initStar)
        {
            default:
                return 30;
            case 1:
                return 7;
            case 2:
                return 18;
        }
    }

    /// <summary>
    /// Stars 1 to 4 give 20, 25, 30 and 40; any other star gives -1.
    /// </summary>
    public int GetEvoFragment(int currentStar)
    {
        switch (currentStar)
        {
            default:
                return -1;
            case 1:
                return 20;
            case 2:
                return 25;
            case 3:
                return 30;
            case 4:
                return 40;
        }
    }
}
