/*
 * The first Player to enter adds the task to the level config as an extra condition. It shows the
 * task in TaskCompleteMenu, opening that menu if it is not already open, and looks the task up in
 * Quest4stage. If the lookup finds the task, OnCollectionItemActive is posted. Either way, the
 * extra condition's value changes are then sent out as a "count/target" progress string.
 */
using UnityEngine;
using Spark;
using RalbeTia.GameConfig;
using Protocol;

/// <summary>
/// Serializable, so the task can be edited on the component in the inspector. taskId is used both
/// for the config lookup and for the menu text.
/// </summary>
[System.Serializable]
public class TaskData
{
    public int taskId;
    public ConditionBase.TaskRelation relation;
    public int targetVal;
}

public class TrigGetNewTask:MonoBehaviour
{
    public TaskData task;
    private Player colliderHero;

    void OnTriggerEnter2D(Collider2D other)
	{
        var hero = other.GetComponent<Player>();
        if (hero == null)
        {
            return;
        }

        if (colliderHero == null)
        {
            colliderHero = hero;

            SparkSingleton<PVELevelConfig>.Instance.AddExtraConditionTask(task);

            var taskComMenu = SparkSingleton<UIManager>.Instance.getMenu<TaskCompleteMenu>();
            if (taskComMenu == null)
            {
                taskComMenu = SparkSingleton<UIManager>.Instance.popMenu<TaskCompleteMenu>("TaskCompleteMenu", true);
            }

            taskComMenu.TaskGet(task.taskId.ToString(), task.targetVal);

            TaskProcess(task);
        }

	}

    void TaskProcess(TaskData data)
    {
        var tab = Quest4stage.Instance.get(data.taskId.ToString());

        if (tab == null)
        {
            SparkLog.LogError("no task in config file:" + data.taskId);
        }
        else
        {
            this.PostEvent(EvtType.OnCollectionItemActive, ClientBattleManager.Evt2String[EvtType.OnCollectionItemActive], task);
        }

        if (SparkSingleton<PVELevelConfig>.Instance.ExtraCondition != null)
        {
            // Plain assignment replaces any earlier handler, so only the task trigger hooked most
            // recently receives count updates.
            SparkSingleton<PVELevelConfig>.Instance.ExtraCondition.OnConditionValueChange = OnCollectCountChange;
        }
    }

    void OnCollectCountChange(float count)
    {
        // For example, a count of 3 with targetVal 10 is posted as "3/10".
        var info = count.ToString() + "/" + task.targetVal.ToString();
        this.PostEvent(EvtType.OnCollectionItemCountChange, ClientBattleManager.Evt2String[EvtType.OnCollectionItemCountChange], info);
    }
}
