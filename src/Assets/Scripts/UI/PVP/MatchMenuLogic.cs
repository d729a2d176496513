/*
 * Runs the PVP matchmaking screen and carries a match from the queue to the loading menu. onStart
 * wires lobby and client callbacks, shows the local hero in slot 0, preloads the PVP loading menu
 * and starts the race, and room players are then shown one by one in the following slots. When the
 * client reports a server connection, the screen waits until every player is shown and the loading
 * menu resource is ready. It then loads the map and the match resources, reporting progress in two
 * halves, and replaces itself with the loading menu. Closing the screen through unpopMe cancels
 * the race.
 */
using Spark;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using UnityEngine;
using RalbeTia.GameConfig;
using RalbeTia.Models;

public class MatchMenuLogic : URMenuBase
{
    public UIShowMatchHero[] mMatchHero;
    public UILabel mMatchText;
    public UILabel mMatchCostTime;
    public UILabel mMatchedText;
    public Transform heroAnimContianer;

    LobbyClientListener _lobbyListen;
    /// <summary>
    /// Index of the last filled mMatchHero slot. Slot 0 holds the local user, so each new player
    /// goes to currentIndex + 1.
    /// </summary>
    int currentIndex;

    /// <summary>
    /// Set when the client reports a lobby disconnect, so that pressing return can close the menu
    /// immediately.
    /// </summary>
    bool isDisConnectBeforeRetunn;
    /// <summary>
    /// preLoadFinish and showFinish must both be true before PopLoadingMenu continues.
    /// </summary>
    bool preLoadFinish;
    /// <summary>
    /// Progress callback from the connect event, forwarded by OnMapLoad and OnOneResLoad.
    /// </summary>
    Action<float> onResLoad;
    bool showFinish;
    /// <summary>
    /// Ids of players already shown, including the local user, so repeated room updates skip them.
    /// </summary>
    List<int> showUserId = new List<int>();

    public override void onStart()
    {
        base.onStart();
        // Expects a LobbyClientListener in the scene and points its room-player and start-match
        // callbacks at this menu.
        _lobbyListen = (LobbyClientListener)FindObjectOfType(typeof(LobbyClientListener));
        _lobbyListen.onRoomPlayerChange = UpdatePlayerImg;
        _lobbyListen.onStartMatch = onStartMatch;
        RMDEMO_Client.Instance.onConnectToServer = onConnectToServer;
        RMDEMO_Client.Instance.OnDisconnectFromLobby = DisConnectBeforeReturn;

        mMatchedText.cachedGameObject.SetActive(false);
        // Both coroutines are started by name so that loadLevelAndStartGame can stop them with the
        // same strings.
        StartCoroutine("SetMatchTitle");
        StartCoroutine("SetMatchTime");

        InitMyselfView();
        PreLoadLoadingMenuRes();

        RMDEMO_Client.Instance.StartPVPRace();

        StartCoroutine(waitTweenAnim());
    }

    private void DisConnectBeforeReturn()
    {
        isDisConnectBeforeRetunn = true;
    }

    void DisconnectFromLobby()
    {
        RMDEMO_Client.Instance.OnDisconnectFromLobby = null;
        unpopMe();
    }

    /// <summary>
    /// If the lobby is already gone, the menu closes now. Otherwise the disconnect handler is
    /// swapped to DisconnectFromLobby and the race is cancelled, so the menu closes once the
    /// disconnect is reported.
    /// </summary>
    protected override void OnClickReturnBtn(GameObject btn)
    {
        if (isDisConnectBeforeRetunn)
        {
            unpopMe();
        }
        else
        {
            RMDEMO_Client.Instance.OnDisconnectFromLobby = DisconnectFromLobby;
            RMDEMO_Client.Instance.CancelPVPRace();
        }

        SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.close);

