/*
 * Holds pet evolution steps keyed by pet id, loaded lazily from the "petEvo" config file. Reload
 * is registered with ConfigTool on first access.
 */
using UnityEngine;
using System.Collections.Generic;
using RestSharp;
using RestSharp.Deserializers;

public class PetEvo : Dictionary<string,OnePetEvoData>
{
    private static PetEvo instance;
	public static PetEvo Instance
	{
		get
		{
            if (instance == null)
            {
                Reload();

                ConfigTool.AddReloadFun("petEvo",Reload);
            }
            return instance;
		}
	}
	
	static void Reload()
	{
		JsonDeserializer parser = new JsonDeserializer();

        var responseText = PlayerPrefsManager.Instance.GetCfgFile("petEvo");
		// Each reload builds a new instance in place of the old one.
		instance = parser.Deserialize<PetEvo>(responseText);
	}


	#region get from config
	public OnePetEvoData GetOnePetEvoData (int petId)
	{
		var key = petId.ToString ();
		// An unknown pet id returns null rather than throwing.
		if (ContainsKey (key)) {
			return this [key];
		}
		return null;
	}


	#endregion

}
