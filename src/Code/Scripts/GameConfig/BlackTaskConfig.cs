/*
 * Holds the season tasks read from the "blackTask" config text, keyed by their order number as a
 * string. Reload deserializes the table and then writes each key's number into its task, so
 * getAllTasks can sort by order without parsing keys. getConfig looks one task up by its order.
 */
using System.Collections.Generic;
using System.Linq;
using RestSharp.Deserializers;

namespace RalbeTia.GameConfig
{
    /// <summary>
    /// 赛季(黑衣人)任务: 按顺序完成, 序号(从0开始, UserData.rankTask.order) -> 任务
    /// </summary>
    public class BlackTaskConfig : Dictionary<string, BlackTaskConfig.OneBlackTaskConfig>
    {
        private static BlackTaskConfig instance;
        public static BlackTaskConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    Reload();
                    ConfigTool.AddReloadFun("blackTask", Reload);
                }
                return instance;
            }
        }

        private static void Reload()
        {
            var deserializer = new JsonDeserializer();
            var text = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("blackTask");
            instance = deserializer.Deserialize<BlackTaskConfig>(text);
            // Sets taskOder from the key, whatever the text holds, so the sort follows the keys;
            // e.g. key "3" gives taskOder 3.
            foreach (var kv in instance)
            {
                kv.Value.taskOder = int.Parse(kv.Key);
            }
        }

        public OneBlackTaskConfig getConfig(int order)
        {
            // Throws KeyNotFoundException for an order that has no entry, e.g. one past the last
            // task.
            return this[order.ToString()];
        }

        public List<OneBlackTaskConfig> getAllTasks()
        {
            // Sorts by number, so order 10 comes after 2, which a sort on the string keys would
            // not do.
            return Values.OrderBy(t => t.taskOder).ToList();
        }

        public class OneBlackTaskConfig
        {
            public string name { get; set; }
            /// <summary>
            /// 描述, {0} 为 keyValue, {1} 为 param
            /// </summary>
            public string desc { get; set; }
            public string icon { get; set; }
            /// <summary>
            /// 目标值
            /// </summary>
            public int keyValue { get; set; }
            public int param { get; set; }
            /// <summary>
            /// 奖励 (LootConfig)
            /// </summary>
            public int reward { get; set; }

            public int taskOder;
        }
    }
}
