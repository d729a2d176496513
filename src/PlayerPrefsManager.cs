using System.Collections.Generic;
using System.IO;
using Spark;
using UnityEngine;

// The client's stored settings (PlayerPrefs) and the config tables ConfigFileManager downloaded.
public class PlayerPrefsManager : SparkSingleton<PlayerPrefsManager>
{
    public enum SaveKey
    {
        ShowWeiChat,
        RankTime1,
        RankTime2,
        RankTime3,
        RankTime4,
        DailyTokenGot,
    }

    // The PlayerPrefs key of each SaveKey.
    public Dictionary<SaveKey, string> DicSaveKey = new Dictionary<SaveKey, string>
    {
        { SaveKey.ShowWeiChat, "ShowWeiChat" },
        { SaveKey.RankTime1, "RankTime1" },
        { SaveKey.RankTime2, "RankTime2" },
        { SaveKey.RankTime3, "RankTime3" },
        { SaveKey.RankTime4, "RankTime4" },
        { SaveKey.DailyTokenGot, "DailyTokenGot" },
    };

    // The text of a config table as ConfigFileManager stored it; null, with an error logged, if it was never fetched.
    public string GetCfgFile(string table)
    {
        string file = ConfigFileManager.CfgFilePath(table);
        if (!File.Exists(file))
        {
            SparkLog.LogError("config table not downloaded: " + table);
            return null;
        }
        return File.ReadAllText(file);
    }

    public int GetInt(string key)
    {
        return PlayerPrefs.GetInt(key);
    }

    public void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
    }

    public string GetString(string key)
    {
        return PlayerPrefs.GetString(key);
    }

    public void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
        PlayerPrefs.Save();
    }
}
