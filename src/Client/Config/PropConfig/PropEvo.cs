/*
 * Holds prop evolution entries keyed by prop id, loaded lazily from the "propEvo" config file and
 * reloadable through ConfigTool. It can look up an entry by prop id or search in reverse by core
 * item.
 */
using UnityEngine;
using System.Collections.Generic;
using RestSharp;
using RestSharp.Deserializers;

public class PropEvo : Dictionary<string,OnePropEvoData>
{
    private static PropEvo instance;

	public static PropEvo Instance
	{
		get
		{
            if (instance == null)
            {
                Reload();

                ConfigTool.AddReloadFun("propEvo",Reload);
            }
            return instance;
		}
	}
	
	static void Reload()
	{
		JsonDeserializer parser = new JsonDeserializer();

        var responseText = PlayerPrefsManager.Instance.GetCfgFile("propEvo");


		instance = parser.Deserialize<PropEvo>(responseText);
	}


	#region get from config
	public OnePropEvoData GetOnePropEvoData (int propId)
	{
		var key = propId.ToString ();
		// An unknown prop id returns null.
		if (ContainsKey (key)) {
			return this [key];
		}
		return null;

	}

	public int GetPropIdByCoreItem(int coreItemId)
	{


		// Linear scan that returns the first entry whose core item matches. If several match, the
		// result depends on dictionary enumeration order.
		foreach (var item in this) {

			if (item.Value.item == coreItemId) {

				return int.Parse (item.Key);

			}

		}

		// 0 means no entry has this core item.
		return 0;
	}
	#endregion

}
