/*
 * Loads story scenes from the "story" config into a string-keyed singleton, registered for reloads
 * under the same file name it reads. Each Story holds parallel lists of hero images, animations,
 * names, positions and text lines. It also carries flags for pausing the game and showing a
 * background.
 */
using UnityEngine;
using System.Collections.Generic;
using RalbeTia.Utils;
using RestSharp.Deserializers;
using RalbeTia.Models;

namespace RalbeTia.GameConfig
{
    public class StoryConfig : Dictionary<string,Story>
    {
		private static StoryConfig instance;

		public enum ShowPos
        {
            Left,
            Right
        }
		
		private static string fileName = "story";
		
		public static StoryConfig Instance {
			get {
				if(instance == null)
				{
				Reload();
				ConfigTool.AddReloadFun(fileName,Reload);
				}
				return instance;
			}			
		}
		 #region 载入配置数据
		 static LocalConfigFile file = null;
		static void Reload()
        {
            var des = new JsonDeserializer();
			string content = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile(fileName);
            instance = des.Deserialize<StoryConfig>(content);
			
			
		}
        #endregion
    }
	
	public class Story
    {
		/// <summary>
		/// IsShowed is a settable flag on the deserialized object, so a change to it lasts only
		/// until a reload replaces the instance.
		/// </summary>
		public bool IsShowed{get;set;}

        public bool PauseGame { get; set; }
        public bool IsBG { get; set; }

        public List<string> HeroImg { get; set; }
        public List<string> HeroAnim { get; set; }  
        public List<string> HeroName { get; set; }
        public List<int> Postion { get; set; }
        public List<string> Text { get; set; }
    }
}
