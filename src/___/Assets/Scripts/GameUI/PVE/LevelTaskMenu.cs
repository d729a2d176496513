/*
 * Popup listing the three star tasks of one level. onStart builds the level key from Scene and
 * LevelIndex, looks up the player's completion record and the stage config, and fills three panels
 * from them. The buttons close the menu, start the level through onStartBtnClick, or hand Scene,
 * LevelIndex and the same callback on to LevelInfoMenu before closing.
 */
using System.Collections.Generic;
using Spark;
using RalbeTia.GameConfig;

public class LevelTaskMenu : URMenuBase {


    public int Scene;

    public int LevelIndex;

    public LevelMap.LoadScene onStartBtnClick;


    public UnityEngine.Transform task1;
    public UnityEngine.Transform task2;
    public UnityEngine.Transform task3;

    public override void onStart()
    {
        // The key combines the two fields as Scene * 10 + LevelIndex, e.g. Scene 2 and LevelIndex
        // 3 give 23, which is used both for the user's level records and for StageConfig.
        int levelIndex = Scene * 10 + LevelIndex;
        RalbeTia.Models.LevelData data = GetLevelData(levelIndex);
        // A level with no saved record is shown with all three tasks incomplete.
        if (data == null)
        {
            data = new RalbeTia.Models.LevelData();
            data.task0 = false;
            data.task1 = false;
            data.task2 = false;
        }

        var config = RalbeTia.GameConfig.StageConfig.Instance[levelIndex];

        InitOneTaskInfo(task1, config.task0, data.task0);
        InitOneTaskInfo(task2, config.task1, data.task1);
        InitOneTaskInfo(task3, config.task2, data.task2);
    }

    /// <summary>
    /// Linear search that returns the first record whose level matches the key, or null.
    /// </summary>
    RalbeTia.Models.LevelData GetLevelData(int level)
    {
        List<RalbeTia.Models.LevelData> datas = RalbeTia.Models.UserData.Instance.Levels;
        for (int i = 0; i < datas.Count; ++i)
        {
            if (datas[i].level == level) { return datas[i]; }
        }
        return null;

    }

    /// <summary>
    /// Reads taskInfo as [0] condition type, [2] condition value and [3] loot id for the reward;
    /// index 1 is not used here. Any exception inside, such as a missing child or config key, is
    /// swallowed by the empty catch, leaving the panel partly filled.
    /// </summary>
    void InitOneTaskInfo(UnityEngine.Transform uiPanel, List<int> taskInfo, bool isComplete)
    {
        int conditionType = taskInfo[0];
        int conditionValue = taskInfo[2];
        int rewardType = taskInfo[3];
        try
        {
            string taskDes = GetTaskDes(conditionType,conditionValue);
            uiPanel.Find("itemIntroduce").GetComponent<UILabel>().text = taskDes;
            uiPanel.Find("taskValue").GetComponent<UILabel>().text = conditionValue.ToString();

            var quest4Config = RalbeTia.GameConfig.Quest4stage.Instance[conditionType.ToString()];

            uiPanel.Find("itemImg").GetComponent<UI2DSprite>().sprite2D = SparkSingleton<PreLoadManager>.Instance.GetTaskIcon(quest4Config.ani);

            // A completed task shows the finish icon and a filled star and hides the reward; an
            // incomplete one shows the empty star and the reward.
            if (isComplete)
            {
                uiPanel.Find("finishIcon").gameObject.SetActive(true);
                uiPanel.Find("reward").gameObject.SetActive(false);
                uiPanel.Find("star/star").gameObject.SetActive(true);
                uiPanel.Find("star/starBg").gameObject.SetActive(false);
            }
            else
            {
                uiPanel.Find("finishIcon").gameObject.SetActive(false);
                uiPanel.Find("star/star").gameObject.SetActive(false);
                uiPanel.Find("star/starBg").gameObject.SetActive(true);
                UnityEngine.Transform uiReward = uiPanel.Find("reward");
                uiReward.gameObject.SetActive(true);

                var lootConfig = RalbeTia.GameConfig.LootConfig.Instance[rewardType.ToString()];
                
                // Only the first item and quantity of the loot entry are shown.
                int itemId = lootConfig.item[0];
                int itemNum = lootConfig.quantity[0];
                uiReward.GetComponent<UIShowRewardItem>().ShowRewardItem(itemId, itemNum);
            }
        }
        catch
        { }

    }

    string GetTaskDes(int conditionType,int conditionValue)
    {
        // The description is used as a format string, with the condition value substituted for
        // {0}.
        string temp = RalbeTia.GameConfig.Quest4stage.Instance[conditionType.ToString()].description;
        return string.Format(temp, conditionValue);
    }

    public override void OnClick(UnityEngine.GameObject btn)
    {
        // Clicks are ignored entirely, including the base handling, while OnClickEnable is false.
        if (!OnClickEnable)
        {
            return;
        }
        base.OnClick(btn);
        switch (btn.name)
        {
            case "btnClose":
            case "mask":
                this.unpopMe();
                break;
            case "btnStart":
                if (onStartBtnClick != null) {
                    // The callback receives only LevelIndex, not Scene.
                    onStartBtnClick(this.LevelIndex);
                }
                this.unpopMe();
                break;
            case "btnLevelInfo":
                this.PopLevelInfoMenu();
                break;
            default:
                break;
        }
    }

    void PopLevelInfoMenu() {
        // Copies this menu's level fields and start callback to the info menu, then closes this
        // one.
        LevelInfoMenu menu = UIManager.Instance.popMenu<LevelInfoMenu>("LevelInfoMenu", true);
        menu.Scene = this.Scene;
        menu.LevelIndex = this.LevelIndex;
        menu.onStartBtnClick = this.onStartBtnClick;
        this.unpopMe();
    }

}
