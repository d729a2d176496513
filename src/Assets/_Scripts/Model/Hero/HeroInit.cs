/*
 * Sets up a networked hero object for its role: server, owning client or proxy.
 * uLink_OnNetworkInstantiate fills initData with the hero id, battle info and view name from the
 * instantiation data. Start then adds the role's components, disables RunMotor, loads the view
 * prefab under ViewHolder/View and, on the server, passes initData to Hero.init. Escape components
 * are added last, depending on the race mode and PVP type. On the server, SetBattleManager must
 * run before Start.
 */
using Spark;
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using RalbeTia.GameConfig;
using RalbeTia.Models;


/// <summary>
/// 初始化Hero的配置数据
/// 添加脚本文件
/// 设置脚本是否可用
/// 添加物体
/// </summary>
public class HeroInit : SparkBehaviour
{
    public HeroInitData initData = new HeroInitData();
    /// <summary>
    /// Set through SetBattleManager; on the server, Start and BlackManModeInit dereference it.
    /// </summary>
    private BattleManager battleManager;          //仅Server拿到有值

    public Hero hero;

    /// <summary>
    /// Each role's list is added in order, and types already on the object are skipped.
    /// </summary>
    private Type[] serverComponent = new Type[]
                                        {
                                            typeof(Hero),
                                            typeof(RunMotor), 
                                            typeof(ServerSync),
                                            typeof(AnimationSync),
                                        };

    private Type[] clientComponent = new Type[]
                                        {
                                            typeof(RunMotor),
                                            typeof(Player),
                                            typeof(ClientSync),
                                            typeof(AnimationBroadcaster),
                                        };

    private Type[] proxyComponent = new Type[]
                                        {
                                            typeof(RunMotor), 
                                            typeof(Hero),
                                            typeof(ProxySync),
                                            typeof(SmoothPositionSync),
                                            typeof(AnimationSync)
                                        };

    // Use this for initialization
    void Start()
    {
        // Runs before the view is loaded, because it can change heroName.
        InitData();//init from config data,base version;
        
        AddComponent();
        SetComponentEnable();

        AddGameObject();

        if (isServer())
        {
            cachedGameObject.GetComponent<Hero>().init(battleManager, initData);
        }
        // Runs after the components exist. On the client it checks for escape components that
        // InitData may already have added.
        BlackManModeInit();
    }

    /// <summary>
    /// On the server, GrabBox races add EscapeBlackMan or EscapeRunner from battleInfo. On the
    /// client this happens only outside PVE with PVP type 6.
    /// </summary>
    void BlackManModeInit()
    {
        if (isServer())
        {

            if (battleManager.serverBattleManger.RaceType == RaceMode.GrabBox)
            {
                if (initData.battleInfo.isBlackMan)
                {
                    cachedGameObject.AddComponent<EscapeBlackMan>();
                }
                else
                {
                    cachedGameObject.AddComponent<EscapeRunner>();
                }
            }
        }
        else
        {
            //常规模式
            if (!ClientBattleManager.Instance.IsPVE)
            {
                // The existing-component checks stop a second escape component from being added
                // after InitData's AI branch.
                if (PVPPrepareMenu.selectedPVPType == 6
                    && cachedGameObject.GetComponent<EscapeBlackMan>() == null
                    && cachedGameObject.GetComponent<EscapeRunner>() == null)
                {
                    if (initData.battleInfo.isBlackMan)
                    {
                        cachedGameObject.AddComponent<EscapeBlackMan>();
                    }
                    else
                    {
                        cachedGameObject.AddComponent<EscapeRunner>();
                    }
                }
            }
        }

    }

    /// <summary>
    /// Client only. An empty heroName falls back to the user's current hero view. With PlayerConfig
    /// present in normal mode, blackman mode sets PVP type 6 and adds the escape component here.
    /// </summary>
    void InitData()
    {
        if (isClient())
        {
            if (string.IsNullOrEmpty(initData.heroName))
            {
                //info :current hero isn't contains in hero list
                initData.heroName = UserData.Instance.GetCurrentHeroView();
            }

            //AI data
            if (PlayerConfig.Instance != null)
            { 
                PlayerConfig AIConfig = PlayerConfig.Instance;
                // This returns early only from the AI part; the heroName fallback above still
                // applies.
                if (!UserConfig.Instance.IsNormalMode)
                    return;
                if (AIConfig.isBlackManMode)
                {
                    PVPPrepareMenu.selectedPVPType = 6;
                    if (AIConfig.isBlackMan)
                    {
                        initData.heroName = "BlackMan_1";
                        cachedGameObject.AddComponent<EscapeBlackMan>();
                    }
                    else
                    { 
                        cachedGameObject.AddComponent<EscapeRunner>();
                    }
                }
            }
        }
    }

