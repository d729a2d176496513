/*
 * Loads the "dress" config from the player-prefs config store into a string-keyed dictionary of
 * OneDress entries. Loading happens on the first access to Instance, and Reload is registered with
 * ConfigTool so that later reloads replace the instance. Reload copies each numeric key into
 * DressId, so int lookups convert the id back to its string key.
 */
using System.Collections.Generic;
using System.Linq;
using RestSharp.Deserializers;
using RalbeTia.Models;

namespace RalbeTia.GameConfig
{
    public class DressConfig : Dictionary<string, OneDress>
    {
        private static DressConfig instance;
        public static DressConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    // Reload runs before registration so the first caller already gets a filled
                    // instance; registration happens only once because instance is non-null
                    // afterwards.
                    Reload();
                    ConfigTool.AddReloadFun("dress", Reload);
                }
                return instance;
            }
        }

        static void Reload()
        {
            var deserializer = new JsonDeserializer();
            var text = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("dress");
            instance = deserializer.Deserialize<DressConfig>(text);
            foreach (var one in instance)
            {
                // int.Parse throws on a non-numeric key, so every key in the dress file must be an
                // integer.
                one.Value.DressId = int.Parse(one.Key);
            }
        }


        public OneDress GetDressData(int id)
        {
            // An unknown id returns null rather than throwing.
            if (this.ContainsKey(id.ToString()))
            {
                return this[id.ToString()];
            }
            else
            {
                return null;
            }
        }

        public List<OneDress> GetDressDataByItemId(int itemId)
        {
            // Scans every entry linearly; returns an empty list, not null, when no dress uses
            // itemId.
            return this.Values.ToList().FindAll(s =>
            {
                return s.itemId == itemId;
            });
        }


    }

    public class OneDress
    {
        public int DressId;
        public int itemId { get; set; }
        public int time { get; set; }

        public int token { get; set; }
    }
}
