/*
 * Fills one row of a task menu from one of four data sources, each with its own Init overload: a
 * daily task status, a growth task info, a season task config, or an activity task config. Each
 * Init sets the text and icon, rebuilds the reward slots from the loot list, and then picks the
 * action button to show. The first three overloads pick that button through ShowBtn. The click
 * handlers call a manager or the REST client, and on success pop the trophies menu through
 * showRewardGo. They then refresh the parent TaskMenuLogic2 or fire a callback. The activity
 * overload keeps its status in _activityTaskStatus so its click handler can report it later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RalbeTia.GameConfig;
using RalbeTia.Models;

public class TaskMenuItemLogic : MonoBehaviour
{
    public UI2DSprite ImgIcon;
    public UI2DSprite ImgProgressBar;
    /// <summary>
    /// ImgAwards and TxtAwards are parallel reward slots. Every loop indexes TxtAwards[i] for each
    /// i below ImgAwards.Length, so TxtAwards must be at least as long.
    /// </summary>
    public UI2DSprite[] ImgAwards;
    public UILabel[] TxtAwards;
    public UILabel TxtTaskType;
    public UILabel TxtDesc;
    public UILabel TxtProgress;

    /// <summary>
    /// GetReward and ActivityTaskBtnGetClicked toggle these buttons directly. Elsewhere they are
    /// switched through ShowBtn.
    /// </summary>
    public GameObject BtnGet;
    public GameObject BtnGoto;
    public GameObject BtnUnfinished;
    public GameObject BtnFinish;

    /// <summary>
    /// Called with Task after a daily reward is claimed, and with null after an activity reward is
    /// claimed.
    /// </summary>
    public System.Action<DailyTaskStatus> OnRewardGot;
    /// <summary>
    /// Invoked only by the parameterless GrowTaskReaward after a successful claim.
    /// </summary>
    public System.Action OnGrowTaskRewardGot;

    /// <summary>
    /// Set by the daily and growth Init overloads and read later by GotoTask, GetReward and the
    /// growth claim closure.
    /// </summary>
    public DailyTaskStatus Task;

    public UIProgressBar ProgressBar;

    /// <summary>
    /// Held only for ActivityTaskBtnGetClicked, which reports this status to ActiveTaskManager.
    /// </summary>
    DailyTaskStatus _activityTaskStatus;

    /// <summary>
    /// Daily-task row: progress comes from task.val against the config's param, and the button
    /// follows from completion and rewardGot.
    /// </summary>
    public void Init(DailyTaskStatus task)
    {
        Task = task;
        OneDailyTaskConfig cfg = DailyTaskConfig.Instance.get(task.task);
        TxtDesc.text = cfg.name;
        TxtTaskType.text = cfg.title;
        ImgIcon.sprite2D = ItemConfig.Instance.GetGrowthTaskIcon(cfg.icon);
        if (ProgressBar != null)
        {
            ProgressBar.gameObject.SetActive(true);
            // The ratio is clamped so over-completion fills the bar exactly. For example, val 7
            // and param 5 give 1.4, which clamps to 1.
            ProgressBar.value = Mathf.Clamp((float)task.val / (float)cfg.param, 0, 1f);
        }

        // The shown numerator is capped at param as well, so val 7 with param 5 displays "5/5".
        if (task.val < cfg.param)
            TxtProgress.text = task.val.ToString() + "/" + cfg.param.ToString();
        else
            TxtProgress.text = cfg.param.ToString() + "/" + cfg.param.ToString();

        // Each loot entry fills one slot in order. Slots beyond loot.Count are hidden, and loot
        // entries beyond ImgAwards.Length are not shown.
        List<BagItem> loot = LootConfig.Instance.GetLootItem(cfg.loot);
        for (int i = 0; i < ImgAwards.Length; i++)
        {
            if (i < loot.Count)
            {
                SetImgTxtAwards(i, true);

                BagItem item = loot[i];

                // Clears the slot's own sprite so that only the instantiated icon prefab shows.
                ImgAwards[i].sprite2D = null;

                GameObject iconPre = ItemConfig.Instance.GetItemIconPrefab(item.id.ToString());
                SetIconSize(iconPre);
                // Removes icons left from an earlier Init on this row before the new prefab is
                // parented.
                if (ImgAwards[i].transform.childCount > 0)
                    DestroyChild(ImgAwards[i].transform);
                iconPre.setParent(ImgAwards[i].transform);
                // At 0.3 scale the 125-pixel icon set by SetIconSize renders at 37.5 pixels, and
                // the 150-pixel frame renders at 45.
                iconPre.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);

                TxtAwards[i].text = "x" + item.quantity.ToString();

                ImgAwards[i].gameObject.AddComponent<ShowItemInfoLogic>().Init(item.id);
            }
            else
            {
                SetImgTxtAwards(i, false);
            }
        }

        // Unfinished task. Types 1 to 9 show the Goto button. For other types ShowBtn is not
        // called, so the button visibility stays as it was.
        if (task.val < cfg.param)
        {
            bool beGray = false;
            if (cfg.type >= 1 && cfg.type <= 9)
            {
                ShowBtn(BtnGoto);
                // The button stays clickable even when grayed. GotoTask repeats the lock checks
                // and shows a notice instead of navigating.
                UIEventListener.Get(BtnGoto).onClick = delegate (GameObject a) { GotoTask(); };
                /*1="去领奖"	
                 *2="去副本PVE"
                 *3="去副本PVV"
                 *4="去竞技PVP"
                 *5="去天梯赛PVE"
                 *6="去黄金赛PVE"
                 *7="去装备界面"
                 *8="去排行榜"*/

                switch (cfg.type)
                {
                    case 2:
                        // Type 2 is grayed until the player's bestLevel reaches 9.
                        if (UserData.Instance.bestLevel < 9)
                        {
                            BtnGotoBeGray();
                            beGray = true;
                        }
                         
                        break;
                    case 3:
                        if (IsFunctionLocked(UnlockEventConfig.UnlockEventID.unlockBlackManMode))
                        {
                            BtnGotoBeGray();
                            beGray = true;
                        }
                        break;
                    case 4:
                        if (IsFunctionLocked(UnlockEventConfig.UnlockEventID.unlockFightMode))
                        {
                            BtnGotoBeGray();
                            beGray = true;
                        }
                        break;
                    case 5:
                        if (IsFunctionLocked(UnlockEventConfig.UnlockEventID.unlockLadderMode))
                        {
                            BtnGotoBeGray();
                            beGray = true;
                        }
                        break;
                    case 6:
                        if (IsFunctionLocked(UnlockEventConfig.UnlockEventID.unlockGoldMode))
                        {
                            BtnGotoBeGray();
                            beGray = true;
                        }
                        break;
                    case 7:
                        // Type 7 is grayed while the player owns no equipment.
                        if (UserData.Instance.Equips.Count == 0)
                        {
                            BtnGotoBeGray();
                            beGray = true;
                        }
                        break;
                    case 9:
                        break;
                    default:
                        break;
                }
            }
            // Each of BtnGotoBeGray and BtnGotoBeColours raises the Goto sprite depth by one, so
            // every Init call on this row raises it again.
            if (!beGray)
                BtnGotoBeColours();
        }
        else if (task.rewardGot)
        {
            // Reward already claimed: only the Finish button shows, and the progress bar is
            // hidden.
            ShowBtn(BtnFinish);
            if (ProgressBar != null)
                ProgressBar.gameObject.SetActive(false);
        }
        else
        {
            // Complete but not yet claimed: the Get button claims through GetReward.
            ShowBtn(BtnGet);
            UIEventListener.Get(BtnGet).onClick = delegate (GameObject a) { GetReward(); };
        }
    }

    /// <summary>
    /// Growth-task row. Progress, reward list and button choice all come from info. index is passed
    /// on so the parent can refresh this exact row.
    /// </summary>
    public void Init(GrowthTaskManager2.GrowthTaskInfo info, int index)
    {
        // Task is looked up from the manager because the growth claim path reports a
        // DailyTaskStatus rather than info.
        Task = GrowthTaskManager2.Instance.GetDailyTaskStatus(info.task);
        TxtDesc.text = string.Format(info.desc, info.param);
        TxtTaskType.text = info.title;
        ImgIcon.sprite2D = ItemConfig.Instance.GetGrowthTaskIcon(info.icon);

        //进度
        if (info.progress == 1)
        {
            if (ProgressBar.gameObject.activeInHierarchy == false)
            {
                ProgressBar.gameObject.SetActive(true);
            }
            TxtProgress.text = info.currentVal + "/" +info.targetVal;
            ProgressBar.value = (float)info.currentVal / (float)info.targetVal;
        }
        else
        {
            if (ProgressBar.gameObject.activeInHierarchy == true)
            {
                ProgressBar.gameObject.SetActive(false);
            }
        }  

        //道具奖励
        List<BagItem> loot = LootConfig.Instance.GetLootItem(info.reward);
        for (int i = 0; i < ImgAwards.Length; i++)
        {
            if (i < loot.Count)
            {
                SetImgTxtAwards(i, true);

                BagItem item = loot[i];

                ImgAwards[i].sprite2D = null;
                if (ImgAwards[i].transform.childCount > 0)
                    DestroyChild(ImgAwards[i].transform);

                GameObject iconPre = ItemConfig.Instance.GetItemIconPrefab(item.id.ToString());
                SetIconSize(iconPre);
                iconPre.setParent(ImgAwards[i].transform);
                iconPre.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);

                TxtAwards[i].text = "x" + item.quantity.ToString();
                ImgAwards[i].gameObject.AddComponent<ShowItemInfoLogic>().Init(item.id);
            }
            else
            {
                SetImgTxtAwards(i, false);
            }
        }

        // Reached target → Get. Otherwise teleport 1 → Goto. Otherwise → Unfinished. For example,
        // currentVal 3, targetVal 5 and teleport 0 show Unfinished.
        if(info.currentVal >= info.targetVal)
        {
            ShowBtn(BtnGet);
            UIEventListener.Get(BtnGet).onClick = delegate (GameObject a) { GrowTaskReaward(Task, index); };
        }
        else if(info.teleport == 1)
        {
            BtnGotoBeColours();
            ShowBtn(BtnGoto);
            // info.targetVal is passed as the level for GrowGotoTask. Only ids 100 and 101 use it.
            UIEventListener.Get(BtnGoto).onClick = delegate (GameObject a) { GrowGotoTask(info.id, info.targetVal); };
        }
        else
        {
            ShowBtn(BtnUnfinished);
        }
    }

    /// <summary>
    /// Claims a growth task through GrowthTaskManager2. The callback shows the rewards and asks the
    /// parent TaskMenuLogic2 to refresh the row at index.
    /// </summary>
    void GrowTaskReaward(DailyTaskStatus task, int index)
    {
        GrowthTaskManager2.Instance.ReportTaskComplete(task, delegate (GrowthTaskCompleteResult result) 
        {
            // Started on UIManager so the reward popup coroutine is not tied to this row's
            // GameObject, which the refresh may change.
            UIManager.Instance.StartCoroutine(showRewardGo(result.Rewards, result.Equips));
            TaskMenuLogic2 parentMenu = this.GetComponentInParent <TaskMenuLogic2>();
            parentMenu.RefreshGrowthTask(result, index);
        });
    }

    /// <summary>
    /// Routes a growth task id to its destination. Locked features show a notice that they open
    /// after the team level rises, then return. Unknown ids do nothing.
    /// </summary>
    void GrowGotoTask(int id, int Level)
    {
        switch(id)
        {
            case 100:
                UserConfig.Instance.SetPVEMode(UserConfig.GameMode.Normal);
                // For ids 100 and 101, the target level and mode (0 for Normal, 1 for Hard) are
                // saved before the gates menu opens, and SetPVEMode sets the matching mode.
                PlayerPrefsManager.Instance.SetInt("targetLevel", Level);
                PlayerPrefsManager.Instance.SetInt("targetMode", 0);
                UIManager.Instance.popMenu<LevelSelectMenuLogic>("GatesMenu").GetIntoMap(LevelSelectMenuLogic.comesFrom.games);
                break;
            case 101:
                UserConfig.Instance.SetPVEMode(UserConfig.GameMode.Hard);
                PlayerPrefsManager.Instance.SetInt("targetLevel", Level);
                PlayerPrefsManager.Instance.SetInt("targetMode", 1);
                UIManager.Instance.popMenu<LevelSelectMenuLogic>("GatesMenu").GetIntoMap(LevelSelectMenuLogic.comesFrom.games);
                break;
            case 102:
                //奖杯副本
                UIManager.Instance.popMenu<LevelSelectMenuLogic>("GatesMenu").GetIntoMap(LevelSelectMenuLogic.comesFrom.mainMenu);
                break;
            case 200:
                if (IsFunctionLocked(UnlockEventConfig.UnlockEventID.unlockBlackManMode))
				{
					URExtensions.PopCommonMenu(UIManager.Instance, "队伍等级提升后开放");
					return;
				}
                PopMenu("UltimateGame");
                break;
            case 202:
                if (IsFunctionLocked(UnlockEventConfig.UnlockEventID.unlockBlackManMode))
				{
                    URExtensions.PopCommonMenu(UIManager.Instance, "队伍等级提升后开放");
                    return;
				}
                PopMenu("UltimateGame");
                break;
            case 203:
                if (IsFunctionLocked(UnlockEventConfig.UnlockEventID.unlockBlackManMode))
				{
                    URExtensions.PopCommonMenu(UIManager.Instance, "队伍等级提升后开放");
                    return;
				}
                PopMenu("UltimateGame");
                break;
            case 204:
                if (IsFunctionLocked(UnlockEventConfig.UnlockEventID.unlockGoldMode))
				{
                    URExtensions.PopCommonMenu(UIManager.Instance, "队伍等级提升后开放");
                    return;
				}
                PopMenu("GoldCupSubMenu");
                break;
            case 205:
                if (IsFunctionLocked(UnlockEventConfig.UnlockEventID.unlockGoldMode))
				{
                    URExtensions.PopCommonMenu(UIManager.Instance, "队伍等级提升后开放");
                    return;
				}
                PopMenu("GoldCupSubMenu");
                break;
            case 206:
                if (IsFunctionLocked(UnlockEventConfig.UnlockEventID.unlockLadderMode))
				{
                    URExtensions.PopCommonMenu(UIManager.Instance, "队伍等级提升后开放");
                    return;
				}
                PopMenu("SeasonTaskMenu");
                break;
            case 207:
                if (IsFunctionLocked(UnlockEventConfig.UnlockEventID.unlockLadderMode))
				{
                    URExtensions.PopCommonMenu(UIManager.Instance, "队伍等级提升后开放");
                    return;
				}
                PopMenu("SeasonTaskMenu");
                break;
            case 208:
                if (IsFunctionLocked(UnlockEventConfig.UnlockEventID.unlockLadderMode))
				{
                    URExtensions.PopCommonMenu(UIManager.Instance, "队伍等级提升后开放");
                    return;
				}
                PopMenu("SeasonTaskMenu");
                break;
            case 209:
                superMarketMenuLogic qualifyingMenu = UIManager.Instance.popMenu<superMarketMenuLogic>("ShopMenu20");
                // Id 209 opens the shop menu preset to tab 7.
                qualifyingMenu.SetInitTab(7);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Season-task row. rankTask.order is the player's current task order and rankTask.val is its
    /// progress. Each row compares its own taskOder against that order.
    /// </summary>
    public void Init(BlackTaskConfig.OneBlackTaskConfig task)
    {
        int val = UserData.Instance.rankTask.order;
        int value = UserData.Instance.rankTask.val;
        TxtDesc.text = string.Format(task.desc, task.keyValue, task.param);
        ImgIcon.sprite2D = ItemConfig.Instance.GetGrowthTaskIcon(task.icon);
        TxtTaskType.text = task.name;
        // The progress bar is visible only on the row for the current task, though its value and
        // text are set on every row.
        ProgressBar.gameObject.SetActive(task.taskOder == val);
        ProgressBar.value = value / (float)task.keyValue;
        TxtProgress.text = value.ToString() + "/" + task.keyValue.ToString();
        List<BagItem> loot = LootConfig.Instance.GetLootItem(task.reward);
        int lootCount = loot.Count > 2 ? 2 : loot.Count;
        for (int i = 0; i < ImgAwards.Length; i++)
        {
            if (i < loot.Count)
            {
                SetImgTxtAwards(i, true);
                    
                BagItem item = loot[i];

                ImgAwards[i].sprite2D = null;
                if (ImgAwards[i].transform.childCount > 0)
                    DestroyChild(ImgAwards[i].transform);

                GameObject iconPre = ItemConfig.Instance.GetItemIconPrefab(item.id.ToString());
                SetIconSize(iconPre);
                iconPre.setParent(ImgAwards[i].transform);
                iconPre.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);

                TxtAwards[i].text = "x" + item.quantity.ToString();

                ImgAwards[i].gameObject.AddComponent<ShowItemInfoLogic>().Init(item.id);
            }
            else
            {
                SetImgTxtAwards(i, false);
            }
        }

        // Earlier orders show Finish. The current order shows Get once value reaches keyValue, or
        // Goto before that. Later orders show Unfinished. For example, with current order 3, task
        // 2 shows Finish and task 4 shows Unfinished.
        if (task.taskOder < val)
        {
            ShowBtn(BtnFinish);
        }
        else if (task.taskOder == val)
        {
            if (value >= task.keyValue)
            {
                ShowBtn(BtnGet);
                UIEventListener.Get(BtnGet).onClick = delegate (GameObject a) { SeasonReawadTask(); };
            }
            else
            {
                BtnGotoBeColours();
                ShowBtn(BtnGoto);
                UIEventListener.Get(BtnGoto).onClick = delegate (GameObject a) { SeasonGotoTask(); };
            }
        }
        else
        {
            ShowBtn(BtnUnfinished);
        }
    }

    /// <summary>
    /// Claims the current season task. On success it shows the rewards and has the parent
    /// TaskMenuLogic2 rebuild the season list. On failure it pops the server message.
    /// </summary>
    void SeasonReawadTask()
    {
        BlackTaskManager.Instance.CompleteTask(delegate(RewardResult result)
        {
            if (result.Success)
            {
                UIManager.Instance.StartCoroutine(showRewardGo(result.Rewards, result.Equips)); 
                TaskMenuLogic2 taskMenu = this.GetComponentInParent<TaskMenuLogic2>();
                taskMenu.RefreshSeasonTask();
            }
            else
            {
                URExtensions.PopCommonMenu(UIManager.Instance, result.Message);
            }  
        });
    }

    /// <summary>
    /// Activity-task row. status.val is the progress count (named id here). Unlike the other
    /// overloads, this one hides whole slot parents, loads sprites directly, and sets buttons
    /// without ShowBtn.
    /// </summary>
    public void Init(RalbeTia.GameConfig.EventConfig1.OneTask config, DailyTaskStatus status, Transform parent)
    {
        _activityTaskStatus = status;

		int id = status.val;
        List<BagItem> loot = LootConfig.Instance.GetLootItem(config.reward);


		for (int i = 0; i < ImgAwards.Length; ++i) 
		{
            if (i < loot.Count)
            {
                OneItem item = ItemConfig.Instance.GetItemData(loot[i].id);

                Vector3 pos = ImgAwards[i].transform.parent.localPosition;
                // The slot parent is placed at y -4.2, keeping its x and z. A tail-icon reward
                // moves it to y 4.4 further down.
                ImgAwards[i].transform.parent.localPosition = new Vector3(pos.x, -4.2f, pos.z);
                ImgAwards[i].transform.parent.gameObject.SetActive(true);
                // Icon lookup falls back from item icon to tail icon to equip icon. The label
                // differs per kind: plain quantity, quantity as a day count, or a fixed equipment
                // label.
                ImgAwards[i].sprite2D = SparkSingleton<PreLoadManager>.Instance.GetItemIcon(item.ani);
                if (ImgAwards[i].sprite2D == null)
                {
                    ImgAwards[i].sprite2D = SparkSingleton<PreLoadManager>.Instance.GetTailIcon(item.ani);
                    if (ImgAwards[i].sprite2D == null)
                    {
                        ImgAwards[i].sprite2D = SparkSingleton<PreLoadManager>.Instance.GetEquipIcon(item.ani);
                        TxtAwards[i].text = "武道服";
                    }
                    else
                    {
                        TxtAwards[i].text = "腾云驾雾（" + loot[i].quantity.ToString() + "天）";
                        ImgAwards[i].transform.parent.localPosition = new Vector3(pos.x, 4.4f, pos.z);
                    }
                }
                else
                {
                    TxtAwards[i].text = loot[i].quantity.ToString();
                }
                ImgAwards[i].gameObject.AddComponent<ShowItemInfoLogic>().Init(item.itemId);
            }
            else
            {
                // Unused slots hide the slot's parent, so the slot's frame disappears along with
                // its icon and label.
                ImgAwards[i].transform.parent.gameObject.SetActive(false);
            }
        }

        TxtDesc.text = config.desc;
        TxtProgress.text = id + "/" + config.value;

        // BtnGet starts visible and BtnFinish hidden. BtnGoto and BtnUnfinished are not touched on
        // this path.
        BtnGet.SetActive(true);
        ProgressBar.gameObject.SetActive(true);
        ProgressBar.value = Mathf.Clamp((float)id / (float)config.value, 0, 1f);
        BtnFinish.gameObject.SetActive(false);

        // Three states: not reached → a grayed Get labelled as unfinished; reached and claimed →
        // Finish with the bar hidden; reached and unclaimed → a coloured Get labelled as claim and
        // wired to ActivityTaskBtnGetClicked.
        if (id < config.value || status.rewardGot)
        {
            BtnGet.gameObject.BeGray(false);
            if (id < config.value)
                BtnGet.transform.GetChild(0).GetComponent<UILabel>().text = "未完成";
            else
            {
                BtnGet.gameObject.SetActive(false);
                ProgressBar.gameObject.SetActive(false);
                BtnFinish.gameObject.SetActive(true);
            }
        }
        else
        {
            BtnGet.gameObject.BeColours();
            BtnGet.transform.GetChild(0).GetComponent<UILabel>().text = "领取";
            UIEventListener.Get(BtnGet.gameObject).onClick = ActivityTaskBtnGetClicked;
        }

        // Marks the button sprite dirty so the gray or colour change is redrawn.
        BtnGet.GetComponent<UI2DSprite>().SetDirty();
	}




    void SeasonGotoTask()
    {
		PopMenu("UltimateGame");
    }

    /// <summary>
    /// Shows or hides a reward slot's image and label together.
    /// </summary>
    void SetImgTxtAwards(int index, bool flag)
    {
        ImgAwards[index].gameObject.SetActive(flag);
        TxtAwards[index].gameObject.SetActive(flag);
    }


    /// <summary>
    /// Activates only the button passed in and deactivates the other three. A button that matches
    /// none of the four hides all of them.
    /// </summary>
    void ShowBtn(GameObject btn)
    {
        BtnGet.SetActive(btn == BtnGet);
        BtnGoto.SetActive(btn == BtnGoto);
        BtnFinish.SetActive(btn == BtnFinish);
        BtnUnfinished.SetActive(btn == BtnUnfinished);
    }
    /// <summary>
    /// Unity's Destroy takes effect at the end of the frame, so the destroyed children still count
    /// under parent until then.
    /// </summary>
    void DestroyChild(Transform parent)
    {
        foreach(Transform trans in parent)
        {
            Destroy(trans.gameObject);
        }
    }

    /// <summary>
    /// Navigation for a daily task, chosen by the config's type. Type 1 closes the parent menu.
    /// Types without a case, such as 2 and 4, take no action.
    /// </summary>
    void GotoTask()
    {
        OneDailyTaskConfig config = DailyTaskConfig.Instance.get(Task.task);
        // The config is looked up again from Task, so a missing entry just ends the click.
        if (config == null)
            return;

        switch(config.type)
        {
            case 1://"去领奖"
                this.GetComponentInParent<TaskMenuLogic2>().unpopMe();
                break;
            case 3://"去副本PVV"
                if(IsFunctionLocked(UnlockEventConfig.UnlockEventID.unlockBlackManMode))
				{
					URExtensions.PopCommonMenu(UIManager.Instance, "队伍等级提升后开放");
					return;
				}
                PopMenu("UltimateGame");
                break;
            case 5://"去天梯赛PVE"
                if (IsFunctionLocked(UnlockEventConfig.UnlockEventID.unlockLadderMode))
				{
                    URExtensions.PopCommonMenu(UIManager.Instance, "队伍等级提升后开放");
                    return;
				}
                PopMenu("SeasonTaskMenu");
                break;
            case 6://"去黄金赛PVE"
                if (IsFunctionLocked(UnlockEventConfig.UnlockEventID.unlockGoldMode))
				{
                    URExtensions.PopCommonMenu(UIManager.Instance, "队伍等级提升后开放");
                    return;
				}
                PopMenu("GoldCupSubMenu");
                break;
            case 7://"去装备界面"
                PopMenu("HeroMenu");
                break;
            case 8:
            case 9://"去排行榜"
                PopMenu("RankMenu");
                break;
        }
    }

    /// <summary>
    /// Opens a menu by name through UIManager and returns its GameObject.
    /// </summary>
    GameObject PopMenu(string name)
    {
        GameObject menu = UIManager.Instance.popMenu(name);
        return menu;
    }

    void BtnGotoBeGray()
    {
        BtnGoto.BeGray(false);
        BtnGoto.GetComponent<UI2DSprite>().depth++;
    }

    void BtnGotoBeColours()
    {
        BtnGoto.BeColours();
        BtnGoto.GetComponent<UI2DSprite>().depth++;
    }

    /// <summary>
    /// Claims a daily task through the REST client. On success it applies rewards and top-bar
    /// currencies to UserData, then marks Task as claimed.
    /// </summary>
    void GetReward()
    {
        StartCoroutine(SparkSingleton<URRestClient>.Instance.completeDailyTask(Task.id, delegate (RalbeTia.Models.RewardResult result)
        {
            if (result.Success)
            {
                UserDataExt.processSpecialItems(UserData.Instance, result.Rewards, result.Equips);
                UserDataExt.processUpperbarItems(UserData.Instance, result.Gold, result.Diamond, result.Energy, result.Stamia);
                Task.rewardGot = true;
                // Unfinished is reused as the completed marker: it is relabelled and shown in
                // place of Get.
                BtnUnfinished.SetActive(true);
                BtnUnfinished.transform.GetChild(0).GetComponent<UILabel>().text = "已完成";
                BtnGet.SetActive(false);

                if (OnRewardGot != null)
                    OnRewardGot(Task);

                // The change event follows OnRewardGot, so listeners see Task with rewardGot
                // already set.
                this.PostEvent(DailyTaskManager.EVT_DAILY_TASK_CHANGE, "OnDailyTaskChange");

                UIManager.Instance.StartCoroutine(showRewardGo(result.Rewards, result.Equips));
            }
            else
            {
                URExtensions.PopCommonMenu(UIManager.Instance, result.Message);
            }
        }));
    }

    /// <summary>
    /// Claims a growth task through the REST client. On success it applies rewards, advances
    /// UserData.growthTask by one, and invokes OnGrowTaskRewardGot.
    /// </summary>
    void GrowTaskReaward()
    {
        SparkSingleton<URRestClient>.Instance.StartCoroutine(SparkSingleton<URRestClient>.Instance.completeGrowthTask(delegate (RalbeTia.Models.RewardResult result){
            if (result.Success)
            {
                UserDataExt.processUpperbarItems(UserData.Instance, result.Gold, result.Diamond, result.Energy, result.Stamia);
                UserDataExt.processSpecialItems(UserData.Instance, result.Rewards, result.Equips);

                SparkSingleton<URRestClient>.Instance.StartCoroutine(showRewardGo(result.Rewards, result.Equips));

                UserData.Instance.growthTask++;
                OnGrowTaskRewardGot();
            }
            else
            {
                URExtensions.PopCommonMenu(UIManager.Instance, result.Message);
            }
        }));
    }

    /// <summary>
    /// Pops the trophies menu with the rewards, waits until EventWaiter reports it finished, and
    /// only then checks for a level-up popup. This keeps the two popups from overlapping.
    /// </summary>
    IEnumerator showRewardGo(List<BagItem> rewards, List<EquipData> equipdata)
    {
        TrophiesMenuLogic trophicsMenu = UIManager.Instance.popMenu<TrophiesMenuLogic>("PveTrophiesMenu");
        trophicsMenu.toSelectLevel = false;
        trophicsMenu.setTrophies(rewards, equipdata);

        yield return UIManager.Instance.StartCoroutine(EventWaiter.Wait(trophicsMenu));

        yield return UIManager.Instance.StartCoroutine(ExpManager.Instance.CheckAndPopLevelUpMenu(0));
    }

    /// <summary>
    /// Returns true when UnlockEventConfig reports the feature as not yet unlocked.
    /// </summary>
    bool IsFunctionLocked(UnlockEventConfig.UnlockEventID unlockId)
    {
        return ! UnlockEventConfig.Instance.IsUnlockNewFunction((int)unlockId);
    }

    /// <summary>
    /// Reports the stored activity status. On success it shows rewards, swaps Get for Finish, hides
    /// the bar, and calls OnRewardGot with null.
    /// </summary>
    void ActivityTaskBtnGetClicked(GameObject btn)
    {
        ActiveTaskManager.Instance.ReportTaskComplete( _activityTaskStatus, delegate ( RewardResult result )
        {
            if( result.Success )
            {
                UIManager.Instance.StartCoroutine( showRewardGo( result.Rewards, result.Equips ) );

                BtnGet.gameObject.SetActive( false );
                ProgressBar.gameObject.SetActive( false );
                BtnFinish.gameObject.SetActive( true );
                if(OnRewardGot != null)
                {
                    OnRewardGot( null );
                }
            }
            else
            {
                URExtensions.PopCommonMenu( UIManager.Instance, result.Message );
            }
        } );
    }



    /// <summary>
    /// Sizes the icon prefab's children: icon 125, background and board 150, and soul 70 offset to
    /// (-45, 45). It expects the prefab to contain children named icon, itemBg, itemBoard and
    /// itemSoul.
    /// </summary>
    void  SetIconSize(GameObject iconPre)
    {
        UI2DSprite sprite = iconPre.FindChild("icon").GetComponent<UI2DSprite>();
        sprite.width = sprite.height = 125;
        sprite = iconPre.FindChild("itemBg").GetComponent<UI2DSprite>();
        sprite.width = sprite.height = 150;
        sprite = iconPre.FindChild("itemBoard").GetComponent<UI2DSprite>();
        sprite.width = sprite.height = 150;
        sprite = iconPre.FindChild("itemSoul").GetComponent<UI2DSprite>();
        sprite.width = sprite.height = 70;
        sprite.transform.localPosition = new Vector3(-45, 45, 0);
    }
}
