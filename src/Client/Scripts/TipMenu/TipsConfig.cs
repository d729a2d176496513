/*
 * Loads tip texts from the "Tips" config as a dictionary from string keys to lists of strings. The
 * dictionary is created on first access of Instance and registered with ConfigTool, so a config
 * refresh replaces it.
 */
using UnityEngine;
using System.Collections.Generic;
using RalbeTia.Utils;
using RestSharp.Deserializers;

namespace RalbeTia.GameConfig
{
    public class TipsConfig : Dictionary<string,List<string>>
    {
		private static TipsConfig instance;
        public TipsConfig()
        {
        }
		public static TipsConfig Instance {
			get {
				if(instance == null)
				{
				Reload();
				ConfigTool.AddReloadFun("Tips",Reload);
				}
				return instance;
			}
        }
        #region 载入数据
        static void Reload()
        {
            var des = new JsonDeserializer();
			string content = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("Tips");
			instance = des.Deserialize<TipsConfig>(content);
        }
        #endregion

    }
}
