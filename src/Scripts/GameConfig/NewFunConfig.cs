/*
 * Singleton map from string keys to NewFun entries, each carrying an IsShowed flag. It is read
 * from the PlayerPrefsManager string "newFun". If that throws, the local "newFun" file is reset to
 * its ConfigTool default, and twelve entries keyed "1" to "12", all unshown, are used instead.
 * LocalSave writes the entries to both the local file and PlayerPrefsManager.
 */
using RestSharp.Deserializers;
using RestSharp.Serializers;
using System.Collections.Generic;
using UnityEngine;
using RalbeTia.GameConfig;

namespace RalbeTia.GameConfig
{
    public class NewFunConfig : Dictionary<string, NewFun>
    {
        private static LocalConfigFile file;
        private static NewFunConfig instance;
        public static NewFunConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    JsonDeserializer jsonDeserializer = new JsonDeserializer();
                    file = new LocalConfigFile();
                    try
                    {
                        instance = jsonDeserializer.Deserialize<NewFunConfig>(SparkSingleton<PlayerPrefsManager>.Instance.GetString(fileName));
                    }
                    catch
                    {
                        // The reset only touches the local file. The in-memory default below is
                        // what gets used, and it is not saved until LocalSave runs.
                        file.ResetLocalFile(fileName);
                        instance = jsonDeserializer.Deserialize<NewFunConfig>("{\"1\":{\"IsShowed\":false},\"2\":{\"IsShowed\":false},\"3\":{\"IsShowed\":false},\"4\":{\"IsShowed\":false},\"5\":{\"IsShowed\":false},\"6\":{\"IsShowed\":false},\"7\":{\"IsShowed\":false},\"8\":{\"IsShowed\":false},\"9\":{\"IsShowed\":false},\"10\":{\"IsShowed\":false},\"11\":{\"IsShowed\":false},\"12\":{\"IsShowed\":false}}");
                    }
                }

                return instance;
            }
        }


        private static string fileName = "newFun";

        public void LocalSave()
        {

            // file is assigned only in the Instance getter, so Instance must have been read first.
            // The entries are serialized twice, once for each destination.
            JsonSerializer serializer = new JsonSerializer();
            Dictionary<string, object> result = new Dictionary<string, object>();
            foreach (var item in instance)
            {
                result.Add(item.Key, item.Value);
            }
            file.SaveLocalFile(serializer.Serialize(result), fileName);
            SparkSingleton<PlayerPrefsManager>.Instance.SetString(fileName, serializer.Serialize(result));
        }
    }

    public class NewFun
    {
        public bool IsShowed { get; set; }
    }
}
