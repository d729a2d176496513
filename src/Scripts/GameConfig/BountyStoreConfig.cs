/*
 * Builds the bounty store's goods on the first read of Instance by reading the "bountyStore"
 * config file into a dictionary keyed by the good's index as a string. Get finds one good by its
 * integer index.
 */
using System.Collections.Generic;
using RestSharp.Deserializers;

namespace RalbeTia.GameConfig
{
    /// <summary>
    /// 赏金商店: 序号(从0开始) -> 商品, 用赏金币购买
    /// </summary>
    public class BountyStoreConfig : Dictionary<string, BountyStoreConfig.OneItemConfig>
    {
        private static BountyStoreConfig instance;
        public static BountyStoreConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    Reload();
                    ConfigTool.AddReloadFun("bountyStore", Reload);
                }
                return instance;
            }
        }

        private static void Reload()
        {
            JsonDeserializer jsonDeserializer = new JsonDeserializer();
            string jsonString = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("bountyStore");
            instance = jsonDeserializer.Deserialize<BountyStoreConfig>(jsonString);
        }

        public OneItemConfig Get(int index)
        {
            // The indexer throws KeyNotFoundException for an index with no entry, such as one past
            // the last good. There is no default here, unlike AccountLevelConfig.GetLevelUpExp.
            return this[index.ToString()];
        }

        public class OneItemConfig
        {
            /// <summary>
            /// The JSON keys must match these property names, because the deserializer fills
            /// properties by name.
            /// </summary>
            public int item { get; set; }
            public int quantity { get; set; }
            public int price { get; set; }
        }
    }
}
