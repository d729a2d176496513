/*
 * End-of-stage panel for a level's three star tasks. setValues fills each task row from the stage
 * and quest configs and lights a star at once for every status of -1. It also records the task
 * results in UserData. onStart then runs show, which stamps a win or lose mark for each status of
 * 1 or 0 and lights a further star for each 1. Stars are lit in order through the shared starCount
 * index. After five seconds, or on any click, moveNext opens the trophies menu and then returns to
 * level selection, at most once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RalbeTia.GameConfig;
using RalbeTia.Models;

public class StarTaskFinishMenu : MenuBase
{
    public GameObject[] Stars;
    public GameObject[] StarsEffect;
    public GameObject[] TaskInfos;
    /// <summary>
    /// Per-task status from the level result. -1 lights a star at once and counts as done, 0 gets
    /// the lose mark, and 1 gets the win mark and a new star.
    /// </summary>
    public List<int> TaskCompleteStatus;
	/// <summary>
	/// Index of the next star to light; sparkStar and the StarsEffect lookup both use it.
	/// </summary>
	int starCount;
	LevelCompleteResult result;
	int PVELevel;

    public void setValues(LevelCompleteResult result, int level)
    {
		this.result = result;
		this.PVELevel = level;
		TaskCompleteStatus = result.TaskCompleteStatus;
		OneStageConfig config = StageConfig.Instance[level];
		// Element 0 of each task entry is the quest ID, and element 2 is the target count filled
		// into the description.
		List<int> tasks = new List<int>{config.task0[0],config.task1[0],config.task2[0]};
		List<int> counts = new List<int>{config.task0[2],config.task1[2],config.task2[2]};
        for (var taskIndex = 0; taskIndex < TaskInfos.Length; taskIndex++)
        {
            var taskInfo = TaskInfos[taskIndex];

            var task = Quest4stage.Instance[tasks[taskIndex].ToString()];
            
            taskInfo.FindChild("img").GetComponent<UI2DSprite>().sprite2D = PreLoadManager.Instance.GetTaskIcon(task.ani);
            taskInfo.FindChild("label").GetComponent<UILabel>().text = string.Format(task.description, counts[taskIndex]);
            // A -1 row lights its star now and only hides its lose mark. Other rows start with
            // both marks hidden until show reveals one.
            if (TaskCompleteStatus[taskIndex] == -1)
            {
                taskInfo.FindChild("imgLose").SetActive(false);
                sparkStar();
            }
            else
            {
                taskInfo.FindChild("imgLose").SetActive(false);
                taskInfo.FindChild("imgWin").SetActive(false);
            }
        }

        UpdateUserLevelData(level);
    }

    private IEnumerator shineStar(int sCount)
    {
        StarsEffect[sCount].SetActive(true);

        yield return new WaitForSeconds(0.5f);
        Stars[sCount].SetActive(true);
    }

    /// <summary>
    /// Adds or overwrites the level's task flags, treating -1 and 1 as done. With fewer than three
    /// statuses, a new record keeps default flags and an existing one is left unchanged.
    /// </summary>
    private void UpdateUserLevelData(int level)
    { 
        var levelData = UserData.Instance.GetLevelData(level);

        if (levelData == null)
        {
            LevelData data = new LevelData();
            data.level = (ushort)level;
            if (TaskCompleteStatus.Count >= 3)
            {
                data.task0 = TaskCompleteStatus[0] == -1 || TaskCompleteStatus[0] == 1;
                data.task1 = TaskCompleteStatus[1] == -1 || TaskCompleteStatus[1] == 1;
                data.task2 = TaskCompleteStatus[2] == -1 || TaskCompleteStatus[2] == 1;
            }
            UserData.Instance.Levels.Add(data);
        }
        else
        {
            if (TaskCompleteStatus.Count >= 3)
            {
                levelData.task0 = TaskCompleteStatus[0] == -1 || TaskCompleteStatus[0] == 1;
                levelData.task1 = TaskCompleteStatus[1] == -1 || TaskCompleteStatus[1] == 1;
                levelData.task2 = TaskCompleteStatus[2] == -1 || TaskCompleteStatus[2] == 1;
            }
        }
    }

    public override void onStart()
    {
        base.onStart();
        StartCoroutine(show());
    }

    private IEnumerator show()
    {
        yield return new WaitForSeconds(0.5f);
        for (int i = 0; i < TaskCompleteStatus.Count; i++)
        {
            if (TaskCompleteStatus[i] == 0)
            {
                var loseGO = TaskInfos[i].FindChild("imgLose");
                loseGO.SetActive(true);
                // Each mark scales down from double size over 0.3 seconds, with half a second
                // between marks.
                var ts = TweenScale.Begin(loseGO, 0.3f, Vector3.one);
                ts.from = Vector3.one * 2;
                yield return new WaitForSeconds(0.5f);
            }
            else if (TaskCompleteStatus[i] == 1)
            {
                var loseGO = TaskInfos[i].FindChild("imgWin");
                loseGO.SetActive(true);
                var ts = TweenScale.Begin(loseGO, 0.3f, Vector3.one);
                ts.from = Vector3.one * 2;
                yield return new WaitForSeconds(0.5f);
            }
        }

        for (int i = 0; i < TaskCompleteStatus.Count; i++)
        {
            if (TaskCompleteStatus[i] == 1)
            {
                // The effect and the star share starCount. The effect at the next free slot plays
                // 0.3 seconds before sparkStar lights that star and advances the index.
                StarsEffect[starCount].SetActive(true);
                yield return new WaitForSeconds(0.3f);
                sparkStar();
            }
        }
        yield return new WaitForSeconds(5);

        StartCoroutine(moveNext());
    }

    /// <summary>
    /// Guards moveNext so the five-second timeout and a click cannot both run the transition.
    /// </summary>
    bool movedNext = false;

	IEnumerator moveNext()
	{
        if (!movedNext)
        {
            movedNext = true;
            TrophiesMenuLogic menu = UIManager.Instance.popMenu<TrophiesMenuLogic>("PveTrophiesMenu");
            menu.setTrophiesHard(result, PVELevel);
            yield return StartCoroutine(EventWaiter.Wait(menu));
            
            UIManager.Instance.popMenu<UpperBarLogic>("UpperBar",false);
            LevelSelectMenu levelMenu=UIManager.Instance.popMenu<LevelSelectMenu>("GatesMenu");
            levelMenu.reloadUISceneWhenUnpop = true;
            levelMenu.isPopFromGameFinish=true;
            // The scroll target is the ten-level page of starBestLevel, moved back one page when
            // it is not below the page of bestLevel. Example: starBestLevel 25 and bestLevel 30
            // give page 2. starBestLevel 30 and bestLevel 30 give page 3, which is lowered to 2.
            int scrollSence=(int) ( UserData.Instance.starBestLevel / 10);
            if(scrollSence>= (UserData.Instance.bestLevel / 10)){
                scrollSence--;
            }
            
            UIManager.Instance.popMenu<SelectLevelMenu>("LevelSelectMenu").ScrollToSence = scrollSence;
            AudioManager.Instance.PlayMusic(AudioManager.MusicType.MainUI);
            unpopMe();
        }
    }

    void sparkStar()
    {
        Stars[starCount++].SetActive(true);
    }

    public override void OnClick(GameObject btn)
    {
        base.OnClick(btn);

	    // Any click skips the remaining wait.
	    StartCoroutine(moveNext());	
    }
}
