/*
 * Runs the matchmaking screen for the black-man PVP mode, and in forced-guide mode builds a
 * scripted four-player match for the teaching levels. In PVP, onStart starts the race and
 * registers the lobby and client callbacks. A room change stores the players in listIndex, match
 * start connects to the server and places the spawn markers in CaluIndex, and server connection
 * preloads the map and resources once CaluIndex sets isPlayerShowFinished. Load progress is split
 * into two halves and forwarded to onResLoad and slot 0. In PVE, startMatchPVE creates the player
 * and AI entries itself and then loads the scene directly.
 */
using System.Collections;
using System.Collections.Generic;
using RalbeTia.Models;
using UnityEngine;
using System;
using Spark;
using System.Net;
using UnityEngine.SceneManagement;

public class BlackManMatchingMenu : URMenuBase
{
    /// <summary>
    /// Progress callback handed over by onConnectToServer; OnMapLoad and OnOneResLoad report
    /// through it and do nothing while it is null.
    /// </summary>
    public Action<float> onResLoad;
    /// <summary>
    /// Per-player display slots, indexed in step with waiting, eightPoint and listIndex; slot 0
    /// carries the local player's own load progress.
    /// </summary>
    public List<UIShowMatchingInfo> itemInfos;
    /// <summary>
    /// Teaching level to run; onStart takes the PVE path only when this is non-null and
    /// isForceGuide is set.
    /// </summary>
    public static string PVELevelName = null;
    public List<Transform> eightPoint;
    public GameObject indexPrefarb;
    public Transform centerPoint;
    public List<Sprite> num;
    public List<GameObject> father;
    public GameObject diceObj;
    public GameObject searching;
    public GameObject[] point;
    public GameObject[] waiting;
    public bool isForceGuide = false;
    public UILabel time;
    /// <summary>
    /// Set when the lobby reports a disconnect, so the return button then closes the menu at once
    /// instead of cancelling the race and waiting.
    /// </summary>
    private bool isDisConnectBeforeRetunn = false;
    /// <summary>
    /// Set by DisLoadingText; DisTime stops counting once it is true.
    /// </summary>
    private bool _isDisLoadingText = false;
    /// <summary>
    /// Player entries of the current match, in the order received until SetPlayerInfo swaps the
    /// local player into index 0.
    /// </summary>
    private AccountWaitInfo[] listIndex;
    /// <summary>
    /// Gate between CaluIndex and startPreLoad: preloading waits until the spawn markers have been
    /// shown.
    /// </summary>
    private bool isPlayerShowFinished = false;
    /// <summary>
    /// Action stored by preloadFinish; LoadLevel also invokes it before closing the menu.
    /// </summary>
    private Action onUnpop;

    public override void onStart()
    {
        base.onStart();

        UpperBarLogic.Instance.hideMe(true);

        PVPPrepareMenu.selectedPVPType = (int)RMCommon.BattleMode.PVPBalck;//设置为PVP突击
        // Forced-guide path: switches to normal PVE mode, destroys the back button so the sequence
        // cannot be left, closes level selection and starts a scripted match; an unknown level
        // name only logs an error.
        if (isForceGuide && PVELevelName != null)
        {
            RalbeTia.GameConfig.UserConfig.Instance.SetPVEMode(RalbeTia.GameConfig.UserConfig.GameMode.Normal);
            UnityEngine.Object.Destroy(BackButton.gameObject);
            SparkSingleton<UIManager>.Instance.unpopMenu<LevelSelectMenu>();
            switch (PVELevelName)
            {
                case "Teach_0_1":
                    // Arguments are the level, the local player's spawn index, a guide to run
                    // before matching and no guide afterwards.
                    StartCoroutine(startMatchPVE(PVELevelName, 3, 2123, -1));
                
                    break;
                case "Teach_0_2":
                    StartCoroutine(startMatchPVE(PVELevelName, 5,-1,-1));
                    break;
                case "Teach_0_3":
                    StartCoroutine(startMatchPVE(PVELevelName, 1, 2130, -1));
                    break;
                default:
                    SparkLog.LogError("未知的教学关卡:" + PVELevelName);
                    break;
            }
        }
        else
        {
            // PVP path: a failed entry reopens the mode menu, and the callbacks below drive the
            // flow from room change through connection to preload.
            RMDEMO_Client.Instance.OnEnterPVPFailed = EnterFailed;
            RMDEMO_Client.Instance.StartPVPRace();

            // The listener is looked up in the scene, so one has to exist when this menu starts.
            LobbyClientListener listener = GameObject.FindObjectOfType<LobbyClientListener>();
            listener.onAllPlayerJoinRoom = onAllPlayerJoinRoom;
            listener.onRoomPlayerChange = onPlayerRoomChange;
            listener.onStartMatch = onStartMatch;
            RMDEMO_Client.Instance.onConnectToServer = onConnectToServer;
            RMDEMO_Client.Instance.onPlayerProgress = OtherPlayerProgress;
            RMDEMO_Client.Instance.OnDisconnectFromLobby = DisConnectBeforeReturn;
        }
        itemInfos[0].startSet();

        // Elapsed-seconds counter, shown until the loading text replaces it.
        StartCoroutine(DisTime());
    }

