/*
 * Loot table keyed by loot id as a string, loaded from the "loot" config through
 * PlayerPrefsManager.GetCfgFile. Reload is registered with ConfigTool.AddReloadFun under "loot".
 * GetLootItem maps a numeric id to its BagItems, pairing each item id with the quantity at the
 * same index.
 */
using RestSharp.Deserializers;
using System.Collections.Generic;
using RalbeTia.Models;

namespace RalbeTia.GameConfig
{
    public class LootConfig : Dictionary<string, OneLootConfig>
    {
        private static List<BagItem> empty = new List<BagItem>();

        private static LootConfig instance;
        public static LootConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    Reload();
                    ConfigTool.AddReloadFun("loot", Reload);
                }

                return instance;
            }
        }

        private static void Reload()
        {
            JsonDeserializer jsonDeserializer = new JsonDeserializer();
            string jsonString = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("loot");
            instance = jsonDeserializer.Deserialize<LootConfig>(jsonString);
        }

        public List<BagItem> GetLootItem(int lootId)
        {
            string tmpId = lootId.ToString();
            List<BagItem> items;
            // Every missing id returns the same static empty list, and a found id returns the
            // cached BagItems list. Callers therefore share both lists and must not modify them.
            if (ContainsKey(tmpId))
            {
                items = this[lootId.ToString()].BagItems;
            }
            else
            {
                items = empty;
            }
            return items;
        }

    }

    public class OneLootConfig
    {
        public List<int> item { get; set; }
        public List<int> quantity { get; set; }

        private List<BagItem> bagItems;
        public List<BagItem> BagItems
        {
            get
            {
                if (null == bagItems)
                {
                    bagItems = new List<BagItem>();
                    // Built once, on first read. quantity needs at least as many entries as item,
                    // or indexing throws.
                    for (int i = 0; i < item.Count; i++)
                    {
                        bagItems.Add(new BagItem() { id = item[i], quantity = quantity[i] });
                    }
                }
                return bagItems;
            }
        }
    }
}
