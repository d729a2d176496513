/*
 * Loads per-level stage settings from the "stage" config into an int-keyed dictionary and derives
 * chapter sizes so callers can step from one level to the next. A level id encodes chapter and
 * position as chapter * 10 + position, so the third level of chapter 2 is 21. Reload fills the
 * dictionary, records the largest id, counts the levels of each chapter into levelCounts, and then
 * adds one to MaxLevel. GetNextLevel returns that MaxLevel after the final level.
 */
using UnityEngine;
using System.Collections.Generic;
using RalbeTia.Utils;
using RestSharp.Deserializers;
using RalbeTia.Models;
using System.Linq;

namespace RalbeTia.GameConfig
{
    public class StageConfig : Dictionary<int,OneStageConfig>
    {
		private static StageConfig instance;
        public int MaxLevel = 0;//关卡总数,从0开始
        public List<int> levelCounts = new List<int>();//每一章有多少关卡,从1开始

		public static StageConfig Instance{
			get{
				if(instance == null) {
					Reload();
					ConfigTool.AddReloadFun("stage",Reload);					
				}						
				return instance;
			}
		}
        #region 载入配置数据
        
		static void Reload()
        {
            var des = new JsonDeserializer();
            string content = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("stage");
            Dictionary<string, OneStageConfig> t = des.Deserialize<Dictionary<string, OneStageConfig>>(content);
            instance = new StageConfig();
            // Each reload builds a new instance, so levelCounts starts empty and is never appended
            // to twice.
            instance.MaxLevel = 0;
            foreach (KeyValuePair<string, OneStageConfig> kv in t)
            {
                int key = int.Parse(kv.Key);
                instance.Add(key, kv.Value);
                if (key > instance.MaxLevel)
                {
                    instance.MaxLevel = key;
                }
            }

            // The number of distinct chapters sets how many entries levelCounts gets, and entry i
            // counts the ids from i*10 to i*10+9; ids 0-9 and 10-14 give [10, 5].
            int groudCount = instance.Keys.Select(i=>i/10).Distinct().Count();
            for (int i = 0; i < groudCount; i++)
            {
                int count = instance.Keys.Where(j => j >= i * 10 && j < i * 10 + 10).Count();
                instance.levelCounts.Add(count);
            }
            // MaxLevel ends one past the highest id, for example 15 when the ids run up to 14.
            instance.MaxLevel++;
        }
        #endregion



        /// <summary>
        /// 获取指定关卡的配置
        /// </summary>
        /// <param name="level">Level.Id</param>
        /// <returns>OneStageConfig</returns>
        public OneStageConfig getConfig(int level)
        {
            // Throws if the level id is not in the table.
            return this[level];
        }

        public string GetModeLabel(int level, int mode)
        {
			int modeCode;
			// Mode 0 reads the first code of mainTask and any other mode reads the first code of
			// hardMode; codes other than 0, 3 and 4 give null.
			if (mode == 0) {
				modeCode = getConfig(level).mainTask[0];
			} else {
				modeCode = getConfig(level).hardMode[0];
			}
            switch (modeCode)
            {
                case 0:
                    return "竞技模式";
                case 3:
                    return "乱斗模式";
                case 4:
                    return "限时模式";
                default:
                    return null;
            }
        }

        /// <summary>
        /// 对比类型配置
        /// </summary>
        public enum CompareType
        {
            Greater = 1,
            Less = 2,
            Eqaul = 3,
            Least = 4,
            Most = 5
        }

        public int GetNextLevel(int currentLevel)
        {
            // -1 stands for no level cleared yet, so play starts at level 0.
            if (currentLevel == -1)
            {
                return 0;
            }
            int currentChapter = currentLevel / 10;//当前章节
            int levelNumberInCurrentGroup = currentLevel % 10;//当前关卡是本章节的第几个关

            //如果通过最后一个关卡，则返回-1
            if (levelCounts.Count < currentChapter + 1)
            {
                return -1;
            }

            int totalLevelGroup = levelCounts.Count-1;//总章节数
            int levelCountInCurrentGroup = levelCounts[currentChapter];//本章节关卡数

            //是本章节最后一关
            if (levelNumberInCurrentGroup + 1 >= levelCountInCurrentGroup)
            {
                if (currentChapter >= totalLevelGroup)
                {
                    return MaxLevel;
                }
                else
                {
                    return (currentChapter + 1) * 10;
                }
            }

            return currentLevel + 1;
        }
    }

    public class OneStageConfig
    {
        public List<int> heroRecommend { get; set; }
        public List<int> battleRecommend { get; set; }
        public string map { get; set; }
        public int mapStory { get; set; }
        public int mapInfoStory { get; set; }
        public List<int> gold { get; set; }
        //怪物血量系数
        public int hp { get; set; }
        public int hp2 { get; set; }

        public List<int> mainTask { get; set; }
        public List<int>hardMode{get;set;}


        public List<int> task0 { get; set; }
        public List<int> task1 { get; set; }
        public List<int> task2 { get; set; }
        public List<int> easyReward { get; set; }
        public List<int> easyProb { get; set; }
        public List<int> hardReward { get; set; }
        public List<int> hardProb { get; set; }
        public List<int> easySpecial { get; set; }
        public List<int> easyInter { get; set; }
        public List<int> hardSpecial { get; set; }
        public List<int> hardInter { get; set; }

        public string name { get; set; }
        public int unlock1 { get; set; }
        public int unlock2 { get; set; }
        public int enter1 { get; set; }
        public int enter2 { get; set; }
        public string des { get; set; }

        public List<int> difficulty{ get; set; }

        public List<int> speLoot { get; set; }
    }
}