    private void DisConnectBeforeReturn()
    {
        isDisConnectBeforeRetunn = true;
    }

    /// <summary>
    /// Installed by the return button; it clears itself before closing, so a later disconnect does
    /// not reach this menu again.
    /// </summary>
    private void DisconnectFromLobby()
    {
        RMDEMO_Client.Instance.OnDisconnectFromLobby = null;
        unpopMe();
    }

    protected override void OnClickReturnBtn(GameObject btn)
    {
        // If the lobby has not dropped yet, the race is cancelled and the menu closes only when
        // DisconnectFromLobby runs on the next disconnect.
        if (!isDisConnectBeforeRetunn)
        {
            RMDEMO_Client.Instance.OnDisconnectFromLobby = DisconnectFromLobby;
            RMDEMO_Client.Instance.CancelPVPRace();
        }
        else
        {
            unpopMe();
        }

        if (UpperBarLogic.Instance != null)
        {
            UpperBarLogic.Instance.hideMe(false);
        }
    }

    /// <summary>
    /// Counts once per second, so the label reads 1 after the first second, 2 after the next, and
    /// so on; the flag is checked before each wait.
    /// </summary>
    IEnumerator DisTime()
    {
        int addTime = 0;
        while (true)
        {
            if (_isDisLoadingText)
            {
                yield break;
            }
            ++addTime;
            yield return new WaitForSeconds(1f);
            time.text = addTime.ToString();
        }
    }

    /// <summary>
    /// Hides the counter and animates a loading message on its parent label: ".", "..", "...", then
    /// back to "." once the dots pass three, one step per second. It has no exit of its own.
    /// </summary>
    IEnumerator DisLoadingText()
    {
        _isDisLoadingText = true;
        if (time.gameObject.activeInHierarchy)
        {
            time.gameObject.SetActive(false);
        }
        UILabel tip = time.transform.parent.GetComponent<UILabel>();
        string fixedText = "比赛场景加载中";
        string addDot = ".";
        while (true)
        {
            if (addDot.Length > 3)
            {
                addDot = ".";
            }
            tip.text = fixedText + addDot;
            addDot += ".";
            yield return new WaitForSeconds(1);
        }
    }

    public override void OnClick(GameObject btn)
    {
        base.OnClick(btn);
    }

    #region PVP回调
    void onAllPlayerJoinRoom()
    {
        SparkLog.LogWarning("[RPC] onAllPlayerJoinRoom");
    }

    /// <summary>
    /// Copies the room's players, removes the back button, closes the main menus and switches the
    /// counter over to the loading text.
    /// </summary>
    void onPlayerRoomChange(AccountWaitInfo[] info)
    {
        SparkLog.Log("[RPC] onPlayerRoomChange:");
        listIndex = new AccountWaitInfo[info.Length];
        for (int index = 0; index < info.Length; index++)
        {
            SparkLog.LogWarningFormat("player id={0},isBlackMan={1},spawnIndex={2}.", info[index].id, info[index].isBalckMan,info[index].SpwanIndex);
            listIndex[index]= info[index];
        }
        if (BackButton != null)
            Destroy(BackButton.gameObject);
        SparkSingleton<UIManager>.Instance.unpopMenu<MainMenuLogic3>();
        SparkSingleton<UIManager>.Instance.unpopMenu<UltimateGameLogic>();
        StartCoroutine(DisLoadingText());
    }

    /// <summary>
    /// Match start supplies the server endpoint and an id; connecting and placing the markers run
    /// as a coroutine.
    /// </summary>
    void onStartMatch(IPEndPoint server, uint id)
    {
        SparkLog.LogWarning("[RPC] onStartMatchm,可以色子了");
        StartCoroutine(connectToServer(server, id));
    }

