/*
 * Singleton list of story ids, read from and saved to the PlayerPrefsManager string under the
 * "story" key. A missing, empty or unparsable value becomes a single empty "story" list. IsShowed
 * checks an id against that list, and LocalSave writes the shared instance back as JSON.
 */
using RestSharp.Deserializers;
using RestSharp.Serializers;
using System.Collections.Generic;

namespace RalbeTia.GameConfig
{
    public class LocalStoryConfig : Dictionary<string, List<int>>
    {
        private static LocalStoryConfig instance;
        public static LocalStoryConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    JsonDeserializer jsonDeserializer = new JsonDeserializer();
                    try
                    {
                        string jsonString = SparkSingleton<PlayerPrefsManager>.Instance.GetString(saveKey);
                        instance = jsonDeserializer.Deserialize<LocalStoryConfig>(jsonString);
                        // An object with no keys also gets the default. If deserializing yields
                        // null, reading Count throws and the catch applies the same default.
                        if (instance.Count == 0)
                        {
                            instance = jsonDeserializer.Deserialize<LocalStoryConfig>("{\"story\":[]}");
                        }
                           
                    }
                    catch
                    {
                        //解析失败用默认的空列表
                        instance = jsonDeserializer.Deserialize<LocalStoryConfig>("{\"story\":[]}");
                    }
                }
                return instance;
            }
        }

        public List<int> StoryIds
        {
            // Throws KeyNotFoundException if the saved JSON has other keys but no "story".
            get { return this["story"]; }

        }

        private static string saveKey = "story";

        public bool IsShowed(int id)
        {
            return StoryIds.Contains(id);
        }

        public void LocalSave()
        {
            JsonSerializer serializer = new JsonSerializer();
            Dictionary<string, object> result = new Dictionary<string, object>();
            // Copies the shared instance, not this, so saving through any object still saves the
            // singleton.
            foreach (KeyValuePair<string, List<int>> item in LocalStoryConfig.instance)
            {
                result.Add(item.Key, item.Value);
            }
            SparkSingleton<PlayerPrefsManager>.Instance.SetString(saveKey, serializer.Serialize(result));
        }
    }
}
