/*
 * Loads the daily task table, keyed by task id as a string, on the first read of Instance. It
 * registers Reload under "dailyTask" so that a newer downloaded table replaces the instance.
 * Unlike the buff table, it always reads the client's downloaded file and has no server branch.
 */
using System.Collections.Generic;
using RestSharp.Deserializers;

namespace RalbeTia.GameConfig
{
    /// <summary>
    /// 每日任务配置: 任务ID (DailyTaskStatus.task) -> 任务
    /// </summary>
    public class DailyTaskConfig : Dictionary<string, OneDailyTaskConfig>
    {
        private static DailyTaskConfig instance;
        public static DailyTaskConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    Reload();
                    ConfigTool.AddReloadFun("dailyTask", Reload);
                }
                return instance;
            }
        }

        private static void Reload()
        {
            var deserializer = new JsonDeserializer();
            var text = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("dailyTask");
            instance = deserializer.Deserialize<DailyTaskConfig>(text);
        }

        /// <summary>
        /// The task id is looked up by its decimal string, so task 12 is key "12"; an unknown id
        /// gives null.
        /// </summary>
        public OneDailyTaskConfig get(int taskId)
        {
            string key = taskId.ToString();
            if (ContainsKey(key))
            {
                return this[key];
            }
            return null;
        }
    }

    public class OneDailyTaskConfig
    {
        public string name { get; set; }
        public string title { get; set; }
        public string icon { get; set; }
        /// <summary>
        /// 目标值
        /// </summary>
        public int param { get; set; }
        /// <summary>
        /// 任务类型, 决定"去完成"去哪里
        /// </summary>
        public int type { get; set; }
        /// <summary>
        /// 奖励 (LootConfig)
        /// </summary>
        public int loot { get; set; }
    }
}
