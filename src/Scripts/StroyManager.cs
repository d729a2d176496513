/*
 * Decides whether to play story dialogs before and after a PVE level and tracks which stories have
 * been shown. ShowStoryOnBegin and ShowStoryOnFinish pick a story id from the level config by mode
 * and progress, then run ShowStoryDialog, which pops StoryMenu and waits for it. Shown ids live in
 * LocalStoryConfig and are saved when a story is stopped or when the first-open mark is set.
 * currentId marks the story in progress so the same story cannot start twice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Spark;
using UnityEngine;
using URunFramework;
using URunFramework.UI.MsgBox;
using RalbeTia.GameConfig;
using RalbeTia.Models;
using System.Linq;

public class StoryManager : SparkSingleton<StoryManager>
{

    public enum StoryId
    {
        TeachLevel = 0,//特殊剧情，教学
        ID1 = 1,
        ID2 = 2,
        ID3 = 3,
        ID4 = 4,
        ID5 = 5,
        ID6 = 6,
        ID7 = 7,
        ID8 = 8,
        ID9 = 9,
        ID10 = 10,
        ID11 = 11,
        ID12 = 12,
        ID13 = 13,
        ID14 = 14,
        ID16 = 16,
        FirstOpenGame = 999,
    }

    private StoryMenu storyMenu;
    /// <summary>
    /// Stays 0 while no story runs and is set only for the length of one dialog.
    /// </summary>
    private int currentId = 0;

    public IEnumerator ShowStoryOnBegin(Action showFinish)
    {
        var pveConfig = SparkSingleton<PVELevelConfig>.Instance;
        var level = pveConfig.level;
        if (RalbeTia.GameConfig.UserConfig.Instance.IsNormalMode)
        {
            //判断普通模式的主线剧情是否可以播放
            if (pveConfig.MainTaskStory )
            {
                // Main stories play only while the player's best level has not gone past this
                // level.
                if (RalbeTia.Models.UserData.Instance.bestLevel <= level)
                {
                    // When no branch plays a story, this coroutine ends without invoking
                    // showFinish.
                    yield return StartCoroutine(ShowStoryDialog(pveConfig.MainStroyIdStart, showFinish));
                }
           
            }
        }
        else if (RalbeTia.GameConfig.UserConfig.Instance.IsOnlyHardMode)
        {
            if (pveConfig.StarTaskStory)
            {
                yield return StartCoroutine(ShowStoryDialog(pveConfig.StarStroyIdStart, showFinish));
            }

        }
    }
    public IEnumerator ShowStoryOnFinish(bool isVictroy, Action showFinish)
    {
        var pveConfig = SparkSingleton<PVELevelConfig>.instance;
        var level = pveConfig.level;
        if (RalbeTia.GameConfig.UserConfig.Instance.IsNormalMode)
        {
            //判断普通模式的主线剧情是否可以播放
            if (pveConfig.MainTaskStory )
            {
                if (RalbeTia.Models.UserData.Instance.bestLevel <= level)
                {
                    // Waits one second before the end story, which differs for victory and defeat.
                    yield return new WaitForSeconds(1);
                    if(isVictroy)
                        yield return StartCoroutine(ShowStoryDialog(pveConfig.MainStroyIdEnd, showFinish));
                    else
                        yield return StartCoroutine(ShowStoryDialog(pveConfig.MainStoryIdEndLose, showFinish));
                }
                
            }
        }
        else if (RalbeTia.GameConfig.UserConfig.Instance.IsOnlyHardMode)
        {
            if (pveConfig.StarTaskStory)
            {
                yield return new WaitForSeconds(1);
                yield return StartCoroutine(ShowStoryDialog(pveConfig.StarStroyIdEnd, showFinish));
            }
        }
    }

    //播放剧情
    public IEnumerator ShowStoryDialog(int storyId, Action showFinish = null, bool canRepeat = false)
    {
        //在0关卡(引导关卡)播放的剧情
        if (storyId == (int)StoryId.TeachLevel || currentId == storyId || (!canRepeat &&  RalbeTia.GameConfig.LocalStoryConfig.Instance.IsShowed(storyId)))
        {
            // Teach level id 0, the story already running, or one already shown (unless canRepeat
            // is set) finish at once but still call showFinish.
            if (showFinish != null) showFinish();
            yield break;
        }
        if (!RalbeTia.GameConfig.StoryConfig.Instance.ContainsKey(storyId.ToString()))
        {
            // Ids missing from StoryConfig also finish at once.
            if (showFinish != null) showFinish();
            yield break;
        }
         
        storyMenu = UIManager.Instance.popMenu<StoryMenu>("StoryMenu");
        // showFinish is handed to the menu here instead of being called directly.
        storyMenu.BeginStory(storyId, showFinish);
        currentId = storyId;
        // Waits until EventWaiter reports the menu done, then clears currentId.
        yield return StartCoroutine(EventWaiter.Wait(storyMenu));
        currentId = 0;
    }

    public bool IsStoryShowed(int storyId)
    {
        List<int> storyIds = RalbeTia.GameConfig.LocalStoryConfig.Instance.StoryIds;
        
        // Reads the saved id list directly, unlike ShowStoryDialog, which asks IsShowed.
        if (storyIds.Contains(storyId))
            return true;

        return false;
    }

    //停止播放
    public void StopShowStory()
    {
        if (storyMenu != null)
        {
            // Stopping early resets timeScale to 1, records the running story as shown and saves
            // the list.
            storyMenu.unpopMe();
            Time.timeScale = 1;
            RalbeTia.GameConfig.LocalStoryConfig.Instance.StoryIds.Add(currentId);
            RalbeTia.GameConfig.LocalStoryConfig.Instance.LocalSave();
        }
    }

    //游戏第一次打开时的动画
    public bool IsFirstOpenGame()
    {
        // 999 equals StoryId.FirstOpenGame; the game counts as first-opened while that id is not
        // recorded.
        int winFirstDrama = 999;
        return !RalbeTia.GameConfig.LocalStoryConfig.Instance.IsShowed(winFirstDrama);
    }

    public void SaveFirstOpenGame()
    {
        int winFirstDrama = 999;
        List<int> storyIds = RalbeTia.GameConfig.LocalStoryConfig.Instance.StoryIds;
        // Adds the id only once and saves only when the list changes.
        if (!storyIds.Contains(winFirstDrama))
        {
            storyIds.Add(winFirstDrama);
            RalbeTia.GameConfig.LocalStoryConfig.Instance.LocalSave();
        }
    }
}
