/*
 * Loads skill records from the "heroSkill" JSON config, keyed by skill id text. Instance loads
 * them on first use and registers Reload under that name; the server reads the text through
 * ConfigTool and clients read the stored config file. The lookups turn an int id into its text
 * key.
 */
using System.Collections.Generic;
using RestSharp.Deserializers;
using Spark;
using UnityEngine;

namespace RalbeTia.GameConfig
{    
    public class HeroSkillConfig: Dictionary<string, OneSkillData>
    {
        private static HeroSkillConfig instance;
        
        public static HeroSkillConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    Reload();
                    // Registration happens only on the first access, when the instance is still
                    // null.
                    ConfigTool.AddReloadFun("heroSkill", Reload);
                }
                return instance;
            }
        }
        
        private static void Reload()
        {
            JsonDeserializer deserializer = new JsonDeserializer();
            string cfgText;
            if (SparkNetwork.isServer)
            {
                cfgText = ConfigTool.GetConfigText("heroSkill");
            }
            else
            {
                cfgText = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("heroSkill"); ;
            }
            instance = deserializer.Deserialize<HeroSkillConfig>(cfgText);            
        }
        
        /// <summary>
        /// Returns null for an unknown id; a known id gets its icon from PreLoadManager.
        /// </summary>
        public Sprite GetSkillIcon(int skillId)
        {
            if (ContainsKey(skillId.ToString()))
            {
                OneSkillData skillData = this[skillId.ToString()];
                return SparkSingleton<PreLoadManager>.Instance.GetItemIcon(skillData.icon);
            }
            return null;
        }

        /// <summary>
        /// Indexes the dictionary directly, so an unknown id throws KeyNotFoundException.
        /// </summary>
        public string GetSkillName(int skillID)
        {
            return this[skillID.ToString()].name;
        }

        public string GetSkillDes(int skillID)
        {
            if (ContainsKey(skillID.ToString()))
            {
                string des;
                OneSkillData skill = this[skillID.ToString()];
                des = skill.desc;

                return des;
            }
            return null;
        }

        /// <summary>
        /// Also throws for an unknown id. OneHeroSpecData.GetUnlockSkill calls it for every listed
        /// skill.
        /// </summary>
        public OneSkillData get(int id)
        {
            return this[id.ToString()];
        }
    }

    public class OneSkillData
    {
        public string icon { get; set; }
        public string name { get; set; }
        public int buffId { get; set; }
        public string desc { get; set; }
        /// <summary>
        /// The lowest clamped star at which GetUnlockSkill includes this skill.
        /// </summary>
        public int unlocktips { get; set; }
    }
}
