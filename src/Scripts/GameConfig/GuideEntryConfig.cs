/*
 * Parses the "guideEntry" config file into a map from a guide id string to a GuideEntry, then
 * writes each key into its entry's id. getGuide looks up an id and returns null when the id is
 * unknown. TargetRoute resolves targetRouteId through GuideRouteConfig.
 */
using System.Collections.Generic;
using RestSharp.Deserializers;

namespace RalbeTia.GameConfig
{
    /// <summary>
    /// 服务器配置的引导 (GuideManager2): 引导ID -> 引导
    /// </summary>
    public class GuideEntryConfig : Dictionary<string, GuideEntry>
    {
        private static GuideEntryConfig instance;
        public static GuideEntryConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    Reload();
                    ConfigTool.AddReloadFun("guideEntry", Reload);
                }
                return instance;
            }
        }

        private static void Reload()
        {
            JsonDeserializer jsonDeserializer = new JsonDeserializer();
            string jsonString = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("guideEntry");
            instance = jsonDeserializer.Deserialize<GuideEntryConfig>(jsonString);
            foreach (KeyValuePair<string, GuideEntry> item in instance)
            {
                // A key that is not an integer, such as "a1", makes int.Parse throw a
                // FormatException partway through the loop. instance is already assigned by then,
                // so entries the loop has not reached keep whatever id they were deserialized
                // with.
                item.Value.id = int.Parse(item.Key);
            }
        }

        public GuideEntry getGuide(int guideId)
        {
            string key = guideId.ToString();
            // A missing id returns null instead of throwing, so callers must check for null before
            // use.
            if (ContainsKey(key))
            {
                return this[key];
            }
            return null;
        }
    }

    /// <summary>
    /// 一个引导: 在 targetRouteId 指定的界面显示手指/遮罩/对话, 完成后接 nextGuide (-1 为没有)
    /// </summary>
    public class GuideEntry
    {
        public int id { get; set; }
        /// <summary>
        /// 多个未完成引导时先显示优先级高的
        /// </summary>
        public int priority { get; set; }
        /// <summary>
        /// 是否阻挡其他点击
        /// </summary>
        public bool block { get; set; }
        /// <summary>
        /// 完成后不立即上报服务器
        /// </summary>
        public bool markLater { get; set; }
        public FingerData Finger { get; set; }
        public MaskData Mask { get; set; }
        public DialogData Dialog { get; set; }
        public int StoryId { get; set; }
        public int nextGuide { get; set; }
        /// <summary>
        /// 引导路径 (GuideRouteConfig), -1 为任意界面
        /// </summary>
        public int targetRouteId { get; set; }

        public GuideRoute TargetRoute
        {
            get
            {
                // This is not cached. Each read asks GuideRouteConfig.Instance again, so the
                // result always reflects that config's current instance.
                return GuideRouteConfig.Instance.getRoute(targetRouteId);
            }
        }
    }
}
