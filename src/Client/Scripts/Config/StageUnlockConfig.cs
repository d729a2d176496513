/*
 * Loads scene unlock entries from the "stageUnlock" config into a string-keyed singleton, each
 * entry with a name, a level string and an integer cost, and reloads it on config refresh. get
 * returns null for an unknown id. getMaxUnlockableScene finds the highest scene key whose cost the
 * given level meets.
 */
using UnityEngine;
using RalbeTia.Utils;
using RestSharp.Deserializers;
using RalbeTia.Models;
using System.Collections.Generic;
using System.Linq;

namespace RalbeTia.GameConfig
{
	public class StageUnlockConfig : Dictionary<string, OneStageUnLock>
    {
		private static StageUnlockConfig instance;

		public static StageUnlockConfig Instance{
			get{
				if(instance == null) {
					Reload();
					ConfigTool.AddReloadFun("stageUnlock",Reload);					
				}				
				return instance;
			}
		}

        #region 载入配置数据
		static void Reload()
        {
            var des = new JsonDeserializer();
            string content = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("stageUnlock");
			instance = des.Deserialize<StageUnlockConfig>(content);
        }
        #endregion
		public OneStageUnLock get(int id)
        {
			if(this.ContainsKey(id.ToString())){
				return this[id.ToString()];
			}else{
				return null;
			}			
		}

        /// <summary>
        /// 获取能解锁的最大场景数量
        /// </summary>
        /// <param name="level">当前关卡</param>
        /// <returns></returns>
        public int getMaxUnlockableScene(int level)
        {
            // cost is compared with level + 1; costs 0, 5 and 12 under keys 1 to 3 with level 6
            // give key 2. Max throws when no entry qualifies, and int.Parse throws on a
            // non-numeric key.
            var maxEl = this.Where(kvp => kvp.Value.cost <= level + 1).Max(kvp => int.Parse(kvp.Key));
            return maxEl;
        }
    }
	public class OneStageUnLock
    {
        public string name { get; set; }
        public string lv { get; set; }
        public int cost { get; set; }
    }
    
}
