/*
 * Fills one row of the daily task list from a DailyTaskStatus and its DailyTaskConfig entry, then
 * shows at most one of three buttons: go to the task, claim the reward, or the done marker. Show
 * has to run first, because GotoTask and GetReward read the TaskStatus and callback it stores.
 * GotoTask opens the destination that matches the config type. For several types it does this
 * through PopMenu, which closes the task menu and records UpperBarLogic back-log entries.
 * GetReward asks the server to complete the task by id. On success it updates user data, flips the
 * row to done, notifies the owner and the DailyTaskManager change event, and plays the reward
 * popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using RalbeTia;
using uScript;
using RalbeTia.GameConfig;
using RalbeTia.Models;

public class UIShowDailyTaskItem : SparkBehaviour
{
    public UILabel mTaskDes;
    public UILabel mCurrentState;
    public UISlider mProgress;
    public UILabel mReward;
    public GameObject mGotoTask;
    public GameObject mGetReward;
    public GameObject mComplete;
    /// <summary>
    /// Callback handed in by Show and invoked with the updated status after a successful claim.
    /// </summary>
    private Action<DailyTaskStatus> OnRewardGot;
    /// <summary>
    /// Set by Show; GotoTask looks up the config through its task field, and GetReward sends its id
    /// to the server.
    /// </summary>
    public DailyTaskStatus TaskStatus { get; set; }

    public void Show(DailyTaskStatus task, Action<DailyTaskStatus> onRewardGot)
    {
        TaskStatus = task;
        OnRewardGot = onRewardGot;
        var cfg = DailyTaskConfig.Instance.get(task.task);
        mTaskDes.text = cfg.name;
        // Caps the shown count at the target: val 3 with param 5 shows "3/5", while val 7 with
        // param 5 shows "5/5".
        if (task.val < cfg.param)
        {
            mCurrentState.text = task.val.ToString() + "/" + cfg.param.ToString();
        }
        else
        {
            mCurrentState.text = cfg.param.ToString() + "/" + cfg.param.ToString();
        }
        // Progress is the raw ratio of val to param, e.g. 3 of 5 gives 0.6.
        mProgress.value = (float)task.val / (float)cfg.param;
        // Only the quantity of the first loot entry is shown, so loot[0] requires the loot list to
        // be non-empty.
        var loot = LootConfig.Instance.GetLootItem(cfg.loot);
        mReward.text = "x" + loot[0].quantity.ToString();


        // Hides all three buttons first, so each branch below only has to turn one of them on.
        DisableBtnState();
        if (task.val < cfg.param)
        {
            // Types outside 1 to 9 get no button at all while the task is unfinished.
            if (cfg.type >= 1 && cfg.type <= 9)
            {
                mGotoTask.SetActive(true);
                EventDelegate.Add(mGotoTask.GetComponent<UIButton>().onClick, new EventDelegate.Callback(GotoTask));
                // Types 2 to 6 grey the go button when bestLevel or level is below a fixed
                // threshold; types 1 and 7 to 9 leave it as is.
                switch (cfg.type)
                {
                    case 2:
                        if (UserData.Instance.bestLevel < 9)
                        {
                            BeGray();
                        }
                        return;
                    case 3:
                        if (UserData.Instance.level < 6)
                        {
                            BeGray();
                        }
                        return;
                    case 4:
                        if (UserData.Instance.level < 15)
                        {
                            BeGray();
                        }
                        return;
                    case 5:
                        // Compares level + 1: level 17 gives 18, which is not below 18, so the
                        // button stays normal, while level 16 gives 17 and greys it.
                        if (UserData.Instance.level + 1 < 18)
                        {
                            BeGray();
                        }
                        return;
                    case 6:
                        if (UserData.Instance.level < 13)
                        {
                            BeGray();
                        }
                        return;
                }
            }
        }
        else if (task.rewardGot)
        {
            // Finished and already claimed, so only the done marker shows.
            mComplete.SetActive(true);
        }
        else
        {
            // Finished but not yet claimed: the claim button is shown and its click runs
            // GetReward.
            mGetReward.SetActive(true);
            EventDelegate.Add(mGetReward.GetComponent<UIButton>().onClick, new EventDelegate.Callback(GetReward));
        }
    }

    /// <summary>
    /// Reads the config again from TaskStatus, so it relies on Show having run; each config type
    /// routes to its own destination.
    /// </summary>
    void GotoTask()
    {
        var cfg = DailyTaskConfig.Instance.get(TaskStatus.task);
        var ui = SparkSingleton<UIManager>.Instance;
        switch (cfg.type)
        {
            // Types 1 and 2 set the PVE mode before opening level selection, Normal for 1 and Hard
            // for 2.
            case 1:
                UserConfig.Instance.SetPVEMode(UserConfig.GameMode.Normal);
                PopMenu("LevelSelectMenu");
                break;
            case 2:
                UserConfig.Instance.SetPVEMode(UserConfig.GameMode.Hard);
                PopMenu("LevelSelectMenu");
                break;
            case 3:
                // Type 3 opens the task menu through ChampionTaskMenuLogic rather than PopMenu, so
                // no back-log entries are added for it.
                ChampionTaskMenuLogic.Popup<TaskMenuLogic>(this, "TaskMenu", true);
                break;
            case 4:
                PopMenu("FightingMenu");
                break;
            case 5:
                PopMenu("SeasonTaskMenu");
                break;
            case 6:
                PopMenu("GoldCupSubMenu");
                break;
            case 7:
                // Type 7 opens the equipment menu directly and calls Init(-1), also bypassing
                // PopMenu's back-log and unpop steps.
                var bagMenu = ui.popMenu<EquipmentMenuLogic>("EquipmentMenu", true);
                bagMenu.Init(-1);
                break;
            case 8:
            case 9:
                // Types 8 and 9 land on the main menu with only the "btnFriendLadder" rank tab
                // switched on and ShowRankLong started.
                var mainMenu = ui.getMenu<MainMenuLogic2>();
                // When the main menu is not open yet it is popped, and the tab setup is deferred
                // into its BeforeStartupCheck hook, which returns false.
                if (mainMenu == null)
                {
                    mainMenu = ui.popMenu("MainMenu", true).GetComponent<MainMenuLogic2>();
                    mainMenu.BeforeStartupCheck = () =>
                    {
						foreach (var tog in mainMenu.rankTab)
						{
							if (tog.name == "btnFriendLadder")
							{
								tog.Set(true);
							}
							else
							{
								tog.Set(false);
							}
						}
						mainMenu.StartCoroutine(mainMenu.ShowRankLong());
                        return false;
                    };
                }
                else
                {
					// Main menu already open, so the same tab setup runs immediately.
					foreach (var tog in mainMenu.rankTab)
					{
						if (tog.name == "btnFriendLadder")
						{
							tog.Set(true);
						}
						else
						{
							tog.Set(false);
						}
					}
					mainMenu.StartCoroutine(mainMenu.ShowRankLong());
                }
                // Clears the back log and closes the task menu, whereas PopMenu adds to the back
                // log.
                UpperBarLogic.Instance.clearBackLog();
                ui.unpopMenu<TaskMenuLogic>();

                break;
        }
    }

    /// <summary>
    /// Opens the named menu, then closes the main menu (unless isUnpopMainMenu is false) and the
    /// task menu. Each closed menu's name is pushed onto UpperBarLogic's back log, "MainMenu"
    /// first. Returns the GameObject that popMenu gave back.
    /// </summary>
    GameObject PopMenu(string name, bool isUnpopMainMenu = true)
    {
        var ui = SparkSingleton<UIManager>.Instance;
        var mainMenu = ui.popMenu(name, true);
        if (isUnpopMainMenu)
        {
            UpperBarLogic.Instance.addBackLog("MainMenu");
            ui.unpopMenu<MainMenuLogic2>();
        }
        UpperBarLogic.Instance.addBackLog("TaskMenu");
        ui.unpopMenu<TaskMenuLogic>();
        return mainMenu;
    }

    /// <summary>
    /// Runs the server request as a coroutine on this row; everything else happens in the result
    /// callback.
    /// </summary>
    public void GetReward()
    {
        StartCoroutine(SparkSingleton<URRestClient>.Instance.completeDailyTask(TaskStatus.id, (result) =>
        {
            // On success, rewards and currency totals go into UserData before the row flips to
            // done; then the owner callback and the change event fire.
            if (result.Success)
            {
                UserData.Instance.processSpecialItems(result.Rewards, result.Equips);
                UserData.Instance.processUpperbarItems(result.Gold, result.Diamond, result.Energy, result.Stamia);
                TaskStatus.rewardGot = true;
                mComplete.SetActive(true);
                mGetReward.SetActive(false);
                if (OnRewardGot != null)
                {
                    OnRewardGot(TaskStatus);
                }
                this.PostEvent(DailyTaskManager.EVT_DAILY_TASK_CHANGE, "OnDailyTaskChange", null);
                // The popup coroutine runs on UIManager rather than on this row, so it does not
                // depend on this row staying active.
                SparkSingleton<UIManager>.Instance.StartCoroutine(showRewardGo(result.Rewards));
            }
            else
            {
                // On failure the server's message is shown, and the row keeps its claim button.
                SparkSingleton<UIManager>.Instance.PopCommonMenu(result.Message);
            }
        }));
    }

    /// <summary>
    /// Shows the trophies menu with the rewards and waits for it to finish, then checks for a
    /// level-up popup, in that order.
    /// </summary>
    IEnumerator showRewardGo(List<BagItem> rewards)
    {
        var trophicsMenu = SparkSingleton<UIManager>.Instance.popMenu<TrophiesMenuLogic>("PveTrophiesMenu", true);
        trophicsMenu.toSelectLevel = false;
        trophicsMenu.setTrophies(rewards, null);
        yield return SparkSingleton<UIManager>.Instance.StartCoroutine(trophicsMenu.Wait());
        yield return SparkSingleton<UIManager>.Instance.StartCoroutine(ExpManager.Instance.CheckAndPopLevelUpMenu());
    }

    void DisableBtnState()
    {
        mGotoTask.SetActive(false);
        mComplete.SetActive(false);
        mGetReward.SetActive(false);
    }

    /// <summary>
    /// Greys the go button and raises its sprite depth by one.
    /// </summary>
    void BeGray()
    {
        mGotoTask.BeGray();
        mGotoTask.GetComponent<UI2DSprite>().depth += 1;
    }
}