    /// <summary>
    /// On connection: unloads the main-menu UI, cancels the race, keeps the progress callback and
    /// starts preloading.
    /// </summary>
    void onConnectToServer(AccountWaitInfo[] infos, Action<float> onLoadLoad)
    {
        URExtensions.UnloadMainMenuUI(SparkSingleton<UIManager>.Instance);
        SparkLog.LogWarning("[RPC] onConnectToServer,开始预加载");
        RMDEMO_Client.Instance.CancelPVPRace();
        onResLoad = onLoadLoad;
        StartCoroutine(startPreLoad(infos));
    }

    /// <summary>
    /// Polls each frame until CaluIndex has finished. Then it loads the PVP map through
    /// PreLoadManager, unloads resources and starts preloading the players' resources.
    /// </summary>
    IEnumerator startPreLoad(AccountWaitInfo[] infos)
    {
        while (!isPlayerShowFinished)
        {
            yield return null;
        }
        yield return SparkSingleton<PreLoadManager>.Instance.StartCoroutine(
            SparkSingleton<PreLoadManager>.Instance.StartLoadPVPMap(LobbyClientListener.levelName, OnMapLoad));
        SparkSingleton<PreLoadManager>.Instance.UnLoadRes();
        SparkSingleton<PreLoadManager>.Instance.StartPreLoadPVP(LobbyClientListener.levelName, infos, OnOneResLoad);
    }

    /// <summary>
    /// Entering PVP failed: reopen the mode menu and close this one.
    /// </summary>
    void EnterFailed()
    {
        SparkSingleton<UIManager>.Instance.popMenu<UltimateGameLogic>("UltimateGame", true);
        unpopMe();
    }
    /// <summary>
    /// Needs listIndex and itemInfos to be the same length; on a mismatch it logs, reports through
    /// URTCPClient and fills nothing. It hides each waiting marker, shows each slot and swaps the
    /// local player into index 0. Slots 1 onward then show the other players, while slot 0 keeps
    /// what startSet gave it.
    /// </summary>
    void SetPlayerInfo()
    {
        if (listIndex.Length != itemInfos.Count)
        {
            string log = "Error,length is not equal,count1=" + listIndex.Length + ",count2=" + itemInfos.Count;
            SparkLog.LogWarning(log);
            URTCPClient.Instance.SendLog(log);
            return;
        }
        for (int index = 0; index < itemInfos.Count; index++)
        {
            waiting[index].SetActive(false);
            itemInfos[index].gameObject.SetActive(true);
            // Example: with the local player at index 2, entries 0 and 2 swap, so slot 2 later
            // shows the player who was at index 0.
            if (listIndex[index].id == RalbeTia.Models.UserData.Instance.id && index != 0)
            {
                AccountWaitInfo wait = listIndex[0];
                listIndex[0] = listIndex[index];
                listIndex[index] = wait;
            }
        }
        for (int index = 1; index < listIndex.Length; index++)
        {
            itemInfos[index].SetInfo(listIndex[index]);
        }
    }

