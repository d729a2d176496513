/*
 * Drives a three-tab task menu in which tab 0 lists growth tasks, tab 1 daily tasks and tab 2
 * season tasks, all drawn into one shared grid. A tab click, or InitTask (which clears _currentTab
 * so the click is never ignored), swaps the tab visuals and label colors, hides the tips, then
 * rebuilds the grid. The rebuild reuses existing grid children by position, clones the item prefab
 * only when there are too few, and deactivates the leftovers. Reward callbacks and the public
 * Refresh methods all re-enter through InitTask, so a tab is always rebuilt from scratch.
 * menuState is 1 while the growth tab is shown and 0 otherwise.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using URProto;
using URProtoData;
using RalbeTia.Models;
using RalbeTia.GameConfig;

public class TaskMenuLogic2 : URMenuBase
{
    /// <summary>
    /// Tip objects under one shared parent; ShowTip toggles that parent and activates at most the
    /// one at the requested index.
    /// </summary>
    public List<GameObject> Tips;
    public List<GameObject> BtnTabs;                                     // 周活动成长任务页签集合
    public UI2DSprite[] TabBgs;                                          // 页签BG数组
    public UI2DSprite[] TabSelects;                                      // 页签选中图片数组
    public UIScrollView ScrollView;                                      // 页签对应面板
    public UIGrid Grid;                                                  // 任务列表
    public TaskMenuItemLogic TaskMenuItemPref;                           // 任务条目
    public GameObject TipAllTaskComplete;                                // 提示：所有任务完成
    /// <summary>
    /// Local x of a tab's first child label when the tab is unselected; PosXSelect is used for the
    /// selected tab.
    /// </summary>
    public float PosXUnSelect;
    public float PosXSelect;

    private List<GrowthTaskManager2.GrowthTaskInfo> _growthTaskInfos;
    /// <summary>
    /// Tab button currently drawn as selected; null makes the next OnTabClicked rebuild even when
    /// the same button is passed.
    /// </summary>
    private GameObject _currentTab = null;
    /// <summary>
    /// Previous tab index, read by UpdateTabText before OnTabClicked overwrites it so that tab's
    /// label colors can be restored; -1 means no tab yet.
    /// </summary>
    private int _currentTabIndex = -1;

    private List<DailyTaskStatus> _dailyTaskStatusList = new List<DailyTaskStatus>();   // 每日任务
    /// <summary>
    /// Returned by getMenuState whatever param is; set to 1 for the growth tab and 0 for the other
    /// two.
    /// </summary>
    private int menuState=0;
    public override int getMenuState(int param)
    {
       return menuState;
    }
    public override void onStart()                                   // 周活动成长任务按钮
    {
        base.onStart();

        // Listeners are added with +=, so onStart must run once per instance or each click would
        // call OnTabClicked more than once.
        foreach (var btn in BtnTabs)
        {
            UIEventListener.Get(btn).onClick += OnTabClicked;
        }

        InitTask(0);
    }

    /// <summary>
    /// Re-entering the menu redraws the tab last shown; skipped before onStart has selected any
    /// tab.
    /// </summary>
    void OnEnable()
    {
        if (_currentTab != null)
        {
            InitTask(BtnTabs.IndexOf(_currentTab));
        }
    }

    private void InitTask(int tabIndex = 0)
    {
        if (TipAllTaskComplete != null)
        {
            TipAllTaskComplete.SetActive(false);
        }
        // Clearing _currentTab defeats the same-tab early return in OnTabClicked, so the chosen
        // tab is redrawn even when it is already selected.
        _currentTab = null;
        OnTabClicked(BtnTabs[tabIndex]);
    }

    public void OnTabClicked(GameObject btn)
    {
        if (_currentTab == btn)
        {
            return;
        }
        // Hide every tip first; the daily and season lists turn their own tip back on, while the
        // growth list leaves them hidden.
        ShowTip(-1);
        int index = BtnTabs.IndexOf(btn);
        UpdateTabStatus(btn);
        // Must run before _currentTabIndex is updated, because it uses the old value to reset the
        // previous label.
        UpdateTabText(index);
        _currentTabIndex = index;
        switch (index)
        {
            case 0:
                Grid.sorting = UIGrid.Sorting.None; // 成长任务
                ShowGrowthTaskItems();
        menuState=1;
                break;
            case 1:
                Grid.sorting = UIGrid.Sorting.None; // 每日任务
                ShowDailyTaskItems();
        menuState=0;
                break;
            case 2:
                // Season items are named so that alphabetic sorting puts pending tasks, named with
                // digits, ahead of completed ones, named with an "A" prefix.
                Grid.sorting = UIGrid.Sorting.Alphabetic; // 周任务
                ShowSeasonTask();
        menuState=0;
                break;
        }
        SparkSingleton<GuideManager2>.Instance.CheckUnfinishedGuide();
    }

    // 更新选项卡状态
    private void UpdateTabStatus(GameObject CurrentTab)
    {
        if (_currentTab == CurrentTab)
        {
            return;
        }
        // CurrentTab must be an entry of BtnTabs, and TabBgs and TabSelects must follow the same
        // order as BtnTabs.
        int Index = BtnTabs.IndexOf(CurrentTab);
        TabBgs[Index].gameObject.SetActive(false);
        TabSelects[Index].gameObject.SetActive(true);
        // The first child of each tab button is its label; moving it to PosXSelect is part of the
        // selected look.
        Transform TransSelectLableBg = CurrentTab.transform.GetChild(0); // 选中的文本
        TransSelectLableBg.localPosition = new Vector3(PosXSelect, TransSelectLableBg.localPosition.y, TransSelectLableBg.localPosition.z); // 移动当前选中文本
        if (_currentTab != null)
        {
            int _index = BtnTabs.IndexOf(_currentTab);
            TabBgs[_index].gameObject.SetActive(true);
            TabSelects[_index].gameObject.SetActive(false);
            Transform TransLabel = _currentTab.transform.GetChild(0);
            TransLabel.localPosition = new Vector3(PosXUnSelect, TransLabel.localPosition.y, TransLabel.localPosition.z);
        }
        _currentTab = CurrentTab;
    }

    // 显示每日任务
    private void ShowDailyTaskItems()
    {
        // GetRankedTask supplies the order; Grid sorting is None for this tab, so items appear in
        // list order.
        _dailyTaskStatusList = SparkSingleton<DailyTaskManager>.Instance.GetRankedTask();
        if (_dailyTaskStatusList == null || _dailyTaskStatusList.Count == 0)
        {
            // 清空表格
            ResetChildStatus(0, Grid.transform);
            // 显示所有任务完成提示
            ShowTipAllTaskComplete();
            return;
        }

        TipAllTaskComplete.SetActive(false);
        ShowTip(0);
        GameObject item = null;
        int itemIndex = 0;
        // itemIndex counts only tasks that have a config, so skipped tasks leave no gaps among the
        // reused grid children.
        for (int i = 0, max = _dailyTaskStatusList.Count; i < max; i++)
        {
            var taskConfig = DailyTaskConfig.Instance.get(_dailyTaskStatusList[i].task);
            if (taskConfig == null)
            {
                continue;
            }
            item = InitTaskItem(Grid.transform, itemIndex);
            var itemLogic = item.GetComponent<TaskMenuItemLogic>();
            itemLogic.Init(_dailyTaskStatusList[i]);

            // Claiming a reward rebuilds the whole daily tab through InitTask(1).
            itemLogic.OnRewardGot = OnDailyTaskRewardGot;

            // Pads i to two digits, for example 3 becomes "03" and 12 stays "12"; i is the list
            // position, not itemIndex.
            item.name = i < 10 ? "0" + i.ToString() : i.ToString();
            itemIndex++;
        }

        // Hides children past the last filled slot, which are left over from a longer previous
        // list.
        ResetChildStatus(itemIndex, Grid.transform);
        ScrollView.ResetPosition();
        // Asks the grid to lay out the reactivated children on its next update.
        Grid.repositionNow = true;
    }

    private void OnDailyTaskRewardGot(DailyTaskStatus task)
    {
        RefreshDailyTask();
    }

    // 显示成长任务
    private void ShowGrowthTaskItems()
    {
        _growthTaskInfos = SparkSingleton<GrowthTaskManager2>.Instance.GetGrowthTaskInfos(null, -1);
        if (_growthTaskInfos == null || _growthTaskInfos.Count == 0)
        {
            // 清空表格
            ResetChildStatus(0, Grid.transform);
            // 显示所有任务完成提示
            ShowTipAllTaskComplete();
            return;
        }

        TipAllTaskComplete.SetActive(false);
        GameObject item = null;
        int itemIndex = 0;
        for (int i = 0; i < _growthTaskInfos.Count; i++)
        {
            item = InitTaskItem(Grid.transform, itemIndex);
            var itemLogic = item.GetComponent<TaskMenuItemLogic>();
            // The loop position is passed to the item along with the info.
            itemLogic.Init(_growthTaskInfos[i], i);

            itemLogic.OnGrowTaskRewardGot = OnGrowTaskGetReward;

            // Items are named by series; with sorting set to None the name does not affect their
            // order.
            item.name = _growthTaskInfos[i].series.ToString();
            itemIndex++;
        }

        ResetChildStatus(itemIndex, Grid.transform);
        ScrollView.ResetPosition();
        Grid.repositionNow = true;
    }

    private void OnGrowTaskGetReward()
    {
        InitTask(0);
    }

    // 显示赛季任务
    private void ShowSeasonTask()
    {
        var gridTransform = Grid.transform;
        // Tasks whose taskOder is below rankTask.order count as done; once order reaches the
        // config count, the list is replaced by the all-complete tip.
        var ordrt = UserData.Instance.rankTask.order;
        var maxOrdert = BlackTaskConfig.Instance.Count;
        if (ordrt >= maxOrdert)
        {
            ResetChildStatus(0, gridTransform);
            ShowTipAllTaskComplete();
            return;
        }

        TipAllTaskComplete.SetActive(false);
        ShowTip(1);
        GameObject item = null;
        // Every config entry gets an item here, so the child index always equals i.
        var list = BlackTaskConfig.Instance.getAllTasks();
        for (int i = 0; i < list.Count; i++)
        {
            item = InitTaskItem(gridTransform, i);
            TaskMenuItemLogic itemLogic = item.GetComponent<TaskMenuItemLogic>();
            itemLogic.Init(list[i]);
            // Example: with order 5, task 3 is named "A3" and task 7 "07"; digits sort before
            // letters, so pending tasks come first.
            if (list[i].taskOder < UserData.Instance.rankTask.order)        // 已完成
            {
                item.name = "A" + list[i].taskOder.ToString();
            }
            else
            {
                item.name = list[i].taskOder < 10 ? "0" + list[i].taskOder.ToString() : list[i].taskOder.ToString();
            }
        }
        ResetChildStatus(list.Count, gridTransform);
        ScrollView.ResetPosition();
        Grid.repositionNow = true;
    }

    // 更新
    public void RefreshGrowthTask(GrowthTaskCompleteResult result, int index)
    {
        // Rebuilds the growth tab from scratch through InitTask(0).
        InitTask(0);
    }

    public void RefreshDailyTask()
    {
        InitTask(1);
    }

    public void RefreshSeasonTask()
    {
        InitTask(2);
    }

    // 初始化生成条目
    private GameObject InitTaskItem(Transform GridTran, int index)
    {
        // Reuses the grid child at index when one exists, otherwise clones the prefab under the
        // grid; callers request 0, 1, 2 in order, so each new clone lands at the requested
        // position.
        GameObject itemTran = null;
        if (index < GridTran.childCount)
        {
            itemTran = GridTran.GetChild(index).gameObject;
        }
        else
        {
            itemTran = TaskMenuItemPref.gameObject.Clone();
            itemTran.setParent(GridTran, 1f);
        }
        // A reused child may have been deactivated earlier by ResetChildStatus.
        if (!itemTran.activeInHierarchy)
        {
            itemTran.SetActive(true);
        }
        return itemTran;
    }

    // 重置渲染
    private void ResetChildStatus(int index, Transform GridTran)
    {
        // index is the number of slots in use; for example, with 8 children and index 5, children
        // 5 to 7 are hidden, and index 0 hides them all.
        if (index < GridTran.childCount)
        {
            for (int i = index; i < GridTran.childCount; i++)
            {
                GridTran.GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    // 显示所有任务完成提示
    private void ShowTipAllTaskComplete()
    {
        if (TipAllTaskComplete != null && !TipAllTaskComplete.activeInHierarchy)
        {
            TipAllTaskComplete.SetActive(true);
        }
    }

    private void UpdateCompleteTask()
    {

    }

    /// <summary>
    /// A negative index hides the shared parent; otherwise the parent is shown and only
    /// Tips[tipIndex] is active, so an index past the end leaves every tip hidden.
    /// </summary>
    private void ShowTip(int tipIndex)  // 小于0取消所有提示
    {
        if (tipIndex < 0)
        {
            Tips[0].transform.parent.gameObject.SetActive(false);
            return;
        }
        Tips[0].transform.parent.gameObject.SetActive(true);

        for (int i = 0; i < Tips.Count; i++)
        {
            if (i == tipIndex)
            {
                Tips[i].SetActive(true);
            }
            else
            {
                Tips[i].SetActive(false);
            }
        }
    }

    // 修改文字颜色
    void UpdateTabText(int tabIndex)
    {
        UILabel label = null;
        // The range check skips the first call, when _currentTabIndex is still -1, and expects
        // exactly three tabs.
        if (_currentTabIndex >= 0 && _currentTabIndex <= 2)
        {
            label = BtnTabs[_currentTabIndex].transform.GetChild(0).GetComponent<UILabel>();
            label.color = Color.white;
            label.effectColor = new Color(39f / 255f, 15f / 255f, 0f / 255f);
        }
        // The newly selected tab's label gets the selected text and outline colors.
        label = BtnTabs[tabIndex].transform.GetChild(0).GetComponent<UILabel>();
        label.color = new Color(92f / 255f, 26f / 255f, 22f / 255f);
        label.effectColor = new Color(242f / 255f, 218f / 255f, 218 / 255f);
    }
}
