/*
 * Loads stage display entries, each with name, animation and description strings, from the
 * "stageName" config, keyed by id strings. The dictionary is a singleton created on first access
 * and registered for config reloads. get turns an int id into its key and returns null for an
 * unknown id.
 */
using UnityEngine;
using System.Collections.Generic;
using RestSharp.Deserializers;

namespace RalbeTia.GameConfig
{
	public class StageNameConfig : Dictionary<string, OneStageInfo>
    {
		private static StageNameConfig instance;

		public static StageNameConfig Instance{
			get{
				if(instance == null) {
					Reload();
					ConfigTool.AddReloadFun("stageName",Reload);					
				}				
				return instance;
			}
		}

        #region 载入配置数据
		static void Reload()
        {
            var des = new JsonDeserializer();
            string content = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("stageName");
			instance = des.Deserialize<StageNameConfig>(content);
        }
        #endregion
		public OneStageInfo get(int id)
        {
			if(this.ContainsKey(id.ToString())){
				return this[id.ToString()];
			}else{
				return null;
			}			
		}

	}
	public class OneStageInfo
	{
		public string name{get;set;}
		public string ani{get;set;}
		public string des{get;set;}
    }
}
