/*
 * Holds AI equipment rows keyed by hero level threshold, loaded on the first use of Instance and
 * reloadable through ConfigTool. On the game server the text comes from ConfigTool.GetConfigText;
 * on a client it comes from the cached config file.
 */
using System.Collections.Generic;
using RestSharp.Deserializers;

namespace RalbeTia.GameConfig
{
    /// <summary>
    /// AI 的装备: 英雄等级 -> 装备ID, 强化等级, 装备ID, 强化等级...
    /// </summary>
    public class AIEquipConfig : Dictionary<string, List<int>>
    {
        private static AIEquipConfig instance;
        public static AIEquipConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    Reload();
                    ConfigTool.AddReloadFun("aiEquip", Reload);
                }
                return instance;
            }
        }

        private static void Reload()
        {
            JsonDeserializer deserializer = new JsonDeserializer();
            string text;
            if (SparkNetwork.isServer)
            {
                text = ConfigTool.GetConfigText("aiEquip");
            }
            else
            {
                text = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("aiEquip");
            }
            instance = deserializer.Deserialize<AIEquipConfig>(text);
        }

        /// <summary>
        /// 不高于 heroLv 的最高一档的装备, 没有则为 null
        /// </summary>
        public List<int> GetAIEquips(int heroLv)
        {
            List<int> equips = null;
            int found = int.MinValue;
            // This is the same threshold search as the level-rank table: e.g. with keys 1, 5 and
            // 10, heroLv 7 takes key 5's list, and a heroLv below every key gives null. The list
            // returned is the one the config holds.
            foreach (KeyValuePair<string, List<int>> item in this)
            {
                int lv = int.Parse(item.Key);
                if (lv <= heroLv && lv > found)
                {
                    found = lv;
                    equips = item.Value;
                }
            }
            return equips;
        }
    }
}
