// The start: does Unity's part for the game's scripts. Creates the first scene's objects, runs the frame loop in
// real time and passes typed input on: `click <object>` sends NGUI's OnClick to that object, `type <object> <text>`
// puts the text in that object's input (UIInput), `dump` prints the active UI objects with their label texts, `views`
// the uLink network views (a race's heroes), `quit` ends. Debug.Log goes to standard output.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;

static class Program
{
    static int Main(string[] args)
    {
        var input = new BlockingCollection<string>();
        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) input.Add(line);
            input.Add("quit");
        }) { IsBackground = true };
        reader.Start();

        // The first scene: the game's boot class creates its objects and reads its settings (+CENTER:, +TCPPORT:,
        // +LOBBYPORT:) from the command line itself; with +RACESERVER the race server's (ServerBoot, ServerManager's
        // settings +LVNAME: +HOST: +PORT: +LOBBYHOST: +LOBBYPORT: +APIPATH:).
        if (Environment.GetCommandLineArgs().Contains("+RACESERVER")) new GameObject("ServerBoot").AddComponent<ServerBoot>();
        else new GameObject("ClientBoot").AddComponent<ClientBoot>();

        var clock = Stopwatch.StartNew();
        double last = 0;
        while (!Application.quitRequested)
        {
            while (input.TryTake(out string command))
                if (!Run(command.Trim())) return 0;
            double now = clock.Elapsed.TotalSeconds;
            Engine.Frame((float)(now - last));
            last = now;
            Thread.Sleep(15);
        }
        return 0;
    }

    static bool Run(string command)
    {
        string verb = command.Split(' ')[0];
        string arg = command.Length > verb.Length ? command.Substring(verb.Length).Trim() : "";
        switch (verb)
        {
            case "": return true;
            case "quit": return false;
            case "dump":
                foreach (Transform root in RootsOf(UnityEngine.Object.FindObjectsOfType<Transform>())) Dump(root, 0);
                return true;
            case "views":
                foreach (uLink.NetworkView view in uLink.Network.networkViews) Console.WriteLine("view " + view);
                return true;
            case "type":
                string name = arg.Split(' ')[0];
                UIInput field = Find(name)?.GetComponent<UIInput>();
                if (field == null) Console.WriteLine("no active input " + name);
                else field.value = arg.Substring(name.Length).Trim();
                return true;
            case "click":
            case "press":
                GameObject target = Find(arg);
                if (target == null) Console.WriteLine("no active object " + arg);
                else if (verb == "click") UICamera.Notify(target, "OnClick", null);
                else
                {
                    UICamera.Notify(target, "OnPress", true);
                    UICamera.Notify(target, "OnPress", false);
                }
                return true;
            default:
                Console.WriteLine("commands: click <object name or path>[#n], press <object>, type <input name or path> <text>, dump, views, quit");
                return true;
        }
    }

    static Transform[] RootsOf(Transform[] all) { return all.Where(t => t.parent == null).ToArray(); }

    // An object is looked for by path from a root, else by name anywhere among the active objects; "<name>#n" is the
    // n-th of them (from 0), for the items of a list.
    static GameObject Find(string name)
    {
        int hash = name.LastIndexOf('#'), index = 0;
        if (hash > 0 && int.TryParse(name.Substring(hash + 1), out index)) name = name.Substring(0, hash);
        GameObject go = index == 0 ? GameObject.Find(name) : null;
        if (go != null) return go;
        return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject)
            .Where(g => g.name == name || Path(g.transform).EndsWith("/" + name)).Skip(index).FirstOrDefault();
    }

    static string Path(Transform t) { return t.parent == null ? t.name : Path(t.parent) + "/" + t.name; }

    // Prints the active objects that hold UI widgets, with their label texts.
    static void Dump(Transform t, int depth)
    {
        if (!t.gameObject.activeInHierarchy || t.GetComponentsInChildren<UIRect>().Length == 0) return;
        UILabel label = t.GetComponent<UILabel>();
        Console.WriteLine(new string(' ', depth * 2) + t.name + (label != null ? " \"" + label.text + "\"" : ""));
        foreach (Transform child in t) Dump(child, depth + 1);
    }
}
