using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using RestSharp;
using Spark;
using UnityEngine;

// Keeps the client's config tables up to date at login (RMDEMO_Manager.AfterGetUserData): BuildVersionFile takes the
// server's version text, CheckAllFiles fetches through api/config each table whose stored version differs and stores
// it under persistentDataPath/cfg, where PlayerPrefsManager.GetCfgFile reads it. The stored versions are kept in
// cfg/version.json.
//
// The version text is a JSON object {tableName: version} (a version may be a string or a number), as the server
// sends it.
public class ConfigFileManager
{
    private Dictionary<string, string> serverVersions = new Dictionary<string, string>();

    public static string CfgFolder
    {
        get
        {
            return Path.Combine(Application.persistentDataPath, "cfg");
        }
    }

    public static string CfgFilePath(string table)
    {
        return Path.Combine(CfgFolder, table + ".json");
    }

    private static string VersionFilePath
    {
        get
        {
            return Path.Combine(CfgFolder, "version.json");
        }
    }

    public void BuildVersionFile(string versionText)
    {
        serverVersions = ReadVersions(versionText);
    }

    public IEnumerator CheckAllFiles()
    {
        Dictionary<string, string> stored = File.Exists(VersionFilePath)
            ? ReadVersions(File.ReadAllText(VersionFilePath))
            : new Dictionary<string, string>();
        URRestClient rest = URRestClient.Instance;

        foreach (KeyValuePair<string, string> table in serverVersions)
        {
            string version;
            if (stored.TryGetValue(table.Key, out version) && version == table.Value && File.Exists(CfgFilePath(table.Key)))
            {
                continue;
            }

            string text = null;
            yield return rest.StartCoroutine(rest.getCfgFile(table.Key, r =>
            {
                if (r != null && r.Success)
                    text = r.Message;
            }));
            if (text == null)
            {
                SparkLog.LogError("config table could not be fetched: " + table.Key);
                continue;
            }

            Directory.CreateDirectory(CfgFolder);
            File.WriteAllText(CfgFilePath(table.Key), text, Encoding.UTF8);
            stored[table.Key] = table.Value;
            File.WriteAllText(VersionFilePath, SimpleJson.SerializeObject(stored), Encoding.UTF8);
            ConfigTool.Reload(table.Key);
        }
    }

    private static Dictionary<string, string> ReadVersions(string text)
    {
        Dictionary<string, string> versions = new Dictionary<string, string>();
        IDictionary<string, object> json = null;
        try
        {
            json = SimpleJson.DeserializeObject(text) as IDictionary<string, object>;
        }
        catch (Exception e)
        {
            SparkLog.LogError("config version text is not a JSON object: " + e.Message);
        }
        if (json != null)
        {
            foreach (KeyValuePair<string, object> pair in json)
            {
                versions[pair.Key] = Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
            }
        }
        return versions;
    }
}
