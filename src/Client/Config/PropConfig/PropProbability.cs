/*
 * Maps rank numbers to weight lists, loaded lazily from the "propProbability" config file and
 * reloadable through ConfigTool.
 */
using UnityEngine;
using System.Collections.Generic;
using RestSharp.Deserializers;
using RestSharp;
using RalbeTia.Models;

public class PropProbability : Dictionary<string, OneRankData>
{
    private static PropProbability instance;
    public static PropProbability Instance
    {
        get
        {
            if (instance == null)
            {
                Reload();
                ConfigTool.AddReloadFun("propProbability", Reload);
            }
            return instance;
        }
    }

    static void Reload()
    {
        JsonDeserializer parser = new JsonDeserializer();

        var responseText = PlayerPrefsManager.Instance.GetCfgFile("propProbability");
        instance = parser.Deserialize<PropProbability>(responseText);
    }

    #region get from config
    public OneRankData GetOneRankData(int rank)
    {
        var key = rank.ToString();
        // Ranks are looked up as strings; an unknown rank returns null rather than throwing.
        if (ContainsKey(key))
        {
            return this[key];
        }
        return null;
    }
    #endregion
}
