/*
 * Maps PVP map keys to tip strings, loaded lazily from the "pvpTips" config text. On first access,
 * Reload is registered with ConfigTool so the table can be parsed again later.
 */
using UnityEngine;
using System.Collections.Generic;

public class PVPTipsConfig : Dictionary<string,string>
{
    static PVPTipsConfig instance = null;

    public static PVPTipsConfig Instance
    {
        get
        {
            if(instance == null)
            {
                Reload();
                
                ConfigTool.AddReloadFun("pvpTips",Reload);
            }
            
            return instance;
        }
    }
    
    static void Reload()
    {
        RestSharp.Deserializers.JsonDeserializer parser = new RestSharp.Deserializers.JsonDeserializer();
        
        var text = PlayerPrefsManager.Instance.GetCfgFile("pvpTips");
        // A reload replaces the whole instance, so a reference cached by a caller keeps the old
        // data.
        instance = parser.Deserialize<PVPTipsConfig>(text);
    }
    
    public string get(string pvpMap)
    {
        // Unknown map keys return null rather than throwing.
        if(ContainsKey(pvpMap))
            return this[pvpMap];
        
        return null;
    }
}
