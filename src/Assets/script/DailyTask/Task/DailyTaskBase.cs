/*
 * Shared base for task trackers, plus a static registry mapping table ids to tracker types. Four
 * dictionaries, filled once in the static constructor, serve the daily, growth, black and active
 * lookups; each getter returns the registered Type or null. A tracker raises or resets status.val
 * and sets isValueChanged, and reading CurrentStatus hands out the status and clears that flag.
 */
using System;
using System.Collections.Generic;
using RalbeTia.Models;


public class DailyTaskBase : SparkBehaviour
{
    /// <summary>
    /// Progress record whose val the subclasses change. It must be assigned before any handler
    /// runs, since the update helpers dereference it.
    /// </summary>
    public TaskStatusBase status;
    /// <summary>
    /// Dirty flag, set by increaseStatusValue and cleared by reading CurrentStatus.
    /// ResetStatusValue does not set it.
    /// </summary>
    public bool isValueChanged = false;
    private static Dictionary<int, Type> taskTable;
    private static Dictionary<int, Type> growthTaskTable;
    private static Dictionary<int, Type> blackTaskTable; 
    private static Dictionary<int, Type> ActiveTaskTab;

    /// <summary>
    /// Runs once before the class is first used. Dictionary.Add throws on a duplicate key, so a
    /// repeated id here makes the type initializer fail, and every later access to DailyTaskBase
    /// fails with it.
    /// </summary>
    static DailyTaskBase()
    {
        Dictionary<int, Type> dicTemp;
        dicTemp = new Dictionary<int, Type>();
        // (500) 按照数据表填id
        dicTemp.Add(1, typeof(DailyTask36)); // (1) 参与XXX次比赛

        // Id 3 maps to a growth type, so getTaskType can return trackers that are not DailyTask
        // classes.
        dicTemp.Add(3, typeof(GrowthTaskType200)); // (200)
        dicTemp.Add(5, typeof(DailyTask29));   // (201)
        dicTemp.Add(6, typeof(DailyTask30));   // (202)
        dicTemp.Add(7, typeof(DailyTask31));   // (203)
        dicTemp.Add(8, typeof(DailyTask32));   // (204)
        dicTemp.Add(9, typeof(DailyTask33));   // (205)

        dicTemp.Add (600, typeof(DailyTask600));

        dicTemp.Add (601, typeof(DailyTask601));

        dicTemp.Add (605, typeof(DailyTask605));
        dicTemp.Add (606, typeof(DailyTask606));
        dicTemp.Add (607, typeof(DailyTask607));
        dicTemp.Add (608, typeof(DailyTask608));
        dicTemp.Add (609, typeof(DailyTask609));
        dicTemp.Add (610, typeof(DailyTask610));
        dicTemp.Add (611, typeof(DailyTask611));
        dicTemp.Add (612, typeof(DailyTask612));
        dicTemp.Add (613, typeof(DailyTask613));
        dicTemp.Add (614, typeof(DailyTask614));
        dicTemp.Add (615, typeof(DailyTask615));
        dicTemp.Add (616, typeof(DailyTask616));
        dicTemp.Add (617, typeof(DailyTask617));
        dicTemp.Add (618, typeof(DailyTask618));
        taskTable = dicTemp;
        
        dicTemp = new Dictionary<int, Type>();
        dicTemp.Add(0, typeof(GrowthTaskType0)); // (100)
        dicTemp.Add(100, typeof(GrowthTaskType100)); // (2)
        dicTemp.Add(101, typeof(GrowthTaskType101));
        dicTemp.Add(102, typeof(GrowthTaskType102)); 

        dicTemp.Add(200, typeof(GrowthTaskType200)); // (200)
        dicTemp.Add(201, typeof(GrowthTaskType201));
        dicTemp.Add(202, typeof(GrowthTaskType202));
        dicTemp.Add(203, typeof(GrowthTaskType203));
        dicTemp.Add(204, typeof(GrowthTaskType204)); 
        dicTemp.Add(205, typeof(GrowthTaskType205)); 
        dicTemp.Add(206, typeof(GrowthTaskType206)); 
        dicTemp.Add(207, typeof(GrowthTaskType207)); 
        dicTemp.Add(208, typeof(GrowthTaskType208)); 
        dicTemp.Add(209, typeof(GrowthTaskType209)); 
        growthTaskTable = dicTemp;
        
        dicTemp = new Dictionary<int, Type>();
        dicTemp.Add(0, typeof(BlackTask0)); // (0)
        dicTemp.Add(1, typeof(BlackTask1)); // (1)
        dicTemp.Add(2, typeof(BlackTask2)); // (2)
        dicTemp.Add(3, typeof(BlackTask3)); // (3)
        dicTemp.Add(4, typeof(BlackTask4)); // (4)
        dicTemp.Add(5, typeof(BlackTask5)); // (5)
        dicTemp.Add (6, typeof(BlackTask6));// (6)
        dicTemp.Add (7, typeof(BlackTask7));// (7)
        dicTemp.Add (8, typeof(BlackTask8));// (8)
        dicTemp.Add (9, typeof(BlackTask9));// (9)
        // Key 11 maps to BlackTask10 and key 10 is not registered, so getBlackTaskType(10) returns
        // null.
        dicTemp.Add (11, typeof(BlackTask10));// (10)
        blackTaskTable = dicTemp;

        dicTemp = new Dictionary<int, Type>();
        dicTemp.Add(0, typeof(DailyTask3));   //(300)  成功参与黑猫坐标活动一次，领取任意奖励（1次） 
        dicTemp.Add(1, typeof(DailyTask35));   //(307)  成功参与黑猫坐标活动一次（直接完成3次）
        dicTemp.Add(2, typeof(ActiveTask0)); // (307)  参与2次活动   
        ActiveTaskTab = dicTemp;
    }

    /// <summary>
    /// Returns the daily tracker type for taskId, or null when the id is absent. For example, 605
    /// gives DailyTask605 and 2 gives null.
    /// </summary>
    public static Type getTaskType(int taskId)
    {
        if (taskTable.ContainsKey(taskId))
        {
            return taskTable[taskId];
        }
        return null;
    }
    
    /// <summary>
    /// Same lookup over the growth table: 0 gives GrowthTaskType0 and 103 gives null.
    /// </summary>
    public static Type getGrowthTaskType(int taskId)
    {
        if (growthTaskTable.ContainsKey(taskId))
        {
            return growthTaskTable[taskId];
        }
        return null;
    }
    
    public static Type getBlackTaskType(int taskType)
    {
        if (blackTaskTable.ContainsKey(taskType))
        {
            return blackTaskTable[taskType];
        }
        return null;
    }

    public static Type getActiveTaskType(int taskType)
    {
        if (ActiveTaskTab.ContainsKey(taskType))
        {
            return ActiveTaskTab[taskType];
        }
        return null;
    }

    /// <summary>
    /// The getter has a side effect: it clears isValueChanged before returning status, so the first
    /// read after an update consumes the flag.
    /// </summary>
    public TaskStatusBase CurrentStatus
    {
        get
        {
            this.isValueChanged = false;
            return this.status;
        }
    }
    
    /// <summary>
    /// Adds one to status.val and marks it changed; status must be non-null.
    /// </summary>
    protected void increaseStatusValue()
    {
        status.val++;
        isValueChanged = true;
    }

	/// <summary>
	/// Sets the counter to zero without touching isValueChanged.
	/// </summary>
	protected void ResetStatusValue()
	{
		status.val = 0;
	}

    /// <summary>
    /// Virtual hook taking an int; the base does nothing.
    /// </summary>
    public virtual void InitParam(int param)
    {
    }
}
