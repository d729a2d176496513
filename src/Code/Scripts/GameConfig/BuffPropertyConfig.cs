/*
 * Loads the buff property table as a dictionary keyed by the id written as a string. The table is
 * loaded once, on the first read of Instance, and Reload is registered under "buffProperty" so
 * that a later ConfigTool.Reload replaces the whole instance. On the race server the text comes
 * from the Config folder beside the program through ConfigTool.GetConfigText; on the client it
 * comes from the downloaded table through PlayerPrefsManager.GetCfgFile. BuffProperty holds one
 * row and decides which heroes a buff applies to and how that limit is described.
 */
using System.Collections.Generic;
using RestSharp.Deserializers;

namespace RalbeTia.GameConfig
{
    /// <summary>
    /// 属性(buff)配置: 装备属性, 英雄技能, 道具属性, 赛前buff 都指向这里的ID
    /// </summary>
    public class BuffPropertyConfig : Dictionary<string, BuffProperty>
    {
        /// <summary>
        /// 升星后新增的属性在确定前显示用的ID
        /// </summary>
        public const int EVO_EQUIP_KEY = 9998;
        /// <summary>
        /// 第二条新增属性在确定前显示用的ID
        /// </summary>
        public const int REST_ATTR_KEY = 9999;

        /// <summary>
        /// Null until Instance is first read. Reload assigns a new object rather than refilling
        /// this one, so code that kept an earlier reference still sees the old table.
        /// </summary>
        private static BuffPropertyConfig instance;
        public static BuffPropertyConfig Instance
        {
            get
            {
                // Registration happens only on this first load, and AddReloadFun ignores a second
                // registration of the same method anyway.
                if (instance == null)
                {
                    Reload();
                    ConfigTool.AddReloadFun("buffProperty", Reload);
                }
                return instance;
            }
        }

        private static void Reload()
        {
            JsonDeserializer deserializer = new JsonDeserializer();
            string text;
            if (SparkNetwork.isServer)
            {
                text = ConfigTool.GetConfigText("buffProperty");
            }
            else
            {
                text = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("buffProperty");
            }
            instance = deserializer.Deserialize<BuffPropertyConfig>(text);
        }

        /// <summary>
        /// Keys are ids written as decimal strings, so id 1001 is looked up as "1001"; an id
        /// missing from the table gives null instead of throwing.
        /// </summary>
        public BuffProperty get(int id)
        {
            string key = id.ToString();
            if (ContainsKey(key))
            {
                return this[key];
            }
            return null;
        }
    }

    public class BuffProperty
    {
        /// <summary>
        /// effect 中 UserAttrManager 计算战力用到的两种
        /// </summary>
        public enum BuffEffectType
        {
            ATK = 43,
            HP = 45,
        }

        /// <summary>
        /// ID, 与配置的键相同; 赛前buff的ID也是它的道具ID (名字, 图标)
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// 效果, BattleBuffBase.Effect2Comp 的键
        /// </summary>
        public int effect { get; set; }
        public float val { get; set; }
        /// <summary>
        /// 强化后数值: 0 为 val * upVal[等级], 1 为 val + upVal[等级]
        /// </summary>
        public int upType { get; set; }
        public List<float> upVal { get; set; }
        /// <summary>
        /// 描述, {0} 为数值
        /// </summary>
        public string desc { get; set; }
        /// <summary>
        /// 生效的英雄: 0 所有, 1 男性, 2 女性, 其他为英雄ID
        /// </summary>
        public int limit { get; set; }

        /// <summary>
        /// limit 0 matches every hero, 1 only heroes for which HeroConfigData.IsGirl is false, 2
        /// only those for which it is true, and any other value only the hero with that config id;
        /// for example, limit 3005 is active for hero 3005 alone.
        /// </summary>
        public bool IsBuffActive(int heroCfgId)
        {
            if (limit == 0)
            {
                return true;
            }
            if (limit == 1)
            {
                return !HeroConfigData.IsGirl(heroCfgId);
            }
            if (limit == 2)
            {
                return HeroConfigData.IsGirl(heroCfgId);
            }
            return limit == heroCfgId;
        }

        /// <summary>
        /// 生效限制的说明, 没有限制为空
        /// </summary>
        public string GetLimitDes()
        {
            if (limit == 0)
            {
                return string.Empty;
            }
            if (limit == 1)
            {
                return "男性角色生效";
            }
            if (limit == 2)
            {
                return "女性角色生效";
            }
            // A limit that HeroConfigData does not know as a hero gives an empty description, the
            // same as having no limit.
            OneHeroSpecData hero = HeroConfigData.Instance.GetOneHeroSpecData(limit);
            return hero == null ? string.Empty : hero.name + "专属";
        }
    }
}
