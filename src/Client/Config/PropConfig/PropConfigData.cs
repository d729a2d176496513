/*
 * Holds every prop's spec, keyed by prop id as a string, and loads it from server text or the
 * client config file. It also does static id arithmetic: a prop id rounds down to its base id, and
 * a base id maps to a storage index. Icons are resolved through PreLoadManager using each spec's
 * ani.
 */
using UnityEngine;
using System.Collections.Generic;
using RestSharp.Deserializers;
using RestSharp;
using dataConvert.DB2TEXT;
using System.Linq;
using RalbeTia.Models;
using Spark;



public class PropConfigData : Dictionary<string,OnePropSpecData>
{

    private static PropConfigData instance;



    public static int PROP_COUNT = 7;
    public static PropConfigData Instance
    {
        get
        {
            if (instance == null)
            {
                Reload();
                ConfigTool.AddReloadFun("prop",Reload);
            }
            return instance;
        }
    }

    static void Reload()
    {
        JsonDeserializer parser = new JsonDeserializer();

        string propJson = null;
        if (SparkNetwork.isServer)
        {
            propJson = ConfigTool.GetConfigText("prop");
        }
        else {
            propJson = PlayerPrefsManager.Instance.GetCfgFile("prop");

        }

        instance = parser.Deserialize<PropConfigData>(propJson);
    }


    #region static function
    //存储时的序号,从0开始
    public static int BaseId2StoreIndex(int baseId)
    {
        // Uses the tens and hundreds digits minus one: 1020 gives 20/10-1 = 1, and 1010 gives 0.
        return (baseId % 1000 / 10) - 1;
    }

    //获取基础Id
    public static int PropId2BasePropId(int propId)
    {
        // Drops the last digit: 1023 gives 1020.
        return (propId / 10) * 10;
    }

    #endregion

    #region is or not
    //判断是不是除套以外的道具
    public static bool IsUniqueProp(int propId)
    {
        // True only for ids 999 through 1008.
        switch (propId)
        {
            case 999:
            case 1000:
            case 1001:
            case 1002:
            case 1003:
            case 1004:
            case 1005:
            case 1006:
            case 1007:
            case 1008:
                return true;
            default:
                return false;
        }
    }
    #endregion

    #region get from config
    public OnePropSpecData GetOnePropSpecData(int propId)
    {
        // Unknown ids throw KeyNotFoundException here rather than returning null.
        return this[propId.ToString()];
    }

    public Sprite GetPropIcon(int propId)
    {
        return PreLoadManager.Instance.GetItemIcon(this[propId.ToString()].ani);
    }
    #endregion
}
