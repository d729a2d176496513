/*
 * Drives a two-tab challenge lobby menu. One tab is the whole-game challenge, which can always be
 * started. The other is the ultimate challenge, which is locked below level 10 and otherwise shows
 * either a running-season timer or a countdown to the next opening. onStart asks the server for
 * the ultimate schedule, shows the first tab, picks a tutorial level from guide progress and fills
 * the rank-task panel. OnClick routes buttons by name to tab switches, popups, matching or task
 * reward claims, while the ultimate tab hands one open/close pair from
 * UltimateGameManager.UltimateOpenTime to a coroutine that calls the tab's show method again when
 * the window state changes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RalbeTia.GameConfig;
using RalbeTia.Models;
using System;
using UnityEngine;

public class UltimateGameLogic : URMenuBase
{
    /// <summary>
    /// Index 0 is the whole-game tab and index 1 the ultimate tab. The show methods toggle each
    /// tab's child 0 and child 1 as opposite states, and _currentTab always holds one of these two
    /// objects once a tab has been shown.
    /// </summary>
    public GameObject[] BtnTabs;
    public Animator firstShowTaskAnimator;
    public GameObject WholeGameLayer;

    public GameObject UltimateGameLayer;

    #region 万人挑战
    public GameObject WholeGameStartGameLayer;
    public GameObject WholeGameTip;
    public UILabel WholeGameTxtTime;
    public UIButton WholeGameBtnStart;

    public GameObject WholeGameRankingLayer;
    public UILabel WholeGameTxtMoney;
    public UILabel WholeGameTxtRank;
    #endregion


    #region 终极挑战

    public GameObject UltimateLockLayer;
    public GameObject UltimateTitle;
    public UILabel UltimateLockTip;
    public GameObject UltimateGameCountDownLayer;
    /// <summary>
    /// Four digit labels that WaitCountDown fills as two two-digit fields. For example, 1 day 5
    /// hours shows 0, 1, 0, 5.
    /// </summary>
    public UILabel[] UltimateGameCountDownTime;
    /// <summary>
    /// Two unit sprites, one after each two-digit field. WaitCountDown picks them from SpriteUnit
    /// indexes 0 to 3, depending on whether days, hours or minutes lead.
    /// </summary>
    public UI2DSprite[] UltimateGameCountDonwUnit;
    public Sprite[] SpriteUnit;

    public GameObject UltimateGameStartGameLayer;

    public GameObject UltimateGameRankingLayer;
    public GameObject UltimateGameTip;
    public UILabel UltimateGameTxtTime;
    public UILabel UltimateGameTxtMoney;
    public UILabel UltimateGameTxtRank;
    public UIButton UltimateGameBtnStart;
    public UIButton BtnRankingNow;
    public UIButton BtnLastSeasonRanking;
    public UIButton BtnAward;


    /// <summary>
    /// Set only by the two show methods. getMenuState and btnStart read it to tell which tab is
    /// active, and OnClick ignores clicks on it.
    /// </summary>
    private GameObject _currentTab;

    private List<DateTime> _wholeOpenTime = new List<DateTime>();
    /// <summary>
    /// Holds at most one open/close pair copied from the schedule: either the window now running or
    /// the next one to open. ShowUltimateGameLayer clears it on every call before refilling it.
    /// </summary>
    private List<DateTime> _ultimateOpenTime = new List<DateTime>();

    #endregion

    /// <summary>
    /// 显示任务信息
    /// </summary>
    public GameObject m_TaskInfoHolder;
    /// <summary>
    /// 显示任务NPC
    /// </summary>
    public GameObject m_taskNPCHolder;
    /// <summary>
    /// 全部完成
    /// </summary>
    public GameObject m_allTaskComplete;
    /// <summary>
    /// 任务描述
    /// </summary>
    public UILabel m_TaskDes;
    /// <summary>
    /// 任务奖励的数量
    /// </summary>
    public UILabel m_taskRewardCount;
    /// <summary>
    /// 任务奖励的图标
    /// </summary>
    public UI2DSprite m_taskRewardIcon;
    /// <summary>
    /// 领取奖励按钮
    /// </summary>
    public GameObject m_btnGetReward;

    public UIShowFillEnergy m_FillEnergy;

    /// <summary>
    /// Returns 0 while the whole-game tab is current and 1 in every other case, including before
    /// any tab has been shown. The param is ignored.
    /// </summary>
    public override int getMenuState(int param)
    {
        return _currentTab == BtnTabs[0] ? 0 : 1;
    }

    public override void onStart()
    {
        base.onStart();
        // The config request runs as a coroutine and its callback only stores open times in
        // UltimateGameManager. The whole-game tab shown next does not use them, while the ultimate
        // tab reads whatever times are stored when it is opened.
        StartCoroutine(SparkSingleton<URRestClient>.Instance.GetUltimateGameConfig((suc, config) => UltimateGameManager.Instance.SetOpenTime(config)));
        ShowWholeGameLayer();

        List<int> guidesWillBeTriggered = UserData.Instance.unfinishedGuides;

        // Only the first unfinished guide in this chain is handled on each start, and each branch
        // sets the tutorial level that btnStart launches on the whole-game tab. The first branch
        // triggers its guide, while the later two mark their guide complete at once, so a later
        // onStart moves on to the next level. When all three are finished, none of the branches
        // sets guidePVELevelName.
        if (!SparkSingleton<GuideManager2>.Instance.isGuideFinished((int)UnlockedFunction.UL_ULTIMA))
        {
            SparkSingleton<GuideManager2>.Instance.TriggerGuide((int)UnlockedFunction.UL_ULTIMA);
            guidePVELevelName = "Teach_0_1";
        }
        else if (!SparkSingleton<GuideManager2>.Instance.isGuideFinished((int)UnlockedFunction.UL_3Star))
        {
            guidePVELevelName = "Teach_0_2";
            SparkSingleton<GuideManager2>.Instance.ForceMarkGuideComplete((int)UnlockedFunction.UL_3Star);
        }
        else if (!SparkSingleton<GuideManager2>.Instance.isGuideFinished((int)UnlockedFunction.UL_NewFunc_3))
        {
            guidePVELevelName = "Teach_0_3";
            SparkSingleton<GuideManager2>.Instance.ForceMarkGuideComplete((int)UnlockedFunction.UL_NewFunc_3);
        }

        ShowTaskInfo();
        SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.runfortime);
    }

    /// <summary>
    /// Non-null only after onStart has chosen a tutorial level. While it is set, btnStart on the
    /// whole-game tab goes to StartPVEMatching and skips the stamina check.
    /// </summary>
    private string guidePVELevelName = null;

    /// <summary>
    /// Shows the task panel when function 302 is unlocked, otherwise the NPC holder, then fills the
    /// panel from the user's current rank task. The task's order indexes BlackTaskConfig. This also
    /// runs again after each successful reward claim, so the panel moves on to the next task.
    /// </summary>
    void ShowTaskInfo()
    {
        if (UnlockEventConfig.Instance.IsUnlockNewFunction(302))
        {
            m_TaskInfoHolder.SetActive(true);
            m_taskNPCHolder.SetActive(false);
            SparkSingleton<GuideManager2>.Instance.TriggerGuide((int)UnlockedFunction.UL_ContinueTrainTask);
        }
        else
        {
            m_TaskInfoHolder.SetActive(false);
            m_taskNPCHolder.SetActive(true);
        }

        m_allTaskComplete.SetActive(false);

        var currentTask = UserData.Instance.rankTask;
        var count = BlackTaskConfig.Instance.Count;
        // An order at or past the config count means every task is done. For example, with 5
        // configured tasks, order 5 shows the all-complete object, while order 4 shows the last
        // task.
        if (currentTask.order >= count)
        {
            m_TaskInfoHolder.SetActive(false);
            m_allTaskComplete.SetActive(true);
        }
        else
        {
            var taskinfo = BlackTaskConfig.Instance.getConfig(currentTask.order);
            // desc is a format string that receives keyValue as argument 0 and param as argument
            // 1. Progress is appended after it, so val 3 with keyValue 10 adds "(3/10)".
            var des = string.Format(taskinfo.desc, taskinfo.keyValue, taskinfo.param);
            des += "(" + currentTask.val + "/" + taskinfo.keyValue + ")";
            m_TaskDes.text = des;

            // The claim button is coloured once progress reaches the target and grayed otherwise.
            // The btnGet branch in OnClick does not check progress itself.
            if (currentTask.val >= taskinfo.keyValue)
            {
                m_btnGetReward.BeColours();
            }
            else
            {
                m_btnGetReward.BeGray(false);
            }

            var reward = LootConfig.Instance.GetLootItem(taskinfo.reward);
            if (reward != null && reward.Count > 0)
            {
                // Only the first loot entry is displayed.
                var r = reward[0];
                bool spriteFlag = false;
                m_taskRewardIcon.sprite2D = ItemConfig.Instance.GetItemSprite(r.id.ToString(), ref spriteFlag);
                m_taskRewardIcon.transform.parent.GetComponent<UI2DSprite>().sprite2D = ItemConfig.Instance.GetItemBoard(r.id);
                // When the item has no sprite, an icon prefab is used instead. Old children of the
                // icon are destroyed first so repeated refreshes do not stack prefabs, and the
                // parent board sprite set just above is hidden.
                if (m_taskRewardIcon.sprite2D == null)
                {
                    var obj = ItemConfig.Instance.GetItemIconPrefab(r.id.ToString());
                    foreach (Transform t in m_taskRewardIcon.transform)
                    {
                        Destroy(t.gameObject);
                    }
                    obj.setParent(m_taskRewardIcon.transform, 1f);
                    m_taskRewardIcon.transform.parent.GetComponent<UI2DSprite>().enabled = false;
                }
                m_taskRewardCount.text = r.quantity.ToString();
                m_taskRewardIcon.gameObject.AddComponent<ShowItemInfoLogic>().Init(r.id);
            }
        }
    }

    /// <summary>
    /// Clicks on the tab that is already active return after the base handler. Every other button
    /// is matched by its GameObject name.
    /// </summary>
    public override void OnClick(GameObject btn)
    {
        base.OnClick(btn);

        if (btn == _currentTab)
        {
            return;
        }

        switch (btn.name)
        {
            case "btnWhole":
                ShowWholeGameLayer();
                break;
            case "btnUltimate":
                ShowUltimateGameLayer();
                break;
            case "btnHelp":
                UIManager.Instance.popMenu("UltimateGameRule", true);
                break;
            case "btnStart":
                // On the whole-game tab with a tutorial level pending, stamina is not checked.
                // Otherwise, hp below 1 shows a float-bar message instead of opening the matching
                // menu.
                int tabId = _currentTab == BtnTabs[0] ? 0 : 1;
                if(tabId == 0 && guidePVELevelName != null)
                {
                    StartPVEMatching(guidePVELevelName);
                }else if(UserData.Instance.hp < 1)
                    UIManager.Instance.FloatBar("体力不足");
                else
                    StartMatching();

                break;
            case "btnRankingNow":
                UIManager.Instance.popMenu("UltimateGameRankMenu", true);
                break;
            case "btnRankingLastSeason":
                UIManager.Instance.popMenu("UltimateGameRankMenu", true);
                break;
            case "btnGet":
                //领取任务奖励
                BlackTaskManager.Instance.CompleteTask(result =>
                {
                    if (result.Success)
                    {
                        SparkSingleton<UIManager>.Instance.StartCoroutine(showRewardGo(result.Rewards, result.Equips));
                        ShowTaskInfo();
                    }
                    else
                    {
                        UIManager.Instance.PopCommonMenu(result.Message);
                    }
                });
                break;
        }
    }

    /// <summary>
    /// Opens the trophies popup with the claimed items and equipment, with toSelectLevel turned
    /// off. It then yields one frame and ends.
    /// </summary>
    IEnumerator showRewardGo(List<BagItem> rewards, List<EquipData> equipdata)
    {
        TrophiesMenuLogic trophicsMenu = UIManager.Instance.popMenu<TrophiesMenuLogic>("PveTrophiesMenu");
        trophicsMenu.toSelectLevel = false;
        trophicsMenu.setTrophies(rewards, equipdata, 0);
        yield return null;
    }

    /// <summary>
    /// btnStart plays its own sound, and every other button falls back to the base click sound.
    /// </summary>
    public override void PlayClickSound(GameObject btn)
    {
        switch (btn.name)
        {
            case "btnStart":
                SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.milk1);
                break;
            default:
                base.PlayClickSound(btn);
                break;
        }

    }

    /// <summary>
    /// Normal matching only opens the BlackMenu popup.
    /// </summary>
    void StartMatching()
    {
        UIManager.Instance.popMenu("BlackMenu", true);
    }

    /// <summary>
    /// Opens the same BlackMenu in forced-guide mode and stores the level name in the static
    /// BlackManMatchingMenu.PVELevelName. It then closes the main menu and this menu.
    /// </summary>
    void StartPVEMatching(string levelName){
      BlackManMatchingMenu temp =  UIManager.Instance.popMenu<BlackManMatchingMenu>("BlackMenu");
        temp.isForceGuide = true;
        BlackManMatchingMenu.PVELevelName = levelName;
        UIManager.Instance.unpopMenu<MainMenuLogic3>();
        unpopMe();
    }

    T PopMenu<T>(string name) where T : MenuBase
    {
        T retval = UIManager.Instance.popMenu<T>(name);
        UpperBarLogic.Instance.addBackLog("UltimateGame");
        gameObject.SetActive(false);
        return retval;
    }


    /// <summary>
    /// Swaps the tab visuals so tab 0 shows child 1 and tab 1 shows child 0, then activates only
    /// the whole-game layer. The start button is always coloured here, the money label shows the
    /// count of item 10006 (or "0" when the user has none), and the rank label gets fixed text.
    /// </summary>
    void ShowWholeGameLayer()
    {
        BtnTabs[0].transform.GetChild(0).gameObject.SetActive(false);
        BtnTabs[0].transform.GetChild(1).gameObject.SetActive(true);

        BtnTabs[1].transform.GetChild(0).gameObject.SetActive(true);
        BtnTabs[1].transform.GetChild(1).gameObject.SetActive(false);

        _currentTab = BtnTabs[0];
        WholeGameLayer.SetActive(true);
        UltimateGameLayer.SetActive(false);

        DateTime time = Now();
        WholeGameBtnStart.gameObject.BeColours();

        bool hasOpen = false;
        //万人模式不限制开启时间
        hasOpen = true;

        if (hasOpen)
        {
            ItemData item = UserData.Instance.Items.FirstOrDefault(p => p.itemId == 10006);
            WholeGameTxtMoney.text = item == null ? "0" : item.count.ToString();
            WholeGameTxtRank.text = "暂无排名";
        }

        // The unfinished-guide check runs after the whole-game layer is visible.
        SparkSingleton<GuideManager2>.Instance.CheckUnfinishedGuide();
    }

    /// <summary>
    /// Called by the tab button and by both countdown coroutines when a window opens or closes, so
    /// it rebuilds all state from the current time on every call. Below level 10 it shows only the
    /// lock layer, grays the start button and returns. Otherwise it looks for a running window and
    /// shows either the running-season layer or the wait countdown.
    /// </summary>
    void ShowUltimateGameLayer()
    {

        BtnTabs[0].transform.GetChild(0).gameObject.SetActive(true);
        BtnTabs[0].transform.GetChild(1).gameObject.SetActive(false);

        BtnTabs[1].transform.GetChild(0).gameObject.SetActive(false);
        BtnTabs[1].transform.GetChild(1).gameObject.SetActive(true);

        _currentTab = BtnTabs[1];

        // The unfinished-guide check is skipped on iPhone builds only.
        if (Application.platform != RuntimePlatform.IPhonePlayer)
            SparkSingleton<GuideManager2>.Instance.CheckUnfinishedGuide();

        WholeGameLayer.SetActive(false);
        UltimateGameLayer.SetActive(true);

        if (UserData.Instance.level < 10)
        {
            UltimateGameCountDownLayer.SetActive(false);
            UltimateGameStartGameLayer.SetActive(false);
            UltimateLockLayer.SetActive(true);
            UltimateGameBtnStart.gameObject.BeGray();

            UltimateLockTip.gameObject.BeGray();
            return;
        }

        UltimateLockLayer.SetActive(false);
        UltimateGameBtnStart.gameObject.BeColours();
        UltimateLockTip.gameObject.BeColours();

        DateTime time = Now(); ;
        bool hasOpen = false;
        _ultimateOpenTime.Clear();
        // UltimateOpenTime is read as flat pairs: each even index is an open time and the next
        // index its close time, with both ends inclusive, so the list needs an even length. For
        // example, with [10:00, 12:00, 20:00, 22:00] and now 11:00, the first pair is kept. At
        // 13:00 no pair matches, and the else branch takes 20:00–22:00.
        for (int i = 0; i < UltimateGameManager.Instance.UltimateOpenTime.Count; i += 2)
        {
            DateTime openTime = UltimateGameManager.Instance.UltimateOpenTime[i];
            if (time.Ticks >= openTime.Ticks)
            {
                if (time.Ticks <= UltimateGameManager.Instance.UltimateOpenTime[i + 1].Ticks)
                {
                    hasOpen = true;
                    _ultimateOpenTime.Add(openTime);
                    _ultimateOpenTime.Add(UltimateGameManager.Instance.UltimateOpenTime[i + 1]);
                    break;
                }
            }
        }

        if (hasOpen)
        {

            //显示最近赛季按钮
            BtnRankingNow.gameObject.SetActive(true);

            //开启状态
            UltimateGameStartGameLayer.SetActive(true);
            UltimateGameCountDownLayer.SetActive(false);
            // OpenCountDown receives the running pair and calls this method again once now leaves
            // that window.
            StartCoroutine(OpenCountDown(UltimateGameTxtTime, _ultimateOpenTime[0], _ultimateOpenTime[1], true));

            UltimateGameBtnStart.gameObject.BeColours();
            UltimateGameTip.SetActive(false);
            UltimateGameRankingLayer.SetActive(true);
            ItemData item = UserData.Instance.Items.FirstOrDefault(p => p.itemId == 10006);
            UltimateGameTxtMoney.text = item == null ? "0" : item.count.ToString();
            UltimateGameTxtRank.text = "暂无排名";
        }
        else
        {
            //不显示最近赛季按钮
            for (int i = 0; i < UltimateGameManager.Instance.UltimateOpenTime.Count; i += 2)
            {
                DateTime openTime = UltimateGameManager.Instance.UltimateOpenTime[i];
                if (time.Ticks < openTime.Ticks)
                {
                    _ultimateOpenTime.Add(openTime);
                    _ultimateOpenTime.Add(UltimateGameManager.Instance.UltimateOpenTime[i + 1]);
                    break;
                }
            }

            //开启前
            UltimateGameBtnStart.gameObject.BeGray(false);
            BtnRankingNow.gameObject.SetActive(false);
            UltimateGameStartGameLayer.SetActive(false);
            UltimateGameCountDownLayer.SetActive(true);
            // When the schedule has no later window, the four digits each show 9 and no coroutine
            // is started.
            if (_ultimateOpenTime.Count == 0)
            {
                UltimateGameCountDownTime[0].text = "9";
                UltimateGameCountDownTime[1].text = "9";
                UltimateGameCountDownTime[2].text = "9";
                UltimateGameCountDownTime[3].text = "9";
            }
            else
            {
                // WaitCountDown receives the upcoming pair and calls this method again once that
                // window opens.
                StartCoroutine(WaitCountDown(_ultimateOpenTime[0], _ultimateOpenTime[1], true));
            }
        }
    }

    #region 开启倒计时
    /// <summary>
    /// Each frame, writes the time left until endTime as H:MM:SS; for example, 1 h 5 min 9 s shows
    /// "1:05:09". Hours come from TimeSpan.Hours, so whole days are not shown. Once now falls
    /// outside the window, the matching show method is called and the coroutine ends.
    /// </summary>
    IEnumerator OpenCountDown(UILabel label, DateTime startTime, DateTime endTime, bool isUltimate = true)
    {
        while (true)
        {
            DateTime now = Now();

            if (now >= startTime && now <= endTime)
            {
                TimeSpan timeSpan = endTime.Subtract(Now());
                label.text = timeSpan.Hours.ToString() + ":" + timeSpan.Minutes.ToString("D2") + ":" + timeSpan.Seconds.ToString("D2");
                yield return null;
            }
            else
            {
                if (isUltimate)
                {
                    ShowUltimateGameLayer();
                }
                else
                {
                    ShowWholeGameLayer();
                }
                yield break;
            }
        }
    }
    #endregion

    #region 轮询

    /// <summary>
    /// Shows the time left until startTime in four digits, and the unit pair depends on the largest
    /// nonzero part: days and hours, hours and minutes, or minutes and seconds. These cases refresh
    /// every 60 s, every 1 s and every frame respectively. The coroutine calls
    /// ShowUltimateGameLayer and stops once now enters the window.
    /// </summary>
    IEnumerator WaitCountDown(DateTime startTime, DateTime endTime, bool isUltimate = true)
    {
        while (true)
        {
            DateTime now = Now();
            if (isUltimate)
            {
                if (now.Ticks >= startTime.Ticks && now.Ticks <= endTime.Ticks)
                {
                    ShowUltimateGameLayer();
                    yield break;
                }
                else
                {
                    TimeSpan timeSpan = startTime - now;
                    // For example, 2 days 7 hours shows 0, 2, 0, 7 with unit sprites 0 and 1,
                    // while 3 h 45 min shows 0, 3, 4, 5 with sprites 1 and 2.
                    if (timeSpan.Days > 0)
                    {
                        //天 时
                        UltimateGameCountDownTime[0].text = (timeSpan.Days / 10).ToString();
                        UltimateGameCountDownTime[1].text = (timeSpan.Days % 10).ToString();
                        UltimateGameCountDownTime[2].text = (timeSpan.Hours / 10).ToString();
                        UltimateGameCountDownTime[3].text = (timeSpan.Hours % 10).ToString();
                        UltimateGameCountDonwUnit[0].sprite2D = SpriteUnit[0];
                        UltimateGameCountDonwUnit[1].sprite2D = SpriteUnit[1];
                        yield return new WaitForSeconds(60f);
                    }
                    else if (timeSpan.Hours > 0)
                    {
                        //时 分
                        UltimateGameCountDownTime[0].text = (timeSpan.Hours / 10).ToString();
                        UltimateGameCountDownTime[1].text = (timeSpan.Hours % 10).ToString();
                        UltimateGameCountDownTime[2].text = (timeSpan.Minutes / 10).ToString();
                        UltimateGameCountDownTime[3].text = (timeSpan.Minutes % 10).ToString();
                        UltimateGameCountDonwUnit[0].sprite2D = SpriteUnit[1];
                        UltimateGameCountDonwUnit[1].sprite2D = SpriteUnit[2];
                        yield return new WaitForSeconds(1f);
                    }
                    else
                    {
                        // 分 秒
                        UltimateGameCountDownTime[0].text = (timeSpan.Minutes / 10).ToString();
                        UltimateGameCountDownTime[1].text = (timeSpan.Minutes % 10).ToString();
                        UltimateGameCountDownTime[2].text = (timeSpan.Seconds / 10).ToString();
                        UltimateGameCountDownTime[3].text = (timeSpan.Seconds % 10).ToString();
                        UltimateGameCountDonwUnit[0].sprite2D = SpriteUnit[2];
                        UltimateGameCountDonwUnit[1].sprite2D = SpriteUnit[3];
                        yield return null;
                    }
                }
            }
        }
    }
    #endregion

    #region 休息时间
    /// <summary>
    /// All window checks and countdowns use ClientTime.Now moved forward by eight hours. The
    /// schedule times from UltimateGameManager are compared against this shifted value.
    /// </summary>
    private DateTime Now()
    {
        return ClientTime.Now.AddHours(8);
    }

    #endregion
}
