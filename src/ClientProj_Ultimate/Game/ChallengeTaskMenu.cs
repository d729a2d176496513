/*
 * Menu that lists the three tasks of the player's current mist stage and shows the player's hp.
 * initTaskList looks up the stage config and adds one cloned item per task. It passes element 0 of
 * each task array as the id and element 2 as the value, then asks the grid to reposition.
 */
using RalbeTia;
using RalbeTia.GameConfig;
using UnityEngine;

public class ChallengeTaskMenu : URMenuBase
{
    public GameObject taskItemGo;
    public UILabel mCostHp;
    public UIGrid mTaskGrid;

    public override void onStart()
    {
        initTaskList();
        mCostHp.text = RalbeTia.Models.UserData.Instance.hp.ToString();
    }


    void initTaskList()
    {
        int mCurStage = RalbeTia.Models.UserData.Instance.MistInfo.stage;
        OneStageConfig stageCfg = StageConfig.Instance[mCurStage];
        AddOneTask(stageCfg.task0[0], stageCfg.task0[2]);
        AddOneTask(stageCfg.task1[0], stageCfg.task1[2]);
        AddOneTask(stageCfg.task2[0], stageCfg.task2[2]);
        mTaskGrid.repositionNow = true;
    }

    void AddOneTask(int taskid, int taskValue)
    {
        GameObject elemnt = taskItemGo.Clone();
        elemnt.GetComponent<UIShowMistTaskInfo>().ShowTask(taskid, taskValue);
        mTaskGrid.AddChild(elemnt.transform);
        elemnt.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Clicks are ignored while OnClickEnable is false or the menu is fading out, before the base
    /// handler runs.
    /// </summary>
    public override void OnClick(GameObject btn)
    {
        if (!OnClickEnable)
        {
            return;
        }
        if (isFadeOut)
            return;
        base.OnClick(btn);
        switch (btn.name)
        {
            case "btnClose":
                unpopMe();
                break;
            case "btnAbandon":
                break;
        }

    }
}
