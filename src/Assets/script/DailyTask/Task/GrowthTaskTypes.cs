/*
 * Growth task trackers built on DailyTaskBase. The level, best-level and star trackers raise
 * status.val in Start to a value taken from UserData, reporting through GrowthTaskManager2 when it
 * grows, then catch up again after events. The black-man, friend and bounty trackers count events
 * instead. Some handlers report immediately, while others only set isValueChanged.
 */
using RalbeTia.Models;
using System.Linq;

// task id: 100
// 通关1关
public class GrowthTaskType0 : DailyTaskBase
{
    public void Start()
    {
        // Raises the counter to level + 1 if it is lower and never lowers it. Example: level 4 and
        // val 2 gives 5.
        if (status.val < UserData.Instance.level + 1)
        {
            status.val = UserData.Instance.level + 1;
            isValueChanged = true;
            SparkSingleton<GrowthTaskManager2>.Instance.ReportTaskStatus();
        }
        SparkNotification.Instance.AddListener(this, ExpManager.EVENT_ON_LEVEL_UP);
    }

    /// <summary>
    /// Adds the event arg to the counter rather than assigning the new level. Example: val 5 and
    /// arg 1 gives 6.
    /// </summary>
    public void onLevelUp(SparkEvent e)
    {
        int level = (int)e.arg;
        status.val += level;
        isValueChanged = true;
        SparkSingleton<GrowthTaskManager2>.Instance.ReportTaskStatus();
    }
}

// task id: 2
// 通过1关
public class GrowthTaskType100 : DailyTaskBase
{
    public void Start()
    {
        // Pulls the counter up to UserData.Instance.bestLevel; a lower bestLevel leaves it
        // unchanged.
        if (status.val < UserData.Instance.bestLevel)
        {
            status.val = UserData.Instance.bestLevel;
            isValueChanged = true;
            SparkSingleton<GrowthTaskManager2>.Instance.ReportTaskStatus();
        }
        SparkNotification.Instance.AddListener(this, ClientBattleManager.EVENT_PVE_FINISH);
    }

    /// <summary>
    /// Re-syncs with bestLevel after a PVE finish without reporting; the change waits in
    /// isValueChanged.
    /// </summary>
    public void onPVEFinished(SparkEvent e)
    {
        if (status.val < UserData.Instance.bestLevel)
        {
            status.val = UserData.Instance.bestLevel;
            isValueChanged = true;
        }
    }
}

// task id: 101
// 至少3星通关1关
public class GrowthTaskType101 : DailyTaskBase
{
    public void Start()
    {
        // Same catch-up as the best-level tracker, but using starBestLevel.
        if (status.val < UserData.Instance.starBestLevel)
        {
            status.val = UserData.Instance.starBestLevel;
            isValueChanged = true;
            SparkSingleton<GrowthTaskManager2>.Instance.ReportTaskStatus();
        }
        SparkNotification.Instance.AddListener(this, ClientBattleManager.EVENT_PVE_FINISH);
    }

    public void onPVEFinished(SparkEvent e)
    {
        if (status.val < UserData.Instance.starBestLevel)
        {
            status.val = UserData.Instance.starBestLevel;
            isValueChanged = true;
        }
    }
}

// task id: 102
// 累计3星通过
public class GrowthTaskType102 : DailyTaskBase
{
    public void Start()
    {
        // Raises the counter to the total star count over all levels; it never decreases it.
        int sumStar = GetSumStar();
        if (status.val < sumStar)
        {
            status.val = sumStar;
            isValueChanged = true;
            SparkSingleton<GrowthTaskManager2>.Instance.ReportTaskStatus();
        }
        SparkNotification.Instance.AddListener(this, ClientBattleManager.EVENT_PVE_FINISH);
    }

    public void onPVEFinished(SparkEvent e)
    {
        int sumStar = GetSumStar();
        if (sumStar > status.val)
        {
            status.val = sumStar;
            isValueChanged = true;
        }
    }

    /// <summary>
    /// Sums GetStarNum over UserData.Instance.Levels. Example: two levels with flags (true, false,
    /// true) and (true, true, true) give 5.
    /// </summary>
    private int GetSumStar()
    {
        int sumStar = 0;
        for (int i = 0; i < UserData.Instance.Levels.Count; i++)
        {
            sumStar += GetStarNum(UserData.Instance.Levels[i]);
        }
        return sumStar;
    }

