/*
 * Holds the level-rank table read from the "levelRank" config text, loaded on the first use of
 * Instance and reloadable through the hook it registers with ConfigTool. getLevelRank picks the
 * row with the highest level threshold that a level reaches.
 */
using System.Collections.Generic;
using RestSharp.Deserializers;

/// <summary>
/// 关卡排名: 通过的最高关卡 -> 全服排名 (越小越好)
/// </summary>
public class LevelRankConfig : Dictionary<string, int>
{
    private static LevelRankConfig instance;
    public static LevelRankConfig Instance
    {
        get
        {
            if (instance == null)
            {
                Reload();
                ConfigTool.AddReloadFun("levelRank", Reload);
            }
            return instance;
        }
    }

    private static void Reload()
    {
        JsonDeserializer jsonDeserializer = new JsonDeserializer();
        string jsonString = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("levelRank");
        instance = jsonDeserializer.Deserialize<LevelRankConfig>(jsonString);
    }

    /// <summary>
    /// 不高于 level 的最高一档的排名, 没有则为 0
    /// </summary>
    public int getLevelRank(int level)
    {
        int rank = 0;
        int found = int.MinValue;
        // Keys can come in any order; e.g. with keys 10 and 20, level 15 takes key 10's rank, and
        // level 5 matches neither key and returns 0. int.Parse throws on a non-numeric key.
        foreach (KeyValuePair<string, int> item in this)
        {
            int lv = int.Parse(item.Key);
            if (lv <= level && lv > found)
            {
                found = lv;
                rank = item.Value;
            }
        }
        return rank;
    }
}
