/*
 * Loads the mist challenge task values from the "champStage" config text on the first use of
 * Instance, and finds one task's comparison type and target value. Instance also registers Reload
 * with ConfigTool, so a later reload replaces the shared instance.
 */
using System.Collections.Generic;
using RestSharp.Deserializers;

/// <summary>
/// 迷雾挑战的任务数值: 阶段 -> 每行 [地图代码, 任务ID (Quest4stage), 比较类型, 目标值]
/// </summary>
public class ChampStage : Dictionary<string, List<List<int>>>
{
    /// <summary>
    /// 地图代码 -> 关卡里迷雾地图 (PVEBattleInit.MistMap) 下保留的子物体名
    /// </summary>
    public static Dictionary<int, string> mapCode2String = new Dictionary<int, string>
    {
        { 1, "map1" },
        { 2, "map2" },
        { 3, "map3" },
    };

    private static ChampStage instance;
    public static ChampStage Instance
    {
        get
        {
            if (instance == null)
            {
                Reload();
                // Registered on the access that first loads the config; after that instance is set
                // and this branch is skipped.
                ConfigTool.AddReloadFun("champStage", Reload);
            }
            return instance;
        }
    }

    private static void Reload()
    {
        JsonDeserializer jsonDeserializer = new JsonDeserializer();
        string jsonString = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("champStage");
        instance = jsonDeserializer.Deserialize<ChampStage>(jsonString);
    }

    /// <summary>
    /// 任务的 [比较类型, 目标值], 没有配置则为 null
    /// </summary>
    public List<int> GetTaskValue(int stage, int mapCode, int taskId)
    {
        string key = stage.ToString();
        if (!ContainsKey(key))
        {
            return null;
        }
        // Rows are checked in order and the first row matching both map code and task id wins;
        // e.g. row [2, 7, 1, 30] with mapCode 2 and taskId 7 gives [1, 30].
        foreach (List<int> row in this[key])
        {
            if (row[0] == mapCode && row[1] == taskId)
            {
                // A new list, so a caller that changes it leaves the config row as it was.
                return new List<int> { row[2], row[3] };
            }
        }
        return null;
    }
}
