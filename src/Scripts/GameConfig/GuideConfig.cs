/*
 * Parses the "guideConfig" file into a map from a guide id string to a Guide, on the first read of
 * Instance. Each Guide holds two flags and an ordered list of steps. Each GuideData step may carry
 * a story id, a dialog, a mask and a finger part. All of these classes are property bags that
 * RestSharp's JsonDeserializer fills by property name, so a JSON key that matches no property is
 * not read.
 */
using System.Collections.Generic;
using RestSharp.Deserializers;

namespace RalbeTia.GameConfig
{
    /// <summary>
    /// 引导配置 (GuideManagerEx): 引导ID -> 引导的各步
    /// </summary>
    public class GuideConfig : Dictionary<string, Guide>
    {
        private static GuideConfig instance;
        public static GuideConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    Reload();
                    ConfigTool.AddReloadFun("guideConfig", Reload);
                }
                return instance;
            }
        }

        private static void Reload()
        {
            JsonDeserializer jsonDeserializer = new JsonDeserializer();
            string jsonString = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("guideConfig");
            instance = jsonDeserializer.Deserialize<GuideConfig>(jsonString);
        }
    }

    public class Guide
    {
        /// <summary>
        /// 强制引导: 只有点对按钮才继续
        /// </summary>
        public bool Force { get; set; }
        public bool PauseGame { get; set; }
        /// <summary>
        /// The steps run in the order of this list.
        /// </summary>
        public List<GuideData> Data { get; set; }
    }

    /// <summary>
    /// 引导的一步: 剧情, 对话, 遮罩, 手指 (没有的为 null)
    /// </summary>
    public class GuideData
    {
        public int StoryId { get; set; }
        public float AutoDestroy { get; set; }
        public GuideDialogData Dialog { get; set; }
        public GuideMaskData Mask { get; set; }
        public GuideFingerData Finger { get; set; }
    }

    public class GuideDialogData
    {
        public string Content { get; set; }
        /// <summary>
        /// The property name must match its JSON key, so renaming Postion stops the field from
        /// being filled.
        /// </summary>
        public int Postion { get; set; }
        public int Alignment { get; set; }
    }

    public class GuideMaskData
    {
        public string MenuName { get; set; }
        public string WidgetName { get; set; }
        public int MaskType { get; set; }
        /// <summary>
        /// DelayTime and AutoDestroy are floats, so fractional values from the file are kept.
        /// </summary>
        public float DelayTime { get; set; }
        public int ArrowPos { get; set; }
    }

    public class GuideFingerData
    {
        public string MenuName { get; set; }
        public string BtnName { get; set; }
        public int Pos { get; set; }
    }
}
