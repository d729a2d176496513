/*
 * Holds every pet's spec, keyed by config id as a string. On a server it loads from ConfigTool
 * text and on a client from the "pet" config file. It also holds fixed lookups for view names and
 * fragment counts by star, and it merges the config with the user's owned pets.
 */
using UnityEngine;
using System.Collections.Generic;
using RestSharp.Deserializers;
using RestSharp;
using dataConvert.DB2TEXT;
using System.Linq;
using RalbeTia.Models;
using Spark;

public class PetConfigData : Dictionary<string, OnePetSpecData>
{

    private static PetConfigData instance;
    public static PetConfigData Instance
    {
        get
        {
            if (instance == null)
            {
                Reload();

                // Only the first creation registers Reload; later reloads replace the instance.
                ConfigTool.AddReloadFun("pet", Reload);
            }
            return instance;
        }
    }

    static void Reload()
    {
        JsonDeserializer parser = new JsonDeserializer();



        string petJson = null;
        if (SparkNetwork.isServer)
        {
            petJson = ConfigTool.GetConfigText("pet");
        }
        else {

            petJson = PlayerPrefsManager.Instance.GetCfgFile ("pet");
        }



        instance = parser.Deserialize<PetConfigData>(petJson);
    }

    public List<PetView> GetAllAviablePets()
    {
        // A fixed list that does not depend on the loaded config.
        return new List<PetView>
        {
            PetView.Monkey1,
            PetView.Mecha1,
            PetView.Lion1,
            PetView.Dragon1,
            PetView.Chocobo1,
        };
    }

    public OnePetSpecData GetOnePetSpecData(int petId)
    {
        var key = petId.ToString();
        if (ContainsKey(key))
        {
            return this[key];
        }
        return null;
    }

    public List<PetData> GetAllPets()
    {
        List<PetData> rst = new List<PetData>();

        // Parsing each key with int.Parse throws on a non-numeric key.
        foreach (var item in PetConfigData.Instance)
        {

            var id = int.Parse(item.Key);
            var petData = UserData.Instance.GetPetDataByCfgId(id);
            if (petData == null)
            {
                // A pet the user does not own is shown as a locked placeholder at level 0 and star
                // 1.
                petData = new PetData();
                petData.configId = id;
                petData.unlocked = false;
                petData.level = 0;
                petData.star = 1;
            }
            rst.Add(petData);
        }

        return rst;
    }

    public string GetPetSkinName(int petCfg)
    {
        string key = petCfg.ToString();
        if (ContainsKey(key))
        {
            return this[key].ani;
        }
        return null;
    }

    #region get from config
    public string GetPetViewName(int petCfg, int star = 1)
    {
        string key = petCfg.ToString();
        if (ContainsKey(key))
        {
            // Stars 1 to 5 map to suffix star/2+1: 1 gives 1, 2 and 3 give 2, 4 and 5 give 3.
            // Other stars give 1. An unknown pet gives null.
            if (star < 1 || star > 5)
                return this[key].ani + "1";
            else
                return this[key].ani + (star / 2 + 1).ToString();
        }
        return null;
    }
    #endregion

    public int GetFragmentByStar(int initStar)
    {
        // Star 3 and any other star return 30, the same as the default.
        switch (initStar)
        {
            case 1:
                return 7;
            case 2:
                return 18;
            case 3:
                return 30;
            default:
                return 30;
        }
    }

    public int GetEvoFragment(int currentStar)
    {
        // Values are for current stars 0 to 4; any other star returns -1.
        switch (currentStar)
        {
            case 0: return 0;
            case 1: return 20;
            case 2: return 25;
            case 3: return 30;
            case 4: return 40;
            default: return -1;
        }
    }
}
