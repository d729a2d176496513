/*
 * Singleton list of guide ids held under the "guide" key. It is loaded from the user's local
 * "guide" file through LocalConfigFile, which seeds that file from the bundled default on first
 * use. If reading or parsing throws, it falls back to an empty "guide" list. LocalSave writes the
 * entries back to the same file.
 */
using RestSharp.Deserializers;
using RestSharp.Serializers;
using System.Collections.Generic;
using UnityEngine;
using RalbeTia.GameConfig;

namespace RalbeTia.GameConfig
{
    public class LocalGuideConfig : Dictionary<string, List<int>>
    {
        private static LocalConfigFile file;
        private static LocalGuideConfig instance;
        public static LocalGuideConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    JsonDeserializer jsonDeserializer = new JsonDeserializer();
                    file = new LocalConfigFile();
                    try
                    {
                        instance = jsonDeserializer.Deserialize<LocalGuideConfig>(file.GetLocalFile(fileName));
                    }
                    catch
                    {
                        //解析失败用默认的空列表
                        instance = jsonDeserializer.Deserialize<LocalGuideConfig>("{\"guide\":[]}");
                    }
                }
                return instance;
            }
        }

        public List<int> GuideIDs
        {
            get
            {
                // Throws KeyNotFoundException if the loaded JSON has no "guide" key.
                return this["guide"];
            }
        }

        private static string fileName = "guide";

        public void LocalSave()
        {
            // file is assigned only in the Instance getter, so Instance must have been read before
            // this runs. The shared instance, not this, is copied into a plain dictionary for
            // serializing.
            JsonSerializer serializer = new JsonSerializer();
            Dictionary<string, object> result = new Dictionary<string, object>();
            foreach (KeyValuePair<string, List<int>> item in LocalGuideConfig.instance)
            {
                result.Add(item.Key, item.Value);
            }
            file.SaveLocalFile(serializer.Serialize(result), fileName);
        }
    }
}
