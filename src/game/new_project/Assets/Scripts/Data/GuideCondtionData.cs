/*
 * Loads the guide-condition config on the first use of Instance, running the "guideCondition"
 * config text through RestSharp's JSON deserializer into a map from guide id text to priority and
 * content index. It also hands Reload to ConfigTool.AddReloadFun under the same name, and
 * GetGuideData returns null for an unknown id.
 */
using System.Collections.Generic;
using RestSharp.Deserializers;

/// <summary>
/// 引导条件配置 (GuideManager): 引导ID -> 优先级与提示索引
/// </summary>
public class GuideCondtionData : Dictionary<string, OneGuide>
{
    private static GuideCondtionData instance;
    public static GuideCondtionData Instance
    {
        get
        {
            if (instance == null)
            {
                Reload();
                ConfigTool.AddReloadFun("guideCondition", Reload);
            }
            return instance;
        }
    }

    private static void Reload()
    {
        JsonDeserializer jsonDeserializer = new JsonDeserializer();
        string jsonString = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("guideCondition");
        instance = jsonDeserializer.Deserialize<GuideCondtionData>(jsonString);
    }

    public OneGuide GetGuideData(int id)
    {
        // Keys are the id's decimal text, so id 7 looks up "7".
        string key = id.ToString();
        if (ContainsKey(key))
        {
            return this[key];
        }
        return null;
    }
}

public class OneGuide
{
    public int priority { get; set; }
    /// <summary>
    /// 需要提示的索引
    /// </summary>
    public int content { get; set; }
}
