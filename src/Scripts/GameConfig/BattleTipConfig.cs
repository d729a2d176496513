/*
 * Keeps a local record that maps string keys to lists of ints, stored in PlayerPrefsManager under
 * saveKey. Instance reads and parses the record once, on its first access, and LocalSave writes
 * the whole record back as JSON.
 */
using RestSharp.Deserializers;
using RestSharp.Serializers;
using System.Collections.Generic;

namespace RalbeTia.GameConfig
{
    /// <summary>
    /// 战斗提示已显示过的记录, 保存在本地
    /// </summary>
    public class BattleTipConfig : Dictionary<string, List<int>>
    {
        private static BattleTipConfig instance;
        public static BattleTipConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    JsonDeserializer jsonDeserializer = new JsonDeserializer();
                    // When reading or parsing the saved string fails, the catch below starts from
                    // an empty record, so Instance does not throw.
                    try
                    {
                        instance = jsonDeserializer.Deserialize<BattleTipConfig>(SparkSingleton<PlayerPrefsManager>.Instance.GetString(saveKey));
                    }
                    catch
                    {
                        //解析失败用默认的空记录
                        instance = jsonDeserializer.Deserialize<BattleTipConfig>("{}");
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Used for both the read in Instance and the write in LocalSave. Changing it leaves
        /// records saved under the old key unread.
        /// </summary>
        private static string saveKey = "battleTip";

        public void LocalSave()
        {
            JsonSerializer serializer = new JsonSerializer();
            Dictionary<string, object> result = new Dictionary<string, object>();
            // Iterates the static instance rather than this, so what gets saved is the singleton's
            // content.
            foreach (KeyValuePair<string, List<int>> item in instance)
            {
                result.Add(item.Key, item.Value);
            }
            SparkSingleton<PlayerPrefsManager>.Instance.SetString(saveKey, serializer.Serialize(result));
        }
    }
}
