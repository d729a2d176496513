/*
 * EventConfig1 describes one event (name, description, start and end time strings and a task list)
 * and is also a singleton that loads the "Event1" config on first access. EventConfig2 and
 * EventConfig3 inherit those fields and repeat the pattern for "Event2" and "Event3". Each has its
 * own static field, Instance and Reload, which hide the base members. Each Reload replaces its own
 * instance and is registered with ConfigTool on first access.
 */
using System.Collections.Generic;
using RestSharp.Deserializers;
using UnityEngine;


namespace RalbeTia.GameConfig
{
    public class EventConfig1 
    {
        private static EventConfig1 _instance;
        public string name { get; set; }
        public string desc { get; set; }
        /// <summary>
        /// Start and end times stay as strings; no parsing happens in these classes.
        /// </summary>
        public string startTime { get; set; }
        public string endTime { get; set; }
        public List<OneTask> task { get; set; }

        public static EventConfig1 Instance
        {
            get
            {
                if (_instance == null)
                {
                    Reload();
                    ConfigTool.AddReloadFun("Event1", Reload);
                }
                return _instance;
            }
        }

        static void Reload()
        {
            var deserializer = new JsonDeserializer();
            var text = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("Event1");
            _instance = deserializer.Deserialize<EventConfig1>(text);
        }

        /// <summary>
        /// One task in the event's list, filled straight from the JSON fields of the same names.
        /// </summary>
        public class OneTask
        {
            public int id { get; set; }
            public int type { get; set; }
            public int value { get; set; }
            public int reward { get; set; }
            public string desc { get; set; }
        }
	}

    public class EventConfig2 : EventConfig1
    {
        /// <summary>
        /// This field is separate from the base one, so EventConfig1.Instance and
        /// EventConfig2.Instance are distinct objects loaded from different files.
        /// </summary>
        private static EventConfig2 _instance;
        public static EventConfig2 Instance
        {
            get
            {
                if (_instance == null)
                {
                    Reload();
                    // Inside this class the name Reload resolves to EventConfig2's own method, so
                    // the registration reloads "Event2" and not "Event1".
                    ConfigTool.AddReloadFun("Event2", Reload);
                }
                return _instance;
            }
        }
        private static void Reload()
        {
            var deserializer = new JsonDeserializer();
            var text = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("Event2");
            _instance = deserializer.Deserialize<EventConfig2>(text);
        }
    }


    public class EventConfig3 : EventConfig1
    {
        private static EventConfig3 _instance;
        public static EventConfig3 Instance
        {
            get
            {
                if (_instance == null)
                {
                    Reload();
                    // Resolves to EventConfig3's own Reload, so a reload reads "Event3".
                    ConfigTool.AddReloadFun("Event3", Reload);
                }
                return _instance;
            }
        }
        private static void Reload()
        {
            var deserializer = new JsonDeserializer();
            var text =  SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("Event3");
            _instance = deserializer.Deserialize<EventConfig3>(text);
        }
    }
}
