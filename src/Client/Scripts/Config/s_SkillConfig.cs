/*
 * Loads pet skill definitions keyed by skill id strings as a singleton created on first access and
 * registered for reloads under "petSkill". Reload picks its source from SparkNetwork.isServer: the
 * server reads text through ConfigTool.GetConfigText, and a client reads the cached file from the
 * PlayerPrefsManager singleton. Lookups return null for unknown ids. GetSkillIcon resolves the
 * icon from the skill's ani name through the PreLoadManager singleton.
 */
using UnityEngine;
using System.Collections.Generic;
using RalbeTia.Utils;
using RestSharp.Deserializers;
using RalbeTia.Models;
using RalbeTia.GameConfig;

/// <summary>
/// 技能配置列表
/// </summary>
public class SkillConfigData : Dictionary<string,OneSkillSpecData>
{
	private static SkillConfigData instance;
    public SkillConfigData()
    {
    }
	public static SkillConfigData Instance {
			get {
				if(instance == null)
				{
					Reload();
					ConfigTool.AddReloadFun("petSkill",Reload);
				}					
				return instance;
			}
		}

        #region 载入数据
		 static void Reload()
        {
            var des = new JsonDeserializer();
			string content;
			if(SparkNetwork.isServer){
				content = ConfigTool.GetConfigText("petSkill");
			}else{
				content = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("petSkill");
			}
			instance = des.Deserialize<SkillConfigData>(content);
        }
        #endregion
    public OneSkillSpecData GetOneSkillSpecData(int skillId)
    {        
        string indexKey = skillId.ToString();
        if (this.ContainsKey(indexKey))
        {
			return this [indexKey];
		}
		return null;
	}

    public Sprite GetSkillIcon(int skillId)
    {
		string indexKey = skillId.ToString();
		if(!this.ContainsKey(indexKey)){
			return null;
		}
		return SparkSingleton<PreLoadManager>.Instance.GetPetSkillIcon(this[indexKey].ani);	
    }
};
public class OneSkillSpecData
{
    /// <summary>
    /// DeserializeAs ties each property to its JSON field name, while unlocktips carries no
    /// attribute and is matched by its property name.
    /// </summary>
    [RestSharp.Deserializers.DeserializeAs(Name = "ani")]
	public string ani{get;set;}

    [RestSharp.Deserializers.DeserializeAs(Name = "name")]
	public string name{get;set;} 

	[RestSharp.Deserializers.DeserializeAs(Name = "description")]
	public string description{get;set;} 
    /*宠物技能解锁提示*/
	public int unlocktips { get; set; }  
};
