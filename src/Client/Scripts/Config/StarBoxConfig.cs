/*
 * Maps map index strings to star box reward ids loaded from the "starBox" config. The singleton is
 * created on first access and registered for reloads. starBoxRewardId returns the configured id,
 * or 0 when the map index has no entry.
 */
using UnityEngine;
using System.Collections.Generic;
using RalbeTia.GameConfig;
using RalbeTia.Utils;
using RestSharp.Deserializers;

namespace RalbeTia.GameConfig
{
    public class StarBoxConfig : Dictionary<string, int>
    {
		private static StarBoxConfig instance;
		
		public static StarBoxConfig Instance{
			get{
				if(instance == null) {
					Reload();
					ConfigTool.AddReloadFun("starBox",Reload);					
				}				
				return instance;
			}
		}
        #region 载入配置数据
		static void Reload()
        {
            var des = new JsonDeserializer();
			string content = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("starBox");
			instance = des.Deserialize<StarBoxConfig>(content);
        }
        #endregion
        public int starBoxRewardId(int mapIndex)
        {
            if (this.ContainsKey(mapIndex.ToString()))
            {
                return this[mapIndex.ToString()];
            }

            return 0;
        }
    }
}
