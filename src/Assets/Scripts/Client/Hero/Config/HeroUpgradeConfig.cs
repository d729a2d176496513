/*
 * Holds hero upgrade costs and per-star values loaded from the "heroUpgrade" JSON config, keyed
 * first by hero config id and then by target level, both as strings. The static Instance loads the
 * table on first access and registers Reload with ConfigTool, so a later config reload swaps in a
 * fresh table. Cost lookups read the entry for level + 1, so callers pass the level the hero has
 * now. OneUpgradeData checks the player's gold and items against that entry, and
 * OneLevelUpgradeData picks a pair of values for a given star.
 */
using RestSharp.Deserializers;
using System.Collections.Generic;
using System.Linq;
using RalbeTia.Models;

namespace RalbeTia.GameConfig
{
    public class HeroUpgradeConfig : Dictionary<string, OneUpgradeData>
    {
        private static HeroUpgradeConfig instance;

        public HeroUpgradeConfig()
        {
        }

        public static HeroUpgradeConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    Reload();
                    ConfigTool.AddReloadFun("heroUpgrade", Reload);
                }
                return instance;
            }
        }

        /// <summary>
        /// Server builds read the text through ConfigTool and clients read it from
        /// PlayerPrefsManager; the result replaces the whole instance, so a reference kept to the
        /// old table keeps the old data.
        /// </summary>
        private static void Reload()
        {
            JsonDeserializer deserial = new JsonDeserializer();
            string configtext;
            if (SparkNetwork.isServer)
            {
                configtext = ConfigTool.GetConfigText("heroUpgrade");
            }
            else
            {
                configtext = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("heroUpgrade");
            }
            instance = deserial.Deserialize<HeroUpgradeConfig>(configtext);
        }

        //英雄解锁初始碎片
        public static int GetUnlockSoul(int initStar)
        {
            // Stars outside 1 to 3 give -1; for example, a 2-star hero gives 30.
            switch (initStar)
            {
                case 1:
                    return 10;
                case 2:
                    return 30;
                case 3:
                    return 80;
                default:
                    return -1;
            }
        }
        
        public List<int> getUpgradeCostItem(int configId, int level)
        {
            // Level 0 reads key "1"; an unknown hero, or a level at or past the last entry, throws
            // KeyNotFoundException.
            return this[configId.ToString()][(level + 1).ToString()].cost;
        }
        public List<int> getUpgradeCostValue(int configId, int level)
        {
            return this[configId.ToString()][(level + 1).ToString()].costValue;
        }

        public int getMaxLevel(int configId)
        {
            string key = configId.ToString();

            // Counts the hero's level entries, or gives 0 when the hero has no entry.
            if (ContainsKey(key))
                return this[key].Count;

            return 0;
        }

        public OneUpgradeData GetOneUpgradeData(int heroCfg)
        {
            return this[heroCfg.ToString()];
        }
    }

    public class OneUpgradeData : Dictionary<string, OneLevelUpgradeData>
    {

        public OneUpgradeData()
        {
        }
        public int maxLevel
        {
            get
            {
                return this.Count;
            }
        }

        public OneLevelUpgradeData GetOneLevelUpgradeData(int level)
        {
            return this[level.ToString()];
        }

        /// <summary>
        /// Checks each cost slot in order and stops at the first shortfall. An id of 10000 is
        /// compared with the gold in UserData.Instance; any other id is compared with the count of
        /// the single matching item there, and a missing item counts as not enough. cost and
        /// costValue are read at the same index.
        /// </summary>
        public bool IsUpgradeResEnough(UserData userData,int currentLevel)
        {
            string key = (currentLevel + 1).ToString();
            List<int> cost = this[key].cost;
            List<int> costValue = this[key].costValue;
            for (int i = 0; i < cost.Count; i++)
            {
                if (cost[i] == 10000)
                {
                    if (UserData.Instance.gold < costValue[i])
                        return false;
                }
                else
                {
                    ItemData item = UserData.Instance.Items.SingleOrDefault(s=>s.itemId == cost[i]);
                    if (item == null || item.count < costValue[i])
                        return false;
                }
            }

            return true;
        }
    }

    public class OneLevelUpgradeData
    {
        public OneLevelUpgradeData()
        {
        }

        #region 序列化属性
        public List<int> upgradeValue { get; set; }

        /// <summary>
        /// 消耗
        /// </summary>
        public List<int> cost { get; set; }

        /// <summary>
        /// 消耗数量
        /// </summary>
        public List<int> costValue { get; set; }

        public int[] GetUpValue(int star, int maxStar)
        {
            if (star < 1)
                star = 1;
            if (star > maxStar)
                star = maxStar;

            // Values are stored as one pair per star: star 1 reads indices 0 and 1 and star 3
            // reads 4 and 5, after star is clamped to 1..maxStar.
            int index = 2 * star - 1;
            int[] result = new int[2];
            result[0] = upgradeValue[index - 1];
            result[1] = upgradeValue[index];
            return result;
        }
        #endregion
    }
}
