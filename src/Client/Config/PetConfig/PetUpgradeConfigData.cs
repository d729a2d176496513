/*
 * Holds each pet's upgrade table keyed by pet config id. It loads from ConfigTool text on a server
 * and from the "petUpgrade" config file on a client, and reloads through ConfigTool. Cost lookups
 * read the entry one level above the given level.
 */
using UnityEngine;
using System.Collections.Generic;
using RestSharp.Deserializers;
using RestSharp;
using dataConvert.DB2TEXT;
using RalbeTia.Models;



namespace RalbeTia.GameConfig
{
    public class PetUpgradeConfigData : Dictionary<string, OnePetUpgradeData>
    {
        private static PetUpgradeConfigData instance;
        public static PetUpgradeConfigData Instance
        {
            get
            {
                if (instance == null)
                {
                    Reload();

                    ConfigTool.AddReloadFun("petUpgrade", Reload);
                }
                return instance;
            }
        }

        static void Reload()
        {
            JsonDeserializer parser = new JsonDeserializer();
            string petUpgradeJson = null;
            // The server reads the raw config text and the client reads its locally stored config
            // file.
            if (SparkNetwork.isServer)
            {
                petUpgradeJson = ConfigTool.GetConfigText("petUpgrade");
            }
            else
            {

               
                petUpgradeJson = PlayerPrefsManager.Instance.GetCfgFile("petUpgrade");
            }
            instance = parser.Deserialize<PetUpgradeConfigData>(petUpgradeJson);
        }

        public int GetUnlockFragment(int initStar)
        {
            // Stars 1 to 3 give 10, 30 and 80; any other star returns -1.
            switch (initStar)
            {
                case 1:
                    return 10;
                case 2:
                    return 30;
                case 3:
                    return 80;
                default:
                    return -1;
            }
        }

        public List<int> getUpgradeCostItem(int configId, int level)
        {
            // Level 4 reads the entry keyed "5". An unknown pet or level throws
            // KeyNotFoundException.
            return this[configId.ToString()][(level + 1).ToString()].cost;
        }
        public List<int> getUpgradeCostValue(int configId, int level)
        {
            return this[configId.ToString()][(level + 1).ToString()].costValue;
        }

        public OnePetUpgradeData GetOneUpgradeData(int petCfgId)
        {
            // Unlike the getters that return null, this one throws on an unknown id.
            return this[petCfgId.ToString()];
        }
    }
}
