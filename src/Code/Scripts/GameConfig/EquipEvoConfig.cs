/*
 * Holds evolution requirements keyed by equipment id string, loaded from ConfigTool on the server
 * or from the player-prefs store on the client. Each entry lists material item ids with a parallel
 * list of quantities. GetEvoMat repackages one entry as that pair of lists. GetTotalEvoMat walks
 * the equipment's series in EquipConfig and sums the requirements of every stage sorted before it.
 */
using System.Collections.Generic;
using System.Linq;
using RestSharp.Deserializers;
using RalbeTia.GameConfig;
using RalbeTia.Models;

public class EquipEvoConfig : Dictionary<string, EquipEvoConfig.OneConfig>
{

    #region Base

    /// <summary>
    /// These are the only material ids GetTotalEvoMat tallies.
    /// </summary>
    public static List<int> EvoMaterail = new List<int>()
    {
        10016,10017,10018
    };

    static EquipEvoConfig _instance;
    public static EquipEvoConfig Instance
    {
        get
        {
            if (_instance == null)
            {
                Reload();
                ConfigTool.AddReloadFun("equipEvo_new", Reload);
            }
            return _instance;
        }
    }

    static void Reload()
    {
        var deserializer = new JsonDeserializer();
        string text;

        if (SparkNetwork.isServer)
        {
            text = ConfigTool.GetConfigText("equipEvo_new");

        }
        else
        {
            text = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("equipEvo_new");

        }
        _instance = deserializer.Deserialize<EquipEvoConfig>(text);
    }

    #endregion
    /// <summary>
    /// 获取兑换材料，第一个list是材料id，第二个list是数量
    /// </summary>
    /// <param name="equipId"></param>
    /// <returns></returns>
    public List<List<int>> GetEvoMat(int equipId)
    {
        string key = equipId.ToString();
        // Reads through the static Instance rather than this.
        if (!Instance.ContainsKey(key))
        {
            return null;
        }
        // Index 0 holds the item ids and index 1 the quantities, matched by position.
        List<List<int>> evoConfig = new List<List<int>>() { Instance[key].item,Instance[key].quantity };
        return evoConfig;
    }
    /// <summary>
    /// 获取该装备总共需要的材料数量
    /// </summary>
    /// <param name="equipId"></param>
    /// <returns></returns>
    public Dictionary<int, int> GetTotalEvoMat(int equipId)
    {
        // Each tracked id is seeded with zero, so the result always has these three keys even when
        // nothing is summed.
        Dictionary<int, int> retDic = new Dictionary<int, int>() { { EvoMaterail[0], 0 }, { EvoMaterail[1], 0 }, { EvoMaterail[2], 0 } };
        OneEquipConfig oneEquip = EquipConfig.Instance.get(equipId);
        int part = oneEquip.itemId;
        // The series is ordered by key as strings, ascending; when equipId is first, it is the
        // base stage and gets all zeros.
        List<KeyValuePair<string, OneEquipConfig>> oneSeries = EquipConfig.Instance.Where(kv =>
        {
            return kv.Value.series == oneEquip.series;
        }).OrderBy(kv =>
        {
            return kv.Key;
        }).ToList();

        if (oneSeries[0].Key == equipId.ToString())
        {
            return retDic;
        }
        // Adds the entries of every stage sorted before equipId and stops at it; for series 101,
        // 102 and 103 with equipId 103, the entries of 101 and 102 are summed. Material ids
        // outside EvoMaterail are skipped.
        for (int i = 0; i < oneSeries.Count; i++)
        {
            var one = oneSeries[i];
            if (one.Key == equipId.ToString())
            {
                break;
            }
            List<List<int>> thisEvo = GetEvoMat(int.Parse(one.Key));
            for (int j = 0; j < thisEvo[0].Count; j++)
            {
                int itemId = thisEvo[0][j];
                int count = thisEvo[1][j];
                if (!retDic.ContainsKey(itemId))
                {
                    continue;
                }
                retDic[itemId] += count;
            }

        }
        return retDic;

    }

    #region Module

    public class OneConfig
    {
        public List<int> item { get; set; }
        public List<int> quantity { get; set; }

    }

    #endregion

}
