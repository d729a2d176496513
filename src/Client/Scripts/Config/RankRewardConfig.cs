/*
 * Defines several config singletons that are loaded on first use, each a dictionary deserialized
 * from JSON: leaderboard rank rewards, reset-stage prices, store items and rift rewards. Every
 * Instance getter loads once on first access. All of them except ResetStageConfig register their
 * Reload with ConfigTool, so a refresh swaps in a new instance. RankRewardConfig and
 * RftStoreConfig turn the JSON's string keys into int keys after loading, so numeric lookups need
 * no formatting.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using RalbeTia.Utils;
using RestSharp.Deserializers;
using RalbeTia.Models;
using RalbeTia.GameConfig;

namespace RalbeTia.GameConfig
{
    /// <summary>
    /// 排行榜奖励配置
    /// </summary>
    public class RankRewardConfig : Dictionary<string,int>
    {
		private static RankRewardConfig instance;
        /// <summary>
        /// Int-keyed copy of the loaded entries, filled by init; GetReward reads only this copy.
        /// </summary>
        Dictionary<int, int> dict = new Dictionary<int, int>();

        public RankRewardConfig()
        {

        }

		public static RankRewardConfig Instance {
			get {
				if(instance == null)
				{
				Reload();
				ConfigTool.AddReloadFun("rankReward",Reload);
				}
				return instance;
			}
		}
        #region 载入配置数据
		 static void Reload()
         {
            var des = new JsonDeserializer();
            string content = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("rankReward");
            instance = des.Deserialize<RankRewardConfig>(content);
            // init has to run after deserialization, because the JSON fills only the string-keyed
            // base dictionary.
            instance.init();
        }
        #endregion

        private void init()
        {
            dict.Clear();
            foreach (var item in this)
            {
                // int.Parse throws on a key that is not an integer, which stops the whole reload.
                int key = int.Parse(item.Key);
                dict.Add(key, item.Value);


            }
        }

        public BagItem GetReward(int rank)
        {
            if (dict.ContainsKey(rank))
            {
                // The stored value is a loot group id, and only the first item of that group is
                // returned; null comes back when the rank has no entry or the group is empty.
                var lootGroupItems = LootConfig.Instance.GetLootItem(dict[rank]);

                if (lootGroupItems != null && lootGroupItems.Count > 0)
                {
                    return lootGroupItems[0];
                }
            }

            return null;
        }
    }

    /// <summary>
    /// 重置天数 & 引导重置天赋的价格(钻石)
    /// </summary>
    public class ResetStageConfig : Dictionary<string,int>
    {
		private static ResetStageConfig instance;

        
        public ResetStageConfig()
        {

        }

		public static ResetStageConfig Instance {
			get {
				if(instance == null)
				{
				var des = new JsonDeserializer();
				// Unlike the other configs here, this one reads through ConfigTool.GetConfigText
				// and registers no reload, so it keeps the contents it first loaded.
				instance = des.Deserialize<ResetStageConfig>(ConfigTool.GetConfigText("resetStage"));
				}
				return instance;
			}
			
		}

        public int GetResetStageValue(int resetTime)
        {            
            string indexKey = resetTime.ToString();

            // A reset count beyond the number of entries falls back to the key equal to Count;
            // with keys "1" to "5", a count of 8 reads key "5". A key that is still missing
            // returns 0.
            if (resetTime > instance.Count)
            {
                indexKey = instance.Count.ToString();
            }

            if (this.ContainsKey(indexKey))
            {
                return this[indexKey];
            }
            return 0;
        }

    }

	public class RftStoreConfig : Dictionary<int,RftStoreConfig.OneItemConfig>{
		public class OneItemConfig{
			public int series{get;set;}
			public int goods{get;set;}
			public int quantity{get;set;}
			public int costType{get;set;}
			public int costValue{get;set;}
			public string method {get;set;}
		}
		//商品系列 (series), 英雄/宠物/装备与商店页签 superMarketMenuLogic.TABHERO/TABPET/TABEQUIP 相同
		public enum ItemSeries{
			HERO = 0,
			PET = 1,
			WEAPON = 2,
			STAMINA = 5,
			ENERGY = 6,
		}
		//购买用的货币 (costType)
		public enum PointType{
			POINT_GOLD = 0,
			POINT_DIAMON = 1,
			POINT_HERO_BADGE = 2,
			POINT_MEDAL = 3,
			POINT_BOUNTY = 4,
		}
		private static RftStoreConfig _instance;
		public static RftStoreConfig Instance{
			get{
				if(_instance == null){
					Reload();
					ConfigTool.AddReloadFun("rftStore",Reload);
				}
				return _instance;
            
			}
        
		}
        #region 载入配置数据
        static void Reload()
        {
            var des = new JsonDeserializer();
            string content = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("rftStore");
            // The JSON is read with string keys and copied into a new int-keyed instance, so
            // parsing each key as an int happens here once.
            Dictionary<string, OneItemConfig> t = des.Deserialize<Dictionary<string, OneItemConfig>>(content);
			_instance = new RftStoreConfig ();
			foreach (KeyValuePair<string, OneItemConfig> kv in t) {
				_instance.Add(int.Parse(kv.Key),kv.Value);
			}
        }
        #endregion
		//index是从1开始的
		public List<OneItemConfig>GetOneClassItems(int index){
			// Filters by series, sorts by the numeric item key and projects to the item configs,
			// reading from the singleton instead of this object.
			return Instance.Where(kv=>kv.Value.series ==index).OrderBy(kv=>kv.Key).Select(kv=>kv.Value).ToList();
		}

	}
    /// <summary>
    /// 裂隙奖励配置
    /// </summary>
    public class RiftRewardConfig : Dictionary<string, List<int>>
    {
		private static RiftRewardConfig instance;

        public RiftRewardConfig()
        {

        }

		public static RiftRewardConfig Instance{
			get{
				if(instance == null)
				{
					Reload();
					ConfigTool.AddReloadFun("riftReward",Reload);	
				}
				return instance;
			}
		}
		
		
		
		
		
        #region 载入配置数据
		 static void Reload()
         {
            var des = new JsonDeserializer();
            string content = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("riftReward");
           
            instance = des.Deserialize<RiftRewardConfig>(content);
        }
        #endregion

        public int getRiftLoot(int stage, int lootLv)
        {
			string key = stage.ToString();
            // Each stage key maps to a list indexed by loot level; a missing stage or an
            // out-of-range level throws.
            return this[key][lootLv];
        }

        public int getOtherRewardCount(int miskLevel)
        {
			string key = miskLevel.ToString();
            // Reads the second element of the list for the given key.
            return this[key][1];
        }
    }

}
