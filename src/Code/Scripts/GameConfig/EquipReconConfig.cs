/*
 * Loads the "recon" config, which maps a level string to a list of entries, and after each load
 * rebuilds costDic, an index keyed by level, quality and type packed into ThreeInts. GetCostItems
 * and GetCostValue look up that index and return the entry's cost or costValue list, or null when
 * no entry matches exactly.
 */
using System.Collections.Generic;
using RestSharp.Deserializers;
using RalbeTia.Models;
using UnityEngine;


namespace RalbeTia.GameConfig
{
    public class EquipReconConfig : Dictionary<string, List<EquipReconConfig.OneEquipReconData>>
    {

        static EquipReconConfig instance;
        public static EquipReconConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    Reload();
                    ConfigTool.AddReloadFun("recon", Reload);
                }
                return instance;
            }
        }

        static void Reload()
        {
            var deserializer = new JsonDeserializer();
            var text = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("recon");
            instance = deserializer.Deserialize<EquipReconConfig>(text);
            // init has to follow deserialization; without it costDic stays empty and every lookup
            // returns null.
            instance.init();
        }

        Dictionary<ThreeInts, OneEquipReconData> costDic = new Dictionary<ThreeInts, OneEquipReconData>();
        void init()
        {
            // Clearing first lets init run again on the same instance without duplicate-key
            // failures from old entries.
            costDic.Clear();
            foreach (var level in this)
            {
                for (int i = 0; i < level.Value.Count; i++)
                {
                    ThreeInts key = new ThreeInts();
                    // int.Parse throws on a non-numeric level key.
                    key.int0 = int.Parse(level.Key);
                    key.int1 = level.Value[i].quality;
                    key.int2 = level.Value[i].type;
                    // Add throws if one level lists two entries with the same quality and type.
                    costDic.Add(key, level.Value[i]);

                }
            }
        }

        /// <summary>
        /// lv is the integer form of a level key from the file, so it must match that key exactly.
        /// </summary>
        public List<int> GetCostItems(int lv, int quality, int type)
        {
            ThreeInts key = new ThreeInts();
            key.int0 = lv;
            key.int1 = quality;
            key.int2 = type;
            if (costDic.ContainsKey(key))
            {
                return costDic[key].cost;
            }
            return null;
        }
        public List<int> GetCostValue(int lv, int quality, int type)
        {
            ThreeInts key = new ThreeInts();
            key.int0 = lv;
            key.int1 = quality;
            key.int2 = type;
            if (costDic.ContainsKey(key))
            {
                return costDic[key].costValue;
            }
            return null;
        }

        public class OneEquipReconData
        {
            public int quality { get; set; }
            public int type { get; set; }
            public List<int> cost { get; set; }
            public List<int> costValue { get; set; }
        }
    }

}
