/*
 * Loads random-buff entries from the "randBuff" config text and groups them by type, quality and
 * part so one buff id can be drawn at random for a slot. The first access to Instance runs Reload
 * and registers it with ConfigTool. Reload parses the JSON and then calls init, which rebuilds the
 * lookup table from the parsed entries. getRandomBuff reads only that table, so it depends on init
 * having run after each parse.
 */
using UnityEngine;
using RalbeTia.GameConfig;
using System.Collections.Generic;
using RestSharp.Deserializers;
using RestSharp;
using System;

namespace RalbeTia.GameConfig
{
	public class RandBuffConfig:Dictionary<string,RandBuffConfig.OneRandBuffConfig>
	{
		public class OneRandBuffConfig
		{
            public int id { get; set; }
			public int type { get; set; }
			public int quality { get; set; }
			public int part { get; set;}
			public int buffId { get; set; }
		}
		
		
		#region deserialize
		
		private static RandBuffConfig instance=null;
		/// <summary>
		/// Lookup built by init: each (type, quality, part) key maps to every entry valid for that
		/// combination. Tuple compares by value, so a new tuple with the same three numbers finds
		/// the same list.
		/// </summary>
		private Dictionary<Tuple<int,int,int>,List<OneRandBuffConfig>> dict=new Dictionary<Tuple<int, int, int>, List<OneRandBuffConfig>>();
		private System.Random rnd=new System.Random();
		
		public static RandBuffConfig Instance
		{
			get
			{
                if(instance==null)
                {
                    Reload();
                    ConfigTool.AddReloadFun("randBuff",Reload);
                }
				return instance;
			}
			
		}
		
		static void Reload()
		{
			JsonDeserializer parser = new JsonDeserializer();
            var responseText = PlayerPrefsManager.Instance.GetCfgFile("randBuff");
			instance = parser.Deserialize<RandBuffConfig>(responseText);
            // init must follow the parse, because the deserializer fills only the dictionary
            // entries and leaves the lookup table empty.
            instance.init();
		}
		
		#endregion
		
		#region check quality
		
		private void init()
		{
			// Clearing first lets init run again without adding the same entries twice.
			dict.Clear();
			foreach(var cfg in Values)
			{
				// A quality of -1 makes an entry valid for qualities 0 to 3: type 2, part 1,
				// quality -1 is added under (2,0,1), (2,1,1), (2,2,1) and (2,3,1).
				if(cfg.quality==-1)
				{
					for(int i=0;i<4;i++)
						addToDict(cfg.type,i,cfg.part,cfg);
				}
				else
				{
					addToDict(cfg.type,cfg.quality,cfg.part,cfg);
				}
			}
		}
		
		private void addToDict(int type,int quality,int part,OneRandBuffConfig cfg)
		{
            var key = new Tuple<int, int, int>(type, quality, part);
			if(!dict.ContainsKey(key))
			{
				dict[key]=new List<OneRandBuffConfig>();
			}
			dict[key].Add(cfg);
		}
		
		public int getRandomBuff(int type,int quality,int part,int oldBuffId)
		{
            var key = new Tuple<int, int, int>(type, quality, part);
			// A combination with no entries throws KeyNotFoundException here.
			List<OneRandBuffConfig> lst=dict[key];
			OneRandBuffConfig cfg=lst[rnd.Next(lst.Count)];
			// Draws again while the pick repeats oldBuffId and the list holds any other buff. With
			// buffs [7,7,9] and oldBuffId 7, only 9 can be returned. If every entry is 7, the
			// Exists check is false and 7 is returned.
			while(cfg.buffId==oldBuffId && lst.Exists(c => c.buffId!=oldBuffId))
				cfg=lst[rnd.Next(lst.Count)];
			return  cfg.buffId;
		}
		
		#endregion
	}
}
