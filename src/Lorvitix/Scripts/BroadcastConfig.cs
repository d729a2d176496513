/*
 * Holds two tables for the scrolling broadcast, each loaded on the first read of its Instance from
 * the client's downloaded file. Each is registered with ConfigTool, so a newer fetched table
 * replaces it. BroadcastConfig maps an event key to a list of candidate content ids, and
 * BroadcastContent maps a content id to its text and priority. Because content keys are strings
 * and the candidate ids are ints, an id from the first table must be written as a string to look
 * it up in the second.
 */
using System.Collections.Generic;
using RestSharp.Deserializers;

/// <summary>
/// 滚动字幕 (BroadcastManager): 事件键 -> 可选的字幕ID (BroadcastContent), 随机取一个
/// </summary>
public class BroadcastConfig : Dictionary<string, List<int>>
{
    private static BroadcastConfig instance;
    public static BroadcastConfig Instance
    {
        get
        {
            if (instance == null)
            {
                Reload();
                ConfigTool.AddReloadFun("broadcast", Reload);
            }
            return instance;
        }
    }

    private static void Reload()
    {
        JsonDeserializer jsonDeserializer = new JsonDeserializer();
        string jsonString = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("broadcast");
        instance = jsonDeserializer.Deserialize<BroadcastConfig>(jsonString);
    }
}

/// <summary>
/// 滚动字幕内容: 字幕ID -> 文本 ({0} {1} 为名字) 与优先级
/// </summary>
public class BroadcastContent : Dictionary<string, BroadcastContent.OneItem>
{
    private static BroadcastContent instance;
    public static BroadcastContent Instance
    {
        get
        {
            if (instance == null)
            {
                Reload();
                ConfigTool.AddReloadFun("broadcastContent", Reload);
            }
            return instance;
        }
    }

    private static void Reload()
    {
        JsonDeserializer jsonDeserializer = new JsonDeserializer();
        string jsonString = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("broadcastContent");
        instance = jsonDeserializer.Deserialize<BroadcastContent>(jsonString);
    }

    public class OneItem
    {
        public string content { get; set; }
        /// <summary>
        /// 优先级低于正在显示的则不显示
        /// </summary>
        public int priority { get; set; }
    }
}