        if (UpperBarLogic.Instance != null)
        {
            UpperBarLogic.Instance.hideMe(false);
        }
    }

    /// <summary>
    /// The upper bar is hidden after a 0.1 second delay rather than immediately.
    /// </summary>
    IEnumerator waitTweenAnim()
    {
        yield return new WaitForSeconds(0.1f);
        UpperBarLogic.Instance.hideMe(true);
    }

    void OnLoadingMenuResFinish()
    {
        preLoadFinish = true;
    }

    void PreLoadLoadingMenuRes()
    {
        SparkSingleton<PreLoadManager>.Instance.PreLoadOneRes("Client/UI720/LoadingMenuPVP", OnLoadingMenuResFinish);
    }

    void InitMyselfView()
    {
        var ud = UserData.Instance;
        var hero = ud.CurrentHero;
        // SingleOrDefault gives null for an empty slot and throws if two equips share the id.
        var equip1 = ud.Equips.SingleOrDefault( s=> (long)s.id == hero.equip0);
        var equip2 = ud.Equips.SingleOrDefault( s=> (long)s.id == hero.equip1);
        var equip3 = ud.Equips.SingleOrDefault( s=> (long)s.id == hero.equip2);
        var equip4 = ud.Equips.SingleOrDefault( s =>(long)s.id == hero.equip3);
        // Each slot becomes eight ushorts: a leading 1 followed by the equip's fields, or all
        // zeros when the slot is empty.
        ushort[] eq1 = equip1 == null ? new ushort[8] : new ushort[] { 1, equip1.equip, equip1.enchant, equip1.attr1, equip1.enchantAttr1, equip1.attr2, equip1.enchantAttr2, equip1.evoCount };
        ushort[] eq2 = equip2 == null ? new ushort[8] : new ushort[] { 1, equip2.equip, equip2.enchant, equip2.attr1, equip2.enchantAttr1, equip2.attr2, equip2.enchantAttr2, equip2.evoCount };
        ushort[] eq3 = equip3 == null ? new ushort[8] : new ushort[] { 1, equip3.equip, equip3.enchant, equip3.attr1, equip3.enchantAttr1, equip3.attr2, equip3.enchantAttr2, equip3.evoCount };
        ushort[] eq4 = equip4 == null ? new ushort[8] : new ushort[] { 1, equip4.equip, equip4.enchant, equip4.attr1, equip4.enchantAttr1, equip4.attr2, equip4.enchantAttr2, equip4.evoCount };

        MatchHeroData matchData = new MatchHeroData
        {
            userIcon = null,
            userName = ud.name,
            userLv = ud.CurrentHero.level,
            buffCount = 3,
            heroView = ud.GetCurrentHeroView(),
            petView = ud.GetCurrentPetView(),
            equip1 = eq1,
            equip2 = eq2,
            equip3 = eq3,
            equip4 = eq4,
        };

        mMatchHero[0].ShowHero(matchData, true);
        currentIndex = 0;

        showUserId.Add((int)ud.id);
    }

    /// <summary>
    /// Stops the matching title and timer, shows the matched label, unloads the main menu UI and
    /// hands the rest to PopLoadingMenu.
    /// </summary>
    internal void loadLevelAndStartGame( string mapName,AccountWaitInfo[] awis ,Action<float> onResLoad)
    {
        SeasonTaskMenuLogic2.OnGameStart();
        PVPPrepareMenu.ClearDspItem();

        StopCoroutine("SetMatchTitle");
        StopCoroutine("SetMatchTime");
        mMatchText.cachedGameObject.SetActive(false);
        mMatchCostTime.cachedGameObject.SetActive(false);
        mMatchedText.cachedGameObject.SetActive(true);

        URExtensions.UnloadMainMenuUI(SparkSingleton<UIManager>.Instance);

        StartCoroutine( PopLoadingMenu(mapName, awis, onResLoad));

    }

    /// <summary>
    /// Resource preloading fills the second half of the bar: progress 0.4 reports 0.7.
    /// </summary>
    void OnOneResLoad(float progress)
    {
        SparkLog.Log("[MatchMenuLogic]:OnOneResLoad " + progress);
        float p = 0.5f + 0.5f * progress;
        if(onResLoad != null)
        {
            onResLoad(p);
        }
    }

    /// <summary>
    /// Map loading fills the first half of the bar: progress 1.0 reports 0.5.
    /// </summary>
    void OnMapLoad(float progress)
    {
        var p = 0.5f * progress;
        if(onResLoad != null)
        {
            onResLoad(p);
        }
    }

    /// <summary>
    /// Stores the callback for the two forwarders, then polls each frame until all players are
    /// shown and the loading menu resource is loaded. It waits for the map load to finish before
    /// unloading preloaded resources and starting the PVP preload.
    /// </summary>
    IEnumerator PopLoadingMenu(string mapName, AccountWaitInfo[] awis , Action<float> onResLoad)
    {
        this.onResLoad = onResLoad;
        while (!showFinish  || !preLoadFinish)
        {
            yield return null;
        }
        yield return   SparkSingleton<PreLoadManager>.Instance.StartCoroutine(SparkSingleton<PreLoadManager>.Instance.StartLoadPVPMap(LobbyClientListener.levelName ,OnMapLoad));
        SparkSingleton<PreLoadManager>.Instance.UnLoadRes();
        SparkSingleton<PreLoadManager>.Instance.StartPreLoadPVP(mapName, awis, OnOneResLoad);

        var loadMenu = SparkSingleton<UIManager>.Instance.popMenu<LoadingMenuPVP>("LoadingMenuPVP");
        // The loading menu receives the same progress callback before this menu closes.
        loadMenu.InitTips(mapName, onResLoad);
        unpopMe();
    }

    void onConnectToServer(AccountWaitInfo[] infos , Action<float> onResload)
    {
        loadLevelAndStartGame(LobbyClientListener.levelName, infos, onResload );
    }

    /// <summary>
    /// Connects to the server the lobby assigned, passing the current hero view and the match id.
    /// </summary>
    void onStartMatch(IPEndPoint server, uint id)
    {
        RMDEMO_Client.Instance.ConnectServer(server, string.Empty, new object[] {  UserData.Instance.GetCurrentHeroView() ,id });
    }

    /// <summary>
    /// Removes the back button once room players arrive, closes every menu except MatchMenu and
    /// preloads the battle panel without a callback.
    /// </summary>
    internal void UpdatePlayerImg(AccountWaitInfo[] infos)
    {
        if (BackButton != null)
            Destroy(BackButton.gameObject);
        SparkSingleton<UIManager>.Instance.unpopAllExcept("MatchMenu");
        StartCoroutine(showPlayer(infos));

        SparkSingleton<PreLoadManager>.Instance.PreLoadOneRes("Client/UI720/BattlePanel", null);
    }

    /// <summary>
    /// Skips ids already shown. Each new player fills the next slot with buffCount i + 1, half a
    /// second apart, and showFinish is set after the last one. mMatchHero needs a slot for every
    /// new player plus the local user.
    /// </summary>
    IEnumerator showPlayer(AccountWaitInfo[] infos)
    {
        for (int i = 0; i < infos.Length; i++)
        {
            if (showUserId.Contains((int)infos[i].id))
                continue;


            var heroView = HeroConfigData.Instance.GetHeroViewName(infos[i].heroCfg, 1);
            var petView = PetConfigData.Instance.GetOnePetSpecData(infos[i].petCfg).GetPetView(infos[i].petStar);
            MatchHeroData matchData = new MatchHeroData
            {
                userIcon = null,
                userName = infos[i].name,
                userLv = infos[i].heroLv,
                buffCount = i + 1,

                heroView = heroView,
                petView = petView,
                equip1 = infos[i].equip1,
                equip2 = infos[i].equip2,
                equip3 = infos[i].equip3,
                equip4 = infos[i].equip4,
            };

            currentIndex++;
            mMatchHero[currentIndex].ShowHero(matchData, false);

            showUserId.Add((int)infos[i].id);
            yield return new WaitForSeconds(0.5f);
        }

        showFinish = true;
    }

    /// <summary>
    /// Cycles the label through the base text with zero to three "· " suffixes, one step every half
    /// second, so a full cycle takes two seconds.
    /// </summary>
    IEnumerator SetMatchTitle()
    {
        string str = "正在匹配";
        int count = 0;
        while (true)
        {
            mMatchText.text = str;
            if (count == 3)
            {
                str = "正在匹配";
                count = 0;
            }
            else
            {
                str += "· ";
                count++;
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Counts whole seconds since matching began, and the first update lands after one second.
    /// </summary>
    IEnumerator SetMatchTime()
    {
        int timeCost = 0;
        while (true)
        {
            yield return new WaitForSeconds(1f);
            timeCost++;
            mMatchCostTime.text = "（预计用时10秒，本次匹配已用时" + timeCost.ToString() + "秒）";
        }
    }

    /// <summary>
    /// Every close cancels the PVP race before the base unpop runs.
    /// </summary>
    public override void unpopMe()
    {
        RMDEMO_Client.Instance.CancelPVPRace();
        base.unpopMe();
    }

}
