/*
 * Sets up the win conditions of a PVE level when its component wakes. Awake first handles the
 * teaching level, which gets only a TeachLevel component. Otherwise it reads the start rank and
 * the stage config for the level and adds a main condition. It then adds up to three extra
 * conditions, whose source depends on the user's mode: normal, hard-only or mist. Each condition
 * is a component added to this object through addCondition, and each is given two values from
 * config. GetStatus and SetCondtionFail then work on the main and numbered extra conditions.
 * ExtraCondition is a separate slot filled only by AddExtraConditionTask.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PVELevelConfig : SparkSingleton<PVELevelConfig>
{
    #region static const value;
    public enum SpecailLevel
    {
        /// <summary>
        /// The level number that SpecailLevelProc and IsTeachLevel compare against.
        /// </summary>
        TeachLevel = 10001,
    }
    #endregion
    /// <summary>
    /// Scene name passed to the TeachLevel component; it is set in the editor, not from config.
    /// </summary>
    public string NextTeachSence;
    public int level;

    /// <summary>
    /// ExtraCondition is separate from ExtraCondition1 to 3. GetStatus and SetCondtionFail do not
    /// include it.
    /// </summary>
    public ConditionBase MainCondition, ExtraCondition1, ExtraCondition2, ExtraCondition3, ExtraCondition;

    public bool MainTaskStory;
    public int MainStroyIdStart;
    public int MainStroyIdEnd;
    public int MainStoryIdEndLose;

    public bool StarTaskStory;
    public int StarStroyIdStart;
    public int StarStroyIdEnd;

    [HideInInspector]
    public int startRank = 250;

    public bool IsExtraConditionMet
    {
        get
        {
            // With no extra condition set, the check counts as met.
            if (ExtraCondition == null)
                return true;
            else
                return ExtraCondition.isConditionMeet();
        }
    }

    void Awake()
    {
        // The teaching level stops here, so it gets no rank and no conditions.
        if (SpecailLevelProc(level))
            return;

        startRank = LevelRankConfig.Instance.getLevelRank(level);

        RalbeTia.GameConfig.OneStageConfig stageCfg = RalbeTia.GameConfig.StageConfig.Instance[level];
        // Each task array holds [condition type id, first value, second value]. An unknown type
        // makes addCondition return null, and initValues is then skipped.
        MainCondition = addCondition(stageCfg.mainTask[0]);
        if (MainCondition != null)
            MainCondition.initValues(stageCfg.mainTask[1], stageCfg.mainTask[2]);


        if (RalbeTia.GameConfig.UserConfig.Instance.IsNormalMode)//normal
        {
            // In normal mode, condition type 5 is added without initValues, so it keeps its
            // component defaults.
            ExtraCondition1 = addCondition(5);
        }
        else if (RalbeTia.GameConfig.UserConfig.Instance.IsOnlyHardMode)
        {
            ExtraCondition1 = addCondition(stageCfg.task0[0]);
            if (ExtraCondition1 != null)
                ExtraCondition1.initValues(stageCfg.task0[1], stageCfg.task0[2]);

            ExtraCondition2 = addCondition(stageCfg.task1[0]);
            if (ExtraCondition2 != null)
                ExtraCondition2.initValues(stageCfg.task1[1], stageCfg.task1[2]);
            ExtraCondition3 = addCondition(stageCfg.task2[0]);
            if (ExtraCondition3 != null)
                ExtraCondition3.initValues(stageCfg.task2[1], stageCfg.task2[2]);
        }
        else if (RalbeTia.GameConfig.UserConfig.Instance.IsMistMode)//mist
        {
            // MistTask is read in pairs (task[i], task[i+1]). The second value of each pair is
            // also the condition type id.
            var task = ClientBattleManager.Instance.MistTask;
            List<int> newv = new List<int>();
            List<int> newk = new List<int>();//condition
            List<int> newvv = new List<int>();
            for (int i = 0; i < task.Count; i += 2)
            {
                // Pairs that ChampStage has no values for are skipped. Of the two returned values,
                // cfg[0] becomes the first initValues argument and cfg[1] the second.
                var cfg = ChampStage.Instance.GetTaskValue(ClientBattleManager.Instance.MistStage, task[i], task[i + 1]);
                if (cfg == null)
                    continue;
                newv.Add(cfg[1]);
                newvv.Add(cfg[0]);
                newk.Add(task[i + 1]);
            }
            // Extra conditions are added only when at least three pairs resolve, and only the
            // first three are used. With two, mist mode gets no extra conditions at all.
            if (newk.Count >= 3)
            {
                ExtraCondition1 = addCondition(newk[0]);
                if (ExtraCondition1 != null)
                    ExtraCondition1.initValues(newvv[0], newv[0]);

                ExtraCondition2 = addCondition(newk[1]);
                if (ExtraCondition2 != null)
                    ExtraCondition2.initValues(newvv[1], newv[1]);

                ExtraCondition3 = addCondition(newk[2]);
                if (ExtraCondition3 != null)
                    ExtraCondition3.initValues(newvv[2], newv[2]);
            }
        }
    }

    ConditionBase addCondition(int id)
    {
        // The id is cast to ConditionType and mapped to a component type. Unknown ids are logged
        // and give null, and every caller checks for that null.
        if (!ConditionBase.ConditionType2Comp.ContainsKey((ConditionBase.ConditionType)id))
        {
            Spark.SparkLog.LogError("condition type err:id=" + id);
            return null;
        }
        Type t = ConditionBase.ConditionType2Comp[(ConditionBase.ConditionType)id];
        // Every condition is added as a new component on this same GameObject.
        return cachedGameObject.AddComponent(t) as ConditionBase;
    }

    bool SpecailLevelProc(int level)
    {
        if (level == (int)SpecailLevel.TeachLevel)
        {
            // The scene name is copied to the added TeachLevel component right away.
            TeachLevel tl = cachedGameObject.AddComponent<TeachLevel>();
            tl.nextSenceName = NextTeachSence;
            //The nextSence was Config in Editer
            return true;
        }
        return false;
    }

    public List<RalbeTia.Models.LevelConditionStatus> GetStatus()
    {
        // Statuses come in order: main, then extra 1 to 3, with null conditions left out. The
        // result can be empty.
        List<RalbeTia.Models.LevelConditionStatus> result = new List<RalbeTia.Models.LevelConditionStatus>();
        if (MainCondition != null)
        {
            result.Add(MainCondition.GetStatus());
        }
        if (ExtraCondition1 != null)
        {
            result.Add(ExtraCondition1.GetStatus());
        }
        if (ExtraCondition2 != null)
        {
            result.Add(ExtraCondition2.GetStatus());
        }
        if (ExtraCondition3 != null)
        {
            result.Add(ExtraCondition3.GetStatus());
        }
        return result;
    }

    public void SetCondtionFail()
    {
        if (MainCondition != null)
        {
            MainCondition.SetCondtionFail();
        }
        if (ExtraCondition1 != null)
        {
            ExtraCondition1.SetCondtionFail();
        }
        if (ExtraCondition2 != null)
        {
            ExtraCondition2.SetCondtionFail();
        }
        if (ExtraCondition3 != null)
        {
            ExtraCondition3.SetCondtionFail();
        }
    }

    public void AddExtraConditionTask(TaskData task)
    {
        // Replaces the ExtraCondition reference. The task's relation is passed as the first value
        // and targetVal as the second.
        ExtraCondition = addCondition(task.taskId);
        if (ExtraCondition != null)
        {
            ExtraCondition.initValues((int)task.relation, task.targetVal);
        }
    }

    public bool IsTeachLevel
    {
        get
        {
            return level == (int)SpecailLevel.TeachLevel;
        }
    }
}
