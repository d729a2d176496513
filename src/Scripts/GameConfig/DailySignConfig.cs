/*
 * Parses the "dailySign" config file into one object on the first read of Instance. The object
 * holds a start time, a list of per-day rewards and a list of chests that open at a cumulative
 * sign-in count.
 */
using System.Collections.Generic;
using RestSharp.Deserializers;

namespace RalbeTia.GameConfig
{
    /// <summary>
    /// 每日签到: 从 startTime 起每天一个 loginReward, 累计签到 total 天可开 extraReward 宝箱.
    /// UserData.signDataNew 依次为每天, 每个宝箱, 补签 的 '0'/'1'.
    /// </summary>
    public class DailySignConfig
    {
        private static DailySignConfig instance;
        public static DailySignConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    Reload();
                    ConfigTool.AddReloadFun("dailySign", Reload);
                }
                return instance;
            }
        }

        private static void Reload()
        {
            JsonDeserializer jsonDeserializer = new JsonDeserializer();
            string jsonString = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("dailySign");
            instance = jsonDeserializer.Deserialize<DailySignConfig>(jsonString);
        }

        /// <summary>
        /// startTime stays as the raw string from the file. Nothing in this class parses it.
        /// </summary>
        public string startTime { get; set; }
        public List<OneLoginReward> loginReward { get; set; }
        public List<OneExtraReward> extraReward { get; set; }

        public class OneLoginReward
        {
            public int item { get; set; }
            public int quantity { get; set; }
        }

        /// <summary>
        /// Each chest pairs its count, total, with one list of item ids and one list of quantities.
        /// </summary>
        public class OneExtraReward
        {
            public int total { get; set; }
            public List<int> extraItem { get; set; }
            public List<int> extraQuantity { get; set; }
        }
    }
}
