/*
 * Runs one scene's page of the level map, where each level is numbered Scene * 10 + its button
 * position. onStart checks from the player's best level whether the whole page is cleared, then
 * lights the route segments. onSwitchStatus redraws every button for the normal or the hard track;
 * the hard track also totals stars to fill the treasure-box panel. OnClick records which button
 * was pressed and, in hard mode, blocks levels past the hard-mode progress. StartLoad passes the
 * scene and level up the hierarchy. OnClick reads the status that onSwitchStatus stored, so a
 * switch must come before clicks are gated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RalbeTia.GameConfig;
using RalbeTia.Models;
using UnityEngine;

public class LevelMap : MenuBase
{
    public delegate void LoadScene(int level);

    public int Scene;
    public UIShowStarBox starBox { get; set; }

    public int selectedLevel;
    public Sprite normalModeIcon;
    public Sprite propModeIcon;
    public Sprite limitModeIcon;

    public List<GameObject> levelButtons;
    public List<Transform> route;
    public Transform spark;

    private bool isFullPass;

    private int allLevelStarNum;

    private SelectLevelMenu.SwitchStatus switchStatus;

    public Animator boxAnim;
    #region MonoBehaviour Function

    public override void onStart()
    {
        base.onStart();
        // Global index of the last button on this page. For example, Scene 2 with 10 buttons gives
        // 29, so a best level of 30 or more means every level here is passed.
        var TotleLevelNum = Scene * 10 + levelButtons.Count -1;
        if(UserData.Instance.bestLevel > TotleLevelNum)
        {
            isFullPass = true;
        }
        // Uses isFullPass, so it must be set first.
        InitRoute();
    }

    /// <summary>
    /// 初始化路线
    /// </summary>
    private void InitRoute()
    {
        var currentLevel = UserData.Instance.bestLevel;
        // Position of the best level within its group of ten. For example, a best level of 23
        // gives 3, so segments 0, 1 and 2 are turned on. This method only turns segments on and
        // never turns them off.
        int i = currentLevel % 10;
        for (int r = 0; r < route.Count; r++)
        {
            if (isFullPass)
            {
                route[r].gameObject.SetActive(true);
            }
            else
            {
                if (r < i)
                {
                    route[r].gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Counts the completed task flags, giving 0 to 3 stars. A missing record counts as 0.
    /// </summary>
    private int GetStarNum(LevelData levelData)
    {
        int num = 0;
        if (levelData == null)
        {
            return 0;
        }
        if (levelData.task0) num++;
        if (levelData.task1) num++;
        if (levelData.task2) num++;
        return num;
    }

    /// <summary>
    /// Shows the first num children and hides the rest. If num is larger than the number of
    /// children, all of them are shown.
    /// </summary>
    private void InitStar(Transform starContain, int num)
    {
        for (int j = 0; j < starContain.childCount; j++)
        {
            if (j < num)
            {
                starContain.GetChild(j).gameObject.SetActive(true);
            }
            else
            {
                starContain.GetChild(j).gameObject.SetActive(false);
            }
        }
    }

    public void onSwitchStatus(SelectLevelMenu.SwitchStatus status)
    {
        switch (status)
        {
            case SelectLevelMenu.SwitchStatus.Normal:
                InitNormal(UserData.Instance.bestLevel);
                break;
            case SelectLevelMenu.SwitchStatus.Hard:
                InitHard();
                break;
            default:
                break;
        }
        // Stored after the redraw. Statuses other than Normal and Hard are stored without
        // redrawing anything.
        switchStatus = status;
    }

    private void InitNormal(int currentLevel)
    {
        spark.gameObject.SetActive(false);
        for (int j = 0; j < levelButtons.Count; j++)
        {
            UIButton button = levelButtons[j].GetComponent<UIButton>();
            int index = Scene * 10 + j;
            OneStageConfig stageConfig = StageConfig.Instance[index];
            // The first main-task value picks the icon: 0, 3 and 4 map to the normal, prop and
            // limit icons. Any other value leaves the button's sprite as it was.
            switch (stageConfig.mainTask[0])
            {
                case 0:
                    button.normalSprite2D = normalModeIcon;
                    break;
                case 3:
                    button.normalSprite2D = propModeIcon;
                    break;
                case 4:
                    button.normalSprite2D = limitModeIcon;
                    break;
                default:
                    break;
            }
            levelButtons[j].transform.Find("star").gameObject.SetActive(false);
            // Levels before the best level are coloured and clickable, and the best level itself
            // gets the spark. Later levels are grey and disabled.
            if (Scene * 10 + j < currentLevel)
            {
                button.gameObject.BeColours();
                button.isEnabled = true;
            }
            else if (Scene * 10 + j == currentLevel)
            {
                spark.gameObject.setParent(levelButtons[j].transform);
                // If the best level belongs to a scene the player has not unlocked, the button is
                // greyed and the spark hidden. isEnabled is not changed in that case.
                if (UserData.Instance.unlockedScene < (Scene * 10 +j) / 10)
                {
                    spark.gameObject.SetActive(false);
                    button.gameObject.BeGray(false);
                }
                else
                {
                    spark.gameObject.SetActive(true);
                    button.gameObject.BeGray(false);
                    button.isEnabled = true;
                }
            }
            else
            {
                button.gameObject.BeGray(false);
                button.isEnabled = false;
            }
        }
        // The star box is only used on the hard track.
        starBox.cachedGameObject.SetActive(false);
    }
    private void InitHard()
    {
        // Reset before the loop adds up the stars, because InitTreasureBox reads this total.
        allLevelStarNum = 0;
        spark.gameObject.SetActive(false);
        for (int j = 0; j < levelButtons.Count; j++)
        {
            int index = Scene * 10 + j;
            LevelData levelData = UserData.Instance.GetLevelData(index);
            OneStageConfig stageConfig = StageConfig.Instance[index];
            Transform starContain = levelButtons[j].transform.Find("star");
            starContain.gameObject.SetActive(true);
            int num = GetStarNum(levelData);
            InitStar(starContain, num);
            allLevelStarNum += num;
            UIButton button = levelButtons[j].GetComponent<UIButton>();
            switch (stageConfig.hardMode[0])
            {
                case 0:
                    button.normalSprite2D = normalModeIcon;
                    break;
                case 3:
                    button.normalSprite2D = propModeIcon;
                    break;
                case 4:
                    button.normalSprite2D = limitModeIcon;
                    break;
                default:
                    break;
            }
            // Hard-mode progress comes from starBestLevel, not bestLevel.
            if (Scene * 10 + j < UserData.Instance.starBestLevel)
            {
                button.gameObject.BeColours();
                button.isEnabled = true;
            }
            else if (Scene * 10 + j == UserData.Instance.starBestLevel)
            {
                button.gameObject.BeGray(false);
                button.isEnabled = true;
                spark.gameObject.setParent(levelButtons[j].transform);
                spark.gameObject.SetActive(true);
            }
            else
            {
                button.gameObject.BeGray(false);
                button.isEnabled = false;
            }
        }
        // Must run after the loop so that allLevelStarNum is complete.
        InitTreasureBox();
    }

    private void InitTreasureBox()
    {
        var boxStatus = new List<UIShowStarBox.BoxStatus>();
        starBox.cachedGameObject.SetActive(true);
        // There are three boxes, needing 10, 20 and 30 stars. A box already opened stays opened
        // whatever the count. For example, 24 stars with no box opened gives canOpen, canOpen and
        // closed.
        for (int i = 0; i < 3; i++)
        {
            if (UserData.Instance.IsTreasureBoxOpened(Scene, i))
            {
                boxStatus.Add(UIShowStarBox.BoxStatus.opened);
            }
            else if (allLevelStarNum >= (i + 1) * 10)
            {
                boxStatus.Add(UIShowStarBox.BoxStatus.canOpen);
            }
            else
            {
                boxStatus.Add(UIShowStarBox.BoxStatus.closed);
            }
        }
        starBox.SetValues(allLevelStarNum, 30, Scene, boxStatus);
    }

    public override void OnClick(GameObject btn)
    {
        if (!OnClickEnable)
            return;
        base.OnClick(btn);
        // The button's position in the list, or -1 if the button is not in it.
        selectedLevel = levelButtons.IndexOf(btn);
        if (switchStatus == SelectLevelMenu.SwitchStatus.Hard)
        {
            // In hard mode, levels past starBestLevel show a prompt to finish the previous level
            // first, and the click goes no further.
            if (Scene * 10 + selectedLevel > UserData.Instance.starBestLevel)
            {
                URExtensions.PopCommonMenu(SparkSingleton<UIManager>.Instance, "请先完成前一关卡", null);
                return;
            }
        }
    }
    #endregion

    public void StartLoad(int levelIndex)
    {
        StartCoroutine(startLoadScene(levelIndex));
    }

    private IEnumerator startLoadScene(int levelIndex)
    {
        // Sends the scene and the level position as a two-element int array to any LoadScene
        // method on this object or its ancestors.
        SendMessageUpwards("LoadScene", new int[] { Scene, levelIndex });
        yield break;
    }
}
