/*
 * Fills a level's info popup from stage config: a 1-based "scene-level" title, the first main
 * task's description, the hp cost and the reward slots from the loot table. Its buttons close the
 * popup, start the level through the LevelMap.LoadScene delegate, or open LevelTaskMenu with the
 * same scene, level and delegate.
 */
using System.Collections.Generic;
using RalbeTia.GameConfig;
using UnityEngine;
using RalbeTia.Models;

public class LevelInfoMenu : URMenuBase
{
    public int Scene;
    public int LevelIndex;
    public UILabel title;
    public UILabel levelDes;
    public UILabel costHp;

    public LevelMap.LoadScene onStartBtnClick;
    public List<UIShowRewardItem> rewardItems;


    public override void onStart()
    {
        // Shows 1-based numbers: for example, Scene 0 and LevelIndex 4 show "1-5".
        title.text = (Scene + 1).ToString() + "-" + (LevelIndex + 1).ToString();
        var levelIndex = Scene * 10 + LevelIndex;
        // The global level index is Scene * 10 + LevelIndex.
        var levelConfig = StageConfig.Instance[levelIndex];
        var taskIndex = levelConfig.mainTask[0].ToString();
        var levelText = Quest4stage.Instance[taskIndex].description;
        levelDes.text = levelText;
        InitRewardItem(levelConfig.mainTask[3]);
        // Shows the hp cost as a positive number: for example, an hp of -5 shows "X5".
        costHp.text = "X" + Mathf.Abs(levelConfig.hp).ToString();
    }
    /// <summary>
    /// Fills one slot for each loot item and hides the unused slots. For example, 5 slots and 3
    /// items hide slots 3 and 4. There must be at least as many slots as loot items.
    /// </summary>
    private void InitRewardItem(int lootId)
    {
        var lootConfig = LootConfig.Instance[lootId.ToString()];
        for (int i = 0; i < lootConfig.item.Count; i++)
		{
            rewardItems[i].ShowRewardItem(lootConfig.item[i], lootConfig.quantity[i]);
		}
        var popItemCount = rewardItems.Count - lootConfig.item.Count;
        if (popItemCount > 0)
        {
            for (int i = rewardItems.Count - popItemCount; i < rewardItems.Count; i++)
            {
                rewardItems[i].gameObject.SetActive(false);
            }
        }
    }



    public override void OnClick(GameObject btn)
    {
        if (!OnClickEnable)
            return;
        base.OnClick(btn);
        switch (btn.name)
        {
            case "btnClose" :
            case "mask":
                unpopMe();
                break;
            case "btnStart":
                if (onStartBtnClick != null)
                {
                    // Passes the level's position within the scene, not the global index.
                    onStartBtnClick(LevelIndex);
                }
                unpopMe();
                break;
            case "btnTask":
                PopLevelTaskMenu();
                break;
            default:
                break;
        }
    }
    private void PopLevelTaskMenu()
    {
        var menu = SparkSingleton<UIManager>.Instance.popMenu<LevelTaskMenu>("LevelTaskMenu", true);
        menu.Scene = Scene;
        menu.LevelIndex = LevelIndex;
        // Hands the start delegate to the task menu, then closes this popup.
        menu.onStartBtnClick = onStartBtnClick;
        unpopMe();
    }
}
