/*
 * Holds per-stage quest text and type, keyed by task id string. It is loaded lazily from the
 * "quest4stage" config file and reloadable through ConfigTool. It also defines CalcType with fixed
 * int values 0 to 3.
 */
using UnityEngine;
using System.Collections.Generic;
using RestSharp.Deserializers;
using RestSharp;
using dataConvert.DB2TEXT;



namespace RalbeTia.GameConfig
{
    public class Quest4stage : Dictionary<string, OneQuest>
    {
        private static Quest4stage instance;
        public static Quest4stage Instance
        {
            get
            {
                if (instance == null)
                {
                    Reload();

                    ConfigTool.AddReloadFun("quest4stage", Reload);
                }
                return instance;
            }
        }

        static void Reload()
        {
            JsonDeserializer parser = new JsonDeserializer();
            var responseText = PlayerPrefsManager.Instance.GetCfgFile("quest4stage");
            instance = parser.Deserialize<Quest4stage>(responseText);
        }

        #region get from config
        public OneQuest get(string taskId)
        {
            // An unknown task id returns null rather than throwing.
            if (ContainsKey(taskId))
            {
                return this[taskId];
            }
            return null;
        }

        #endregion

        /// <summary>
        /// The values are set explicitly, so an int cast to CalcType maps 0 to 3 directly.
        /// </summary>
        public enum CalcType : int
        {
            MySelf = 0,
            SumOfAll = 1,
            MinOfAll = 2,
            MaxOfAll = 3
        }
    }

    public class OneQuest
    {
        public string description { get; set; }
        public string ani { get; set; }
        public string display { get; set; }
        public int type { get; set; }
    }
}
