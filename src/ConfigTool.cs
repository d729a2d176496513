using System;
using System.Collections.Generic;
using System.IO;
using Spark;

// The game data shipped with the program: the JSON config tables in the Config folder beside the program (read by the
// race server for every table, and by the client for its local seed files), and the reload functions of the loaded
// tables, which ConfigFileManager calls when it has fetched a newer table.
public static class ConfigTool
{
    private static readonly Dictionary<string, List<Action>> reloadFuns = new Dictionary<string, List<Action>>();

    // The text of table name (Config/<name>.json); null, with an error logged, if there is no such table.
    public static string GetConfigText(string name)
    {
        return GetFileText(Path.Combine("Config", name + ".json"));
    }

    // The text of a file: a path relative to the program's folder, or a full path; null, with an error logged, if
    // there is no such file.
    public static string GetFileText(string path)
    {
        string file = Path.Combine(AppContext.BaseDirectory, path);
        if (!File.Exists(file))
        {
            SparkLog.LogError("config file not found: " + file);
            return null;
        }
        return File.ReadAllText(file);
    }

    public static void AddReloadFun(string name, Action reload)
    {
        lock (reloadFuns)
        {
            List<Action> list;
            if (!reloadFuns.TryGetValue(name, out list))
            {
                list = new List<Action>();
                reloadFuns.Add(name, list);
            }
            if (!list.Contains(reload))
            {
                list.Add(reload);
            }
        }
    }

    // Runs the reload functions registered for table name.
    public static void Reload(string name)
    {
        List<Action> list;
        lock (reloadFuns)
        {
            if (!reloadFuns.TryGetValue(name, out list))
            {
                return;
            }
            list = new List<Action>(list);
        }
        foreach (Action reload in list)
        {
            reload();
        }
    }
}
