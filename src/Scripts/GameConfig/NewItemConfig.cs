/*
 * Singleton id lists keyed "item", "equip" and "prop", read from and saved to the
 * PlayerPrefsManager string "newItem". If reading or parsing throws, a default with empty item and
 * equip lists and three prop ids is used. GetShowProps adds a two-id prop list and saves it when
 * that key is missing.
 */
using RestSharp.Deserializers;
using RestSharp.Serializers;
using System.Collections.Generic;

namespace RalbeTia.GameConfig
{
    public class NewItemConfig : Dictionary<string, List<int>>
    {
        private static NewItemConfig instance;
        public static NewItemConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    JsonDeserializer jsonDeserializer = new JsonDeserializer();
                    try
                    {
                        instance = jsonDeserializer.Deserialize<NewItemConfig>(SparkSingleton<PlayerPrefsManager>.Instance.GetString(saveKey));
                    }
                    catch
                    {
                        //解析失败用默认的空列表
                        instance = jsonDeserializer.Deserialize<NewItemConfig>("{\"item\":[],\"equip\":[],\"prop\":[1010,1060,1070]}");
                    }
                }

                return instance;
            }
        }

        private static string saveKey = "newItem";

        public List<int> GetShowedItems()
        {
            // Throws KeyNotFoundException if the saved JSON lacks "item"; GetShoweEquips does the
            // same for "equip".
            return this["item"];
        }

        public List<int> GetShoweEquips()
        {
            return this["equip"];
        }
        public List<int> GetShowProps()
        {
            if (!this.ContainsKey("prop"))
            {
                // This added list differs from the three-id default used when parsing fails.
                this.Add("prop", new List<int>() { 1010, 1060 });
                LocalSave();
            }
            return this["prop"];
        }

        public void LocalSave()
        {
            JsonSerializer serializer = new JsonSerializer();
            Dictionary<string, object> result = new Dictionary<string, object>();
            // Copies the shared instance, not this, into a plain dictionary for serializing.
            foreach (KeyValuePair<string, List<int>> item in instance)
            {
                result.Add(item.Key, item.Value);
            }
            SparkSingleton<PlayerPrefsManager>.Instance.SetString(saveKey, serializer.Serialize(result));
        }
    }
}