    /// <summary>
    /// SetPlayerInfo has to reorder listIndex before CaluIndex places markers from it; the dice
    /// object stays visible only while CaluIndex runs.
    /// </summary>
    IEnumerator connectToServer(IPEndPoint server, uint id)
    {
        RMDEMO_Client.Instance.ConnectServer(server, string.Empty, UserDataExt.GetCurrentHeroView(RalbeTia.Models.UserData.Instance), id);
        SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.role);
        SetPlayerInfo();
        diceObj.SetActive(true);
        searching.SetActive(false);
        yield return StartCoroutine(CaluIndex());
        diceObj.SetActive(false);

    }

    /// <summary>
    /// Map loading fills the first half of the bar: map progress 0.6 is reported as 0.3.
    /// </summary>
    void OnMapLoad(float progress)
    {
        if (onResLoad != null)
        {
            float calProgress = progress * 0.5f;
            onResLoad(calProgress);
            itemInfos[0].DownloadPercent(calProgress);
        }
    }

    /// <summary>
    /// Resource preloading fills the second half of the bar: progress 0.6 is reported as 0.5 + 0.3
    /// = 0.8.
    /// </summary>
    void OnOneResLoad(float progress)
    {
        if (onResLoad != null)
        {
            float calProgress = 0.5f + progress * 0.5f;
            onResLoad(calProgress);
            itemInfos[0].DownloadPercent(calProgress);
        }
    }

    /// <summary>
    /// Finds the slot whose entry equals the info ClientBattleManager returns for the id and shows
    /// that player's progress in it; if no slot matches, nothing changes.
    /// </summary>
    void OtherPlayerProgress(uint playerId, float progess)
    {
        AccountWaitInfo hero = SparkSingleton<ClientBattleManager>.Instance.GetHeroInfoById((int)playerId);
        for (int index = 0; index < listIndex.Length; index++)
        {
            if (listIndex[index] == hero)
            {
                itemInfos[index].DownloadPercent(progess);
                break;
            }
        }
    }

    /// <summary>
    /// After a one-second pause, places one marker per entry, using the eye sprite for its
    /// SpwanIndex when PreLoadManager has one. The local player's marker sits under this menu and
    /// is tweened from the centre to its point, with its x shifted by father[0], followed by a
    /// one-second pause. Every other marker is parented straight to its point. A length mismatch
    /// with eightPoint is logged and reported, and after one second the flag is still set.
    /// isPlayerShowFinished is set in both cases, so startPreLoad does not wait forever.
    /// </summary>
    IEnumerator CaluIndex()
    {
        yield return new WaitForSeconds(1);
        if (listIndex.Length != eightPoint.Count)
        {
            string log = "[CaluIndex]Error,length is not equal,count1=" + listIndex.Length + ",count2=" + eightPoint.Count;
            SparkLog.LogWarning(log);
            URTCPClient.Instance.SendLog(log);
            yield return new WaitForSeconds(1.0f);
            isPlayerShowFinished = true;
            yield break;
        }
        for (int index = 0; index < listIndex.Length; index++)
        {
            if (listIndex[index].id == RalbeTia.Models.UserData.Instance.id)
            {
                GameObject _indexItem = indexPrefarb.Clone();
                _indexItem.setParent(transform, 1);
                _indexItem.SetPosition(Vector3.zero);
                float pos = father[0].transform.localPosition.x;
                UI2DSprite sprite = _indexItem.GetComponent<UI2DSprite>();


                Sprite icon = SparkSingleton<PreLoadManager>.Instance.GetBlackManEye(listIndex[index].SpwanIndex.ToString());
                if (icon != null)
                {
                    sprite.sprite2D = icon;
                    sprite.SetRect(0, 0, icon.rect.width, icon.rect.height);
                }
                TweenPosition tp = _indexItem.GetComponent<TweenPosition>();
                tp.from = Vector3.zero;
                tp.to = new Vector3(pos + eightPoint[index].localPosition.x, eightPoint[index].localPosition.y, 0);
                tp.PlayForward();

                yield return new WaitForSeconds(1.0f);
            }
            else
            {
                GameObject _indexItem = indexPrefarb.Clone();
                UI2DSprite sprite = _indexItem.GetComponent<UI2DSprite>();
                Sprite icon = SparkSingleton<PreLoadManager>.Instance.GetBlackManEye(listIndex[index].SpwanIndex.ToString());
                if (icon != null)
                {
                    sprite.sprite2D = icon;
                    sprite.SetRect(0, 0, icon.rect.width, icon.rect.height);
                }
                _indexItem.setParent(eightPoint[index].transform, 1);
            }
        }
        isPlayerShowFinished = true;
    }

    IEnumerator MoveIndex(Transform target, Vector3 moveToPos)
    {
        Vector3 cur_Pos = target.position;
        while (cur_Pos != moveToPos)
        {

            yield return null;
        }

    }
    #endregion
    #region PVE


    /// <summary>
    /// 开始 pve
    /// </summary>
    IEnumerator startMatchPVE(string PVELevel, int playerSpawnIndex, int beforeGuideId = -1, int afterGuideId = -1)
    {
        // Scripted four-player match: with a before-guide it waits for the guide plus three
        // seconds, otherwise ten seconds. The local player takes slot 0 with its given spawn
        // index, and each AI takes its slot number as id plus a random index still left from 1, 3,
        // 4 and 5. Indices 1 and 2 mark the black man. Example: Teach_0_2 gives the player index
        // 5, so the three AIs get 1, 3 and 4, and the one at 1 is the black man.
        int MatchCount = 4;

        if (beforeGuideId != -1)
        {
            yield return StartCoroutine(SparkSingleton<GuideManager2>.Instance.TriggerGuideAndWait(beforeGuideId, null));
            yield return new WaitForSeconds(3f);
        }
        else
        {
            yield return new WaitForSeconds(10f);
        }

        SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.role);

        List<int> posIndex = new List<int>(){
             1,3,4,5
        };
        listIndex = new AccountWaitInfo[MatchCount];
        for (int index = 0; index < MatchCount; index++)
        {
            if (index == 0)
            {
                RalbeTia.Models.PetData pet = RalbeTia.Models.UserData.Instance.CurrentPet;
                // Without a current pet, the entry gets pet config 0, level 0 and star 1.
                int petCfg = pet == null ? 0 : pet.configId;
                int petLv = pet == null ? 0 : pet.level;
                int petstar = pet == null ? 1 : pet.star;

                listIndex[index] = new AccountWaitInfo
                {
                    id = (uint)RalbeTia.Models.UserData.Instance.id,
                    name = RalbeTia.Models.UserData.Instance.name,
                    isAI = false,
                    isBalckMan = playerSpawnIndex == 1 || playerSpawnIndex == 2,
                    SpwanIndex = playerSpawnIndex,
                    heroCfg = RalbeTia.Models.UserData.Instance.currentHeroCfg,
                    heroLv = (ushort)RalbeTia.Models.UserData.Instance.CurrentHero.level,
                    heroStar = (byte)RalbeTia.Models.UserData.Instance.CurrentHero.star,
                    petCfg = (ushort)petCfg,
                    petLv = (ushort)petLv,
                    petStar = (byte)petstar,
                    equip1 = new ushort[8],
                    equip2 = new ushort[8],
                    equip3 = new ushort[8],
                    equip4 = new ushort[8],
                };
                // Removing the player's index keeps the AIs off it.
                posIndex.Remove(playerSpawnIndex);
            }
            else
            {
                int spawnIndex = posIndex.PickRandom();
                bool isblackMan = spawnIndex == 1 || spawnIndex == 2;
                listIndex[index] = new AccountWaitInfo()
                {
                    id = (uint)index,
                    name = nameRamdonConfig.Instance.pleaseGivemeAName(true),
                    isAI = true,
                    isBalckMan = isblackMan,
                    SpwanIndex = spawnIndex,
                    heroCfg = 100,
                    heroLv = 1,
                    heroStar = 1,
                    petCfg = 550,
                    petLv = 1,
                    petStar = 1,
                };
                // Each picked index is removed, so later AIs cannot pick it again.
                posIndex.Remove(spawnIndex);

            }

            waiting[index].SetActive(false);
            itemInfos[index].gameObject.SetActive(true);
            itemInfos[index].SetInfo(listIndex[index]);

        }

        // The built entries go to ClientBattleManager before the markers are placed and the scene
        // loads.
        SparkSingleton<ClientBattleManager>.Instance.SetPVPHeroInfo(listIndex);

        yield return StartCoroutine(CaluIndex());


        if (afterGuideId != -1)
        {
            yield return StartCoroutine(SparkSingleton<GuideManager2>.Instance.TriggerGuideAndWait(afterGuideId, null));
        }

        StartCoroutine(LoadLevel(PVELevel));
    }

    /// <summary>
    /// Loads the scene with activation held back; Unity's progress stops at 0.9 in that state. Slot
    /// 0 then shows progress rising from 0.2 by 0.1 every 0.2 seconds until it reaches about 1, and
    /// only then is activation allowed. Ten seconds later it runs onUnpop if set and closes the
    /// menu.
    /// </summary>
    IEnumerator LoadLevel(string sceneName)
    {
        AsyncOperation async = SceneManager.LoadSceneAsync(sceneName);
        async.allowSceneActivation = false;
        while (async.progress < 0.9f)
        {
            yield return null;
        }
        float togress = 0.1f;
        while (togress < 1)
        {
            togress += 0.1f;
            itemInfos[0].DownloadPercent(togress);
            yield return new WaitForSeconds(0.2f);
        }

        async.allowSceneActivation = true;
        yield return new WaitForSeconds(10f);
        if (onUnpop != null)
        {
            onUnpop();
        }
        unpopMe();
    }
    #endregion
    /// <summary>
    /// Only a progress of 1 or more starts the close; preloadFinish waits one second, closes the
    /// menu and then calls the given action.
    /// </summary>
    public void OnPreloadProgress(float progress, Action OnUnpop)
    {
        if (progress >= 1)
        {
            StartCoroutine(preloadFinish(OnUnpop));
        }
    }

    IEnumerator preloadFinish(Action OnUnpop)
    {
        onUnpop = OnUnpop;
        yield return new WaitForSeconds(1);
        unpopMe();
        if (OnUnpop != null)
        {
            OnUnpop();
        }
    }
}
