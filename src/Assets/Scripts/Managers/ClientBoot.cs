/*
 * Reads the command-line overrides first, then builds each persistent client object inactive, adds
 * its components and sets its fields, and activates them all in creation order only at the end, so
 * every component's Awake already sees the configured ports and center URL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 客户端的第一个场景 (场景文件不在仓库里): 建出场景里的对象, 切换场景时保留, 并在它们的 Awake 之前给上场景里的值,
/// 和 Unity 载入场景一样 (先建好、设好值, 再激活).
/// 值来自设置: 命令行 +CENTER:url (中心服务器, URRestClient.CenterAPI), +TCPPORT:port (TCP 社交服务器的端口,
/// URTCPClient.port) 和 +LOBBYPORT:port (大厅的端口, LobbyClient.lobbyPort); 没有时用下面字段的值 (测试在激活本对象之前设置它们).
/// API、TCP 和大厅的地址由中心服务器登录时给出.
/// </summary>
public class ClientBoot : MonoBehaviour
{
    public string centerUrl = "http://127.0.0.1:8080/URCenterServer/";
    public int tcpPort = 8081;
    public int lobbyPort = 45000;

    /// <summary>
    /// Holds the roots made by Create, which are activated together at the end of Awake;
    /// LobbyClient is not listed because it becomes active along with its parent.
    /// </summary>
    private readonly List<GameObject> sceneObjects = new List<GameObject>();

    void Awake()
    {
        string arg = getArg("+CENTER");
        if (arg != null)
        {
            centerUrl = arg;
        }
        arg = getArg("+TCPPORT");
        if (arg != null)
        {
            tcpPort = int.Parse(arg);
        }
        arg = getArg("+LOBBYPORT");
        if (arg != null)
        {
            lobbyPort = int.Parse(arg);
        }

        GameObject manager = Create("RMDEMO_Manager", typeof(RMDEMO_Manager));
        GameObject lobby = new GameObject("LobbyClient");
        // Stays inactive while lobbyPort is set; under the still-inactive manager, SetActive(true)
        // below only marks it, and it wakes when the manager is activated.
        lobby.SetActive(false);
        lobby.AddComponent<LobbyClient>().lobbyPort = lobbyPort;
        lobby.transform.parent = manager.transform;
        lobby.SetActive(true);

        Create("RMDEMO_Client", typeof(uLink.NetworkView), typeof(RMDEMO_Client), typeof(LobbyClientListener));
        Create("URTCPClient", typeof(URTCPClient)).GetComponent<URTCPClient>().port = tcpPort;
        Create("URRestClient", typeof(URRestClient)).GetComponent<URRestClient>().CenterAPI = centerUrl;
        Create("SparkSDKManager", typeof(SparkSDKManager));
        Create("UIManager", typeof(Camera), typeof(UICamera), typeof(UIManager));
        Create("PreLoadManager", typeof(PreLoadManager));
        Create("PlayerPrefsManager", typeof(PlayerPrefsManager));
        Create("AudioManager", typeof(AudioManager));

        foreach (GameObject go in sceneObjects)
        {
            go.SetActive(true);
        }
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
        sceneObjects.Add(go);
        return go;
    }

    string getArg(string name)
    {
        // Matches by prefix; SingleOrDefault throws if more than one argument starts with the
        // name.
        var value = System.Environment.GetCommandLineArgs().SingleOrDefault(s => s.StartsWith(name));
        if (value != null)
        {
            // Cuts at the first colon only, so +CENTER:x:y yields x:y; an argument with no colon
            // comes back whole, because IndexOf returns -1.
            return value.Substring(value.IndexOf(":") + 1);
        }
        return null;
    }
}
