using System;
using UnityEngine;

/// <summary>
/// The race server's first scene (the scene file is not in the repository): ServerManager with SparkServer and a uLink
/// NetworkView, and URRestServer, set up before they wake, as Unity loads a scene. ServerManager reads its settings
/// from the command line itself: +LVNAME +HOST +PORT +LOBBYHOST +LOBBYPORT +APIPATH.
/// </summary>
public class ServerBoot : MonoBehaviour
{
    void Awake()
    {
        GameObject rest = Create("URRestServer", typeof(URRestServer));
        GameObject manager = Create("ServerManager", typeof(uLink.NetworkView), typeof(SparkServer), typeof(uLinkConsoleGUI), typeof(ServerManager));
        rest.SetActive(true);
        manager.SetActive(true);
    }

    GameObject Create(string name, params Type[] components)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        foreach (Type type in components)
        {
            go.AddComponent(type);
        }
        DontDestroyOnLoad(go);
        return go;
    }
}
