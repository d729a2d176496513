/*
 * Lottery item table keyed by integer id, loaded from the "lottery" config through
 * PlayerPrefsManager.GetCfgFile. Reload is registered with ConfigTool.AddReloadFun under
 * "lottery". GetOneClassItems selects the entries of one lotteryGroup in ascending id order.
 */
using RestSharp.Deserializers;
using System.Collections.Generic;
using System.Linq;

namespace RalbeTia.GameConfig
{
    public class LotteryConfig : Dictionary<int, LotteryConfig.OneItemConfig>
    {
        private static LotteryConfig _instance;

        public static LotteryConfig Instance
        {
            get
            {
                if (_instance == null)
                {
                    Reload();
                    ConfigTool.AddReloadFun("lottery", Reload);
                }
                return _instance;
            }
        }

        private static void Reload()
        {
            JsonDeserializer jsonDeserializer = new JsonDeserializer();
            string jsonString = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("lottery");
            // JSON object keys are strings, so entries are parsed into a string-keyed dictionary
            // first and then copied with int.Parse. A non-numeric key throws FormatException, and
            // keys naming the same number, such as "01" and "1", make Add throw ArgumentException.
            Dictionary<string, OneItemConfig> js = jsonDeserializer.Deserialize<Dictionary<string, OneItemConfig>>(jsonString);
            _instance = new LotteryConfig();
            foreach (var kv in js)
            {
                _instance.Add(int.Parse(kv.Key), kv.Value);
            }
        }


        public List<OneItemConfig> GetOneClassItems(int index)
        {
            // Reads the shared Instance rather than this. For example, ids 5, 2 and 9 with groups
            // 1, 1 and 2 give the group 1 items for id 2 and then id 5.
            var db = from kv in Instance
    			where kv.Value.lotteryGroup == index
    		             orderby kv.Key
    		             select kv.Value;
            return db.ToList();
        }


        /// <summary>
        /// 一个道具的配置
        /// </summary>
        public class OneItemConfig
        {
            /// <summary>
            /// 道具名称
            /// </summary>
            public string name { get; set; }

            /// <summary>
            /// 图片名称
            /// </summary>
            public string icon { get; set; }

            /// <summary>
            /// 物品类型
            /// </summary>
            public int lotteryGroup { get; set; }

            /// <summary>
            ///品质
            /// </summary>
            public int rarity { get; set; }

            /// <summary>
            ///星星
            /// </summary>
            public int quality { get; set; }

            /// <summary>
            /// 下限
            /// </summary>
            public int minimum { get; set; }

            /// <summary>
            /// 上限
            /// </summary>
            public int limit { get; set; }

            /// <summary>
            /// 出现概率
            /// </summary>
            public int weight { get; set; }
        }
    }
}
