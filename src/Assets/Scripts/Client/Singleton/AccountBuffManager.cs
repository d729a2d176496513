/*
 * Builds display lists of account buffs for a level from two level-scaled percent entries plus one
 * row of a fixed stage table. GetCurrentStageBuff picks the highest table key at or below the
 * level. GetNextStageBuff picks the smallest key above it, and returns an empty list when there is
 * none. Both lists are built by GetStageBuff, which adds only the entries whose value is non-zero.
 * The four rate properties are neither read nor set in this class.
 */
using System.Collections.Generic;
using UnityEngine;

public class AccountBuffManager : SparkSingleton<AccountBuffManager>
{

    /// <summary>
    /// Keys are stage thresholds; each row holds eight values read by position in GetStageBuff,
    /// indices 0 and 1 as absolute values and 2 to 7 as percents, with zero meaning that entry is
    /// left out.
    /// </summary>
    private Dictionary<int, int[]> StageBuffData = new Dictionary<int, int[]>() { { 5, new int[]{0, 0, 0, 0, 10, 0, 0, 0}}, { 10, new int[]{0, 0, 0, 0, 10, 0, 0, 0}}, { 20, new int[]{0, 0, 20, 0, 10, 10, 0, 0}}, { 30, new int[]{2, 1, 20, 0, 10, 10, 0, 0}}, { 45, new int[]{2, 1, 30, 0, 10, 10, 10, -10}}, { 60, new int[]{3, 2, 30, 0, 10, 10, 10, -10}}, { 75, new int[]{3, 2, 30, 20, 20, 20, 20, -10}}};
    public float StaAddtionRate { get; set; }
    public float PropAttackRate { get; set; }
    public float MissileAttackRate { get; set; }
    public float MorphAttackRate { get; set; }
    public List<AddtionBuffData> GetCurrentStageBuff(int level)
    {
        int stageLevel = this.GetCurrentStageLevel(level);
        return this.GetStageBuff(level, stageLevel);
    }

    public List<AddtionBuffData> GetNextStageBuff(int level)
    {
        int nextStageLevel = this.GetNextStageLevel(level);
        // GetNextStageLevel returns 999999 when the level is 75 or more, which is never a key, so
        // such levels get an empty list.
        return this.StageBuffData.ContainsKey(nextStageLevel) ? this.GetStageBuff(level, nextStageLevel) : new List<AddtionBuffData>();
    }

    private List<AddtionBuffData> GetStageBuff(int level, int stageLevel)
    {
        List<AddtionBuffData> list = new List<AddtionBuffData>();
        // For the current stage the key never exceeds the level, so this is level-1; for the next
        // stage it is key-1, e.g. level 12 gives 11 for stage 10 and 19 for stage 20.
        int num = Mathf.Max(level, stageLevel) - 1;
        // A level of 1 or below with stage 0 gives zero or less, so the two base entries are
        // skipped.
        if (num > 0)
        {
            list.Add(new AddtionBuffData
            {
                des = "耐力",
                valueType = AddtionBuffData.ValueType.PercentValue,
                value = num
            });
            list.Add(new AddtionBuffData
            {
                des = "道具攻击力",
                valueType = AddtionBuffData.ValueType.PercentValue,
                value = num
            });
        }
        // Levels below 5 map to stage 0, which has no row, so only the base entries are returned.
        if (!this.StageBuffData.ContainsKey(stageLevel))
        {
            return list;
        }
        int[] array = this.StageBuffData[stageLevel];
        num = array[0];
        if (num != 0)
        {
            list.Add(new AddtionBuffData
            {
                des = "体力上限",
                valueType = AddtionBuffData.ValueType.AbsoluteValue,
                value = num
            });
        }
        num = array[1];
        if (num != 0)
        {
            list.Add(new AddtionBuffData
            {
                des = "每日任务数量",
                valueType = AddtionBuffData.ValueType.AbsoluteValue,
                value = num
            });
        }
        num = array[2];
        if (num != 0)
        {
            list.Add(new AddtionBuffData
            {
                des = "结算胜利币",
                valueType = AddtionBuffData.ValueType.PercentValue,
                value = num
            });
        }
        num = array[3];
        if (num != 0)
        {
            list.Add(new AddtionBuffData
            {
                des = "坐骑持续时间",
                valueType = AddtionBuffData.ValueType.PercentValue,
                value = num
            });
        }
        num = array[4];
        if (num != 0)
        {
            list.Add(new AddtionBuffData
            {
                des = "导弹效果",
                valueType = AddtionBuffData.ValueType.PercentValue,
                value = num
            });
        }
        num = array[5];
        if (num != 0)
        {
            list.Add(new AddtionBuffData
            {
                des = "变形效果",
                valueType = AddtionBuffData.ValueType.PercentValue,
                value = num
            });
        }
        num = array[6];
        if (num != 0)
        {
            list.Add(new AddtionBuffData
            {
                des = "磁铁效果",
                valueType = AddtionBuffData.ValueType.PercentValue,
                value = num
            });
        }
        num = array[7];
        if (num != 0)
        {
            list.Add(new AddtionBuffData
            {
                des = "复活时间减少",
                valueType = AddtionBuffData.ValueType.PercentValue,
                value = num
            });
        }
        return list;
    }

    private int GetCurrentStageLevel(int level)
    {
        int num = 0;
        // The keys are copied into a list, and the scan keeps the largest key not above the level,
        // so key order does not matter; level 50 gives 45.
        List<int> list = new List<int>(this.StageBuffData.Keys);
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] <= level && list[i] > num)
            {
                num = list[i];
            }
        }
        return num;
    }

    public int GetNextStageLevel(int dspLevel)
    {
        // 999999 is returned unchanged when no key is greater than dspLevel.
        int num = 999999;
        List<int> list = new List<int>(this.StageBuffData.Keys);
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] > dspLevel && list[i] < num)
            {
                num = list[i];
            }
        }
        return num;
    }
}
