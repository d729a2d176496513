using System.Collections.Generic;

/// <summary>
/// 困难关的三个星级任务在比赛中的进度 (PVEBattleInit 加在自己身上, 困难关暂停菜单显示).
/// 进度来自 PVELevelConfig 的 ExtraCondition1..3 (与 task0..2 一一对应).
/// </summary>
public class PevDiffcuteModeTask : SparkBehaviour
{
    public class Task
    {
        /// <summary>
        /// 任务类型 (Quest4stage 的键)
        /// </summary>
        public int id;
        /// <summary>
        /// 目标值
        /// </summary>
        public int intiValue;
        /// <summary>
        /// 比较方式 (ConditionBase.TaskRelation), 5 为不超过
        /// </summary>
        public int taskRelation;
        public int currentValue;
        /// <summary>
        /// 已达成 (以前达成过, 或本局达成)
        /// </summary>
        public bool isMeet;
    }

    public Task[] taskArray = new Task[0];

    /// <summary>
    /// taskIds 任务类型, starIds 目标值, termRecorder 以前是否达成, targets 比较方式
    /// </summary>
    public void InitTask(List<int> taskIds, List<int> starIds, List<bool> termRecorder, List<int> targets)
    {
        taskArray = new Task[taskIds.Count];
        ConditionBase[] conditions = { PVELevelConfig.Instance.ExtraCondition1, PVELevelConfig.Instance.ExtraCondition2, PVELevelConfig.Instance.ExtraCondition3 };
        for (int i = 0; i < taskIds.Count; i++)
        {
            Task task = new Task();
            task.id = taskIds[i];
            task.intiValue = starIds[i];
            task.taskRelation = targets[i];
            task.isMeet = termRecorder[i];
            taskArray[i] = task;

            if (i < conditions.Length && conditions[i] != null)
            {
                conditions[i].OnConditionValueChange += value => task.currentValue = (int)value;
            }
        }
        SparkNotification.Instance.AddListener(this, ConditionBase.EVENT_TASK_COMPLETE);
    }

    public void onStarTaskComplete(SparkEvent e)
    {
        string taskId = (string)e.arg;
        for (int i = 0; i < taskArray.Length; i++)
        {
            if (taskArray[i].id.ToString() == taskId)
            {
                taskArray[i].isMeet = true;
            }
        }
    }
}