    void SetComponentEnable()
    {
        RunMotor runMotor = cachedGameObject.GetComponent<RunMotor>();
        // RunMotor starts disabled for every role.
        runMotor.enabled = false;

        if (isClient())
        {
            cachedTransform.FindChild("PhysicalCheck/PhysicalAttribute3").gameObject.SetActive(true);

            GetComponent<Hero>().Controllable = false;

            if (!ClientBattleManager.Instance.IsPVE)
            {
                //normal mode,run slowly first
                runMotor.Power = 6;
            }
        }
    }

    /// <summary>
    /// The server always loads one shared view prefab, while the client loads the prefab named by
    /// heroName.
    /// </summary>
    void AddGameObject()
    {
        string url = string.Empty;
        if (SparkNetwork.isServer)
        {
            url = "Server/Character/View/CommView";
        }
        else
        {
            url = ("Client/Character/View/" + initData.heroName);
        }

        GameObject heroPrefab = Resources.Load<GameObject>(url);
        GameObject heroViewObj = GameObject.Instantiate(heroPrefab) as GameObject;

        heroViewObj.transform.parent = cachedGameObject.FindChild("ViewHolder/View").transform;
        heroViewObj.transform.localPosition = Vector3.zero;
        heroViewObj.transform.localScale = Vector3.one;
        heroViewObj.name = initData.heroName;

        GetComponent<Hero>().CharacterView = heroViewObj;

        // With a client battle manager present and PVP type 6, the view's scale is set to zero so
        // it is hidden.
        if (ClientBattleManager.Instance != null)
        {
            if (PVPPrepareMenu.selectedPVPType == 6)
            {
                heroViewObj.transform.localScale = Vector3.zero;
            }
        }

    }

    /// <summary>
    /// The server and the owning client take their own lists; every other instance gets the proxy
    /// list.
    /// </summary>
    private void AddComponent()
    {

        Type[] addScript = null;
        if (isServer())
        {
            addScript = serverComponent;
        }
        else if (isClient())
        {
            addScript = clientComponent;
        }
        else
        {
            addScript = proxyComponent;
        }

        foreach (var script in addScript)
        {
            // Types already on the object are left alone, so hero stays unset when Hero was added
            // earlier.
            if (cachedGameObject.GetComponent(script))
                continue;

            Component c = cachedGameObject.AddComponent(script);
            if (c is Hero)
            {
                hero = c as Hero;
            }
            
        }
        SparkLog.Log("AddComponent finished");
    }

    /// <summary>
    /// Returns an empty string and logs when the file does not exist; otherwise it returns the
    /// whole text.
    /// </summary>
    private string LoadFile(string fileName)
    {
        FileInfo fileInfo = new FileInfo(fileName);

        if (!fileInfo.Exists)
        {
            SparkLog.Log("file :" + fileName + " not exist!");
            return string.Empty;
        }

        StreamReader sr = null;
        sr = File.OpenText(fileName);
        string text = sr.ReadToEnd();
        sr.Close();
        sr.Dispose();
        return text;

    }

    /// <summary>
    /// Empty input leaves initData unchanged. Otherwise scriptName becomes the JSON entry under
    /// heroName, or null if that entry is absent or not an ArrayList.
    /// </summary>
    private void ParseCfgData(string jsonData, ref HeroInitData initData)
    {
        if (string.IsNullOrEmpty(jsonData))
            return;
        Hashtable hashTable = jsonData.hashtableFromJson();

        initData.scriptName = hashTable[initData.heroName] as ArrayList;
    }

    bool isServer()
    {
        return SparkNetwork.isServer;
    }

    bool isClient()
    {
        // The owning client is the player that owns this network view; an unassigned local player
        // also counts.
        return networkView.owner == uLink.Network.player || uLink.Network.player.isUnassigned;
    }

    /// <summary>
    /// heroName and battleInfo written here are later read by AddGameObject and BlackManModeInit.
    /// </summary>
    private void uLink_OnNetworkInstantiate(uLink.NetworkMessageInfo info)
    {
        initData.heroName = ("heroWater");  //设置默认值
        MatchDataRPC pMatchData = info.networkView.initialData.Read<MatchDataRPC>();
        SparkLog.Log("HeroInit_MatchData:" + pMatchData.bInfo);
        MatchData matchData = pMatchData.toMatchData();
        initData.battleInfo = matchData.bInfo;
        initData.heroId = matchData.id;
        // The config view name replaces the default, and a blackman player then overrides it with
        // "BlackMan_1".
        string heroView = HeroConfigData.Instance.GetHeroViewName(matchData.bInfo.CurrentHeroData.configID);
        initData.heroName = heroView;
        //如果是道具黑人
        if (initData.battleInfo.isBlackMan)
        {
            initData.heroName = "BlackMan_1";
        }
        GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        SparkLog.LogWarning("init pos:" + cachedTransform.position + ",id=" + matchData.id);
    }

    /// <summary>
    /// manager must be non-null, because the log line reads manager.id.
    /// </summary>
    public void SetBattleManager(BattleManager manager)
    {
        SparkLog.Log("BattleManager Set:" + manager + "," + manager.id);
        battleManager = manager;
    }

}
