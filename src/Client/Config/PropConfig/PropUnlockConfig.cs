/*
 * Holds prop unlock data keyed by prop id string, loaded lazily from the "propUnlock" config file
 * and registered with ConfigTool for reloads. Each entry lists costs and loot as parallel int
 * lists, plus an animation name.
 */
using UnityEngine;
using System.Collections.Generic;
using RestSharp.Deserializers;
using RestSharp;
using dataConvert.DB2TEXT;

public class PropUnlockConfig : Dictionary<string, PropUnlockConfig.OnePropUnlockConfig>
{
    public class OnePropUnlockConfig
    {
        public int unlockType { get; set; }
        public int value { get; set; }
        public int stage { get; set; }
        public List<int> unlockLoot { get; set; }
        /// <summary>
        /// costType and costValue are parallel lists.
        /// </summary>
        public List<int> costType { get; set; }
        public List<int> costValue { get; set; }
        public string ani { get; set; }
        public List<int> attrs { get; set; }
        public List<int> property { get; set; }
        public List<float> extraBP { get; set; }

    }

    private static PropUnlockConfig _instance;
    public static PropUnlockConfig Instance
    {
        get
        {
            if (_instance == null)
            {
                Reload();
                ConfigTool.AddReloadFun("propUnlock",Reload);
            }
            return _instance;
        }
    }

    static void Reload()
    {
        JsonDeserializer parser = new JsonDeserializer();

        var responseText = PlayerPrefsManager.Instance.GetCfgFile("propUnlock");

        _instance = parser.Deserialize<PropUnlockConfig>(responseText);
    }

    /// <summary>
    /// Prefix added to an entry's ani to build the animation path.
    /// </summary>
    private static string PATH = "Client/Props/PropAni/";
    public string GetAni(string propId)
    {
        // Unknown ids throw KeyNotFoundException; use get for a lookup that returns null instead.
        var str = PATH + this[propId].ani;
        return str;
    }

    public OnePropUnlockConfig get(string propId)
    {
        // Returns null for an unknown id.
        if (ContainsKey(propId))
        {
            return this[propId];
        }
        return null;
    }
}
