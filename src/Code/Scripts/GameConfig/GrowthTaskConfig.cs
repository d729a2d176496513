/*
 * Loads growth tasks from the "growthTask" config as a string-keyed map, then rebuilds it as a
 * dictionary keyed by int and writes each key into the task's taskIndex. getConfig looks up one
 * task by id, and GetAllSeriesTasks returns one task per distinct series.
 */
using System;
using System.Collections.Generic;
using RestSharp.Deserializers;
using RalbeTia.Models;
using UnityEngine;


namespace RalbeTia.GameConfig
{
	public class GrowthTaskConfig : Dictionary<int, GrowthTaskConfig.OneGrowthTaskConfig>
	{
        private static GrowthTaskConfig instance;
        public static GrowthTaskConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    Reload();
                    ConfigTool.AddReloadFun("growthTask", Reload);
                }
                return instance;
            }
        }
        private static void Reload()
        {
            var deserializer = new JsonDeserializer();
            var text = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("growthTask");
            // JSON object keys are strings, so the data is read into a string-keyed map first and
            // converted; int.Parse throws on a non-numeric key.
            var dir = deserializer.Deserialize<Dictionary<string, OneGrowthTaskConfig>>(text);
            // Each reload builds a new dictionary, so code holding the old Instance keeps the old
            // data.
            instance = new GrowthTaskConfig();
            foreach (var kv in dir)
            {
                kv.Value.taskIndex = int.Parse(kv.Key);
                instance.Add(int.Parse(kv.Key), kv.Value);
            }
        }

        public OneGrowthTaskConfig getConfig(int taskId)
        {
            // The indexer throws KeyNotFoundException for an unknown id; it does not return null
            // as the lookups in the other configs do.
            return this[taskId];
        }

        public List<OneGrowthTaskConfig> GetAllSeriesTasks()
        {
            List<OneGrowthTaskConfig> taskList = new List<OneGrowthTaskConfig>();
            List<int> seriesList = new List<int>();
            // Keeps the first task enumeration reaches for each series value and skips the rest of
            // that series.
            foreach (var kv in this)
            {
                if (seriesList.Contains(kv.Value.series))
                {
                    continue;
                }
                taskList.Add(kv.Value);
                seriesList.Add(kv.Value.series);
            }
            return taskList;
        }


        public enum BtnGuideType
        {
            confirm,//确认
            goToTask,//去完成
        }

		public class OneGrowthTaskConfig
		{
			public int id { get; set; }
			public string icon { get; set; }
			public int series	{ get; set; }
			public string title { get; set; }
			public string desc { get; set; }
            public int param { get; set; }
            public int type { get; set; }
            public int progress { get; set; }
            public int teleport { get; set; }
            public int reward { get; set; }

            /// <summary>
            /// A plain field rather than a property, set from the dictionary key in Reload.
            /// </summary>
            public int taskIndex;
		}
	}
}
