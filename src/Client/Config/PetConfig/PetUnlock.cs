/*
 * Maps pet ids to an integer read from the "petUnlock" config file. Like the other config
 * singletons, it is loaded on first access and registered with ConfigTool for reloads.
 */
using UnityEngine;
using System.Collections.Generic;
using RestSharp.Deserializers;
using RestSharp;

public class PetUnlock : Dictionary<string,int>
{
    private static PetUnlock instance;
	public static PetUnlock Instance
	{
		get
		{
            if (instance == null)
            {
                Reload();

                ConfigTool.AddReloadFun("petUnlock",Reload);
            }
            return instance;
		}
	}
	
	static void Reload()
	{
		JsonDeserializer parser = new JsonDeserializer();

		var responseText = PlayerPrefsManager.Instance.GetCfgFile("petUnlock");

		// Each reload builds a new instance in place of the old one.
		instance = parser.Deserialize<PetUnlock>(responseText);
	}
	
	
	#region get from config
	public int GetPetUnlockDiamond (int petId)
	{
		var key = petId.ToString ();
		// An unknown pet id returns 0 rather than throwing.
		if (ContainsKey (key)) {
			return this [key];
		}
		return 0;
	}
	
	
	#endregion
	
}
