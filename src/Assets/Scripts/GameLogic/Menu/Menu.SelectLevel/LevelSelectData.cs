/*
 * Gives the level-select screen its progress values for the current difficulty, which UserConfig
 * chooses. It reads the best normal or hard level from UserData, clamps it to the last configured
 * level, and turns it into a map index (ten levels per map). It also builds per-map treasure-box
 * rewards and per-map star totals from stage, star-box and loot configs. targetLevelIndex,
 * targetMapIndex and startSVPos are plain stored values that other screens set and read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalbeTia.GameConfig;
using RalbeTia.Models;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelSelectData : MonoBehaviour
{
    public enum modeType
    {
        //普通难度
        simpleMode,
        //困难难度
        hardMode
    }
    private static LevelSelectData instance;
    private List<List<BagItem>> _starBoxReward;
    public static LevelSelectData Instance
    {
        get
        {
            // Creates an instance lazily on first access if none has been assigned.
            if (ReferenceEquals(instance, null))
            {
                instance = new LevelSelectData();
                return instance;
            }
            return instance;
        }
    }
    public modeType currentMode
    {
        get
        {
            if (UserConfig.Instance.IsNormalMode)
            {
                return modeType.simpleMode;
            }
            return modeType.hardMode;
        }
    }
    public int currentLevelIndex
    {
        get
        {
            switch (currentMode)
            {
                case modeType.simpleMode:
                    // Progress can go past the last configured level once everything is cleared,
                    // so it is clamped. For example, with MaxLevel 60 and a bestLevel of 60, this
                    // returns 59.
                    if(UserData.Instance.bestLevel > StageConfig.Instance.MaxLevel - 1)
                    {
                        return StageConfig.Instance.MaxLevel - 1;
                    }
                    return UserData.Instance.bestLevel;
                case modeType.hardMode:
                    if (UserData.Instance.starBestLevel > StageConfig.Instance.MaxLevel - 1)
                    {
                        return StageConfig.Instance.MaxLevel - 1;
                    }
                    return UserData.Instance.starBestLevel;
                default:
                    return UserData.Instance.bestLevel;
            }
        }
    }
    public int currentMapIndex
    {
        get
        {
            switch (currentMode)
            {
                case modeType.simpleMode:
                    // Not clamped: for example, a bestLevel of 60 gives map 6.
                    return UserData.Instance.bestLevel / 10;
                case modeType.hardMode:
                    return UserData.Instance.starBestLevel / 10;
                default:
                    return UserData.Instance.bestLevel / 10;
            }
        }
    }

    public int targetLevelIndex { get; set; }
	public Vector3 startSVPos { get; set; }
	public int targetMapIndex { get; set; }

    public List<List<BagItem>> starBoxReward
    {
        get
        {
            // Rebuilt on every read, with one entry per map in levelCounts.
            this._starBoxReward = new List<List<BagItem>>();
            for (int i = 0, count = StageConfig.Instance.levelCounts.Count; i < count; i++)
            {
                var bagItems = new List<BagItem>();
                if (UserData.Instance.OpenedTreasureBoxes.Contains(i))
                {
                    // Maps whose box is already opened get null in place of a reward list.
                    bagItems = null;
                }
                else
                {
                    var id = StarBoxConfig.Instance.starBoxRewardId(i);
                    bagItems = LootConfig.Instance.GetLootItem(id); 
                }
                this._starBoxReward.Add(bagItems);
            }
            return _starBoxReward;
        }
    }

    private int GetStarNum(LevelData levelData)
    {
        int num = 0;
        if (levelData == null)
        {
            return 0;
        }
        if (levelData.task0 == true) num++;
        if (levelData.task1 == true) num++;
        if (levelData.task2 == true) num++;
        return num;
    }

    public int GetCurrentMapStarCount(int mapIndex)
    {
        int starCount = 0;
        // Levels on a map are numbered from 10 * mapIndex, and levelCounts gives how many levels
        // each map has.
        for (int i = 0; i < StageConfig.Instance.levelCounts[mapIndex]; i++)
        {
            LevelData levelData = UserData.Instance.GetLevelData(10 * mapIndex + i);
            if (levelData != null)
            {
                starCount += GetStarNum(levelData);
            }
        }
        return starCount;
    }
}