    /// <summary>
    /// One star per true task flag, so 0 to 3; a null level counts 0.
    /// </summary>
    private int GetStarNum(LevelData levelData)
    {
        int result = 0;
        if (levelData == null)
        {
            return 0;
        }

        if (levelData.task0)
        {
            result++;
        }

        if (levelData.task1)
        {
            result++;
        }

        if (levelData.task2)
        {
            result++;
        }

        return result;
    }
}


// task id: 200
// 首次成为黑猫（仅限1次）
public class GrowthTaskType200 : DailyTaskBase
{
    public void Start()
    {
        SparkNotification.Instance.AddListener(this, RMDEMO_Client.EVENT_PVP_BLACKMAN);
    }

    /// <summary>
    /// Counts every black-man PVP event regardless of outcome; it is virtual so a subclass can
    /// replace it.
    /// </summary>
    public virtual void onPVPBlackMan(SparkEvent e)
    {
        this.increaseStatusValue ();
    }
}

// task id: 201
// 社交好友添加
public class GrowthTaskType201 : DailyTaskBase
{
    public void Start()
    {
        SparkNotification.Instance.AddListener(this, URTCPClient.EVENT_ON_ACCEPT_FRIEND_REQ);
    }

    /// <summary>
    /// Counts each accepted friend request event and reports at once.
    /// </summary>
    public void onReceiveAcceptFriendRequest(SparkEvent e)
    {
        increaseStatusValue();
        SparkSingleton<GrowthTaskManager2>.Instance.ReportTaskStatus();
    }
}

// task id: 202
// 成功作为黑猫一次
public class GrowthTaskType202 : DailyTaskBase
{
    public void Start()
    {
        SparkNotification.Instance.AddListener(this, RMDEMO_Client.EVENT_PVP_BLACKMAN);
    }

    public void onPVPBlackMan(SparkEvent e)
    {
        // Looks up this player's battle result by user id; a null result is skipped.
        PVPBattleResult result = SparkSingleton<ClientBattleManager>.Instance.GetBattleResultById((int)UserData.Instance.id);
        // Counts when the player was neither caught nor marked accountInfo.isBalckMan.
        if (result != null && !result.isCatched && !result.accountInfo.isBalckMan)
        {
            this.increaseStatusValue();
        }
    }
}

// task id: 203
// 黑猫抓走至少2人
public class GrowthTaskType203 : DailyTaskBase
{
    public void Start()
    {
        SparkNotification.Instance.AddListener(this, RMDEMO_Client.EVENT_PVP_BLACKMAN);
    }

    public void onPVPBlackMan(SparkEvent e)
    {
        PVPBattleResult result = SparkSingleton<ClientBattleManager>.Instance.GetBattleResultById((int)UserData.Instance.id);
        // Counts when accountInfo.isBalckMan is set and catchedHeroCount is 2 or more; a count of
        // 1 does not qualify.
        if (result != null && result.accountInfo.isBalckMan && result.catchedHeroCount >= 2)
        {
            this.increaseStatusValue();
        }
    }
}

// task id: 204
// 参与并第一名领取奖励1次
public class GrowthTaskType204 : DailyTaskBase
{
    public void Start()
    {
        SparkNotification.Instance.AddListener(this, RMDEMO_Client.EVENT_PVP_BOUNTY);
    }

    public void onPVPBountyFinished(SparkEvent e)
    {
        var bountyResult = (BountyPVPResult)e.arg;

        var id = (int)UserData.Instance.id;
        // SingleOrDefault returns null for a missing entry, which is skipped, but it throws if the
        // id appears twice.
        var myMatchData = bountyResult.matchDatas.SingleOrDefault(m => m.id == id);
        if (myMatchData == null)
        {
            return;
        }

        // Same rule for reward 10000: a missing reward is skipped and a duplicate throws.
        var reward = myMatchData.Rewards.SingleOrDefault(s => s.id == 10000);
        if (reward == null)
        {
            return;
        }

        var num = reward.quantity;
        // A negative quantity is ignored. Zero passes, leaving val unchanged but still setting
        // isValueChanged.
        if (num < 0)
        {
            return;
        }
        status.val += num;
        isValueChanged = true;
    }
}
