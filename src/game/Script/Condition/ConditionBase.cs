/*
 * Base for per-level star conditions. Each subclass listens for one kind of game event, credits
 * friendly heroes through AddValue, and turns the per-hero totals into one progress number with
 * CalcFinalValue. The way those totals are combined comes from the Quest4stage entry for TaskID.
 * CalcFinalValue also tests that number against the CompareType and TargetVal stored by
 * initValues, and posts EVENT_TASK_COMPLETE once when the test passes. initValues registers the
 * trigger-start listener, so it has to run before the race starts; isConditionMeet and GetStatus
 * report the final outcome afterwards.
 */
using RalbeTia.Models;
using System.Collections.Generic;
using System.Linq;
using RalbeTia.GameConfig;
using System;
using com.lanrivel.ur.protos;

/// <summary>
/// 关卡要求的基类
/// </summary>
public abstract class ConditionBase : SparkBehaviour {

    /// <summary>
    /// The numeric values identify each condition, not the order of declaration. They are the keys
    /// of ConditionType2Comp and match the Type numbers that subclasses write in GetStatus; for
    /// example, FinishInNSeconds = 100 maps to ConditionType100, which reports Type 100.
    /// HitHeroFlyDie and HitHeroSuperDie sit between 134 and 135 in the list but carry 139 and 140.
    /// </summary>
    public enum ConditionType {
        FirstFinish = 0,

        GoAfterMode = 1, //落后于XX名
        GoBeforeMode = 2, //领先于XX名
        PropBattleMode = 3, //道具大战
        TimeLimitMode = 4, //限时完成
        PlayerDieCount = 5, //角色死亡次数
        FinishInNSeconds = 100, //用时n秒内完成
        UseSpecialTerrian = 101, //使用滑索装置n次
        BeatAINTime = 102, //击中AI宠物n次     
        HitByTrapCount = 103, //被陷阱击中不超过n次
        SummonPetMore = 104, //召唤精灵大于 n 次
        HitEnemy = 105, //击败对手n次
        AheadOfEnemy = 106, //领先对手n米
        UseMissile = 107, //连续使用n次导弹
        DieCount = 108, //被重置n次
        ShieldDefence = 109, //护盾抵消n次伤害
        CursedTreasure = 110, //已死宝箱触发n次道具
        CrashBoxes = 111, //连续破坏n个道具箱     
        CollectTreasure = 112, //拾取n个宝箱
        CollectTimeItem = 113, //在规定时间内捡到n个飙车加速道具
        SummonPetLess = 114, //漏掉n个随机精灵
        PickUpHeart = 115, //吃到不少于n个心的角色
        KickTortoise = 116, //踢飞n个木桩乌龟
        UseSlider = 117, //无视滑动人行道n次
        UseBubble = 118, //触碰n次气泡
        
        #region Trap
        HitEnemyByTrap = 119, //使用陷阱击中4次对手
        CrashBoxByRobot = 120, //使用机器金刚攻击破坏道具箱4次
        CrashBoxByPet = 121, //使用精灵攻击破坏道具箱大于4次
        HitEnemyByRobot = 122, //使用机器金刚击废对手4次
        HitEnemyBySpeed2 = 123, //使用飙车精灵击中对手4次
        #endregion
        #region Special Trap
        BreakSporeByTrap = 124, //使用陷阱大于4次震碎孢子雾地形
        BreakFallStone = 125, //使用更多次数震碎滚石地形
        BreakEnemyBubble = 126, //使用陷阱震碎气泡2次
        TrigShyPlant = 127, //使用大嘴花大于30秒
        HitByFallStoneCount = 128, //不碰滚石地形
        HitBySporeCount = 129, //不碰孢子雾地形
        #endregion

        ActLionSpeed = 130, //使用大嘴花触发炼金术引擎
        HitHeroFireDie = 131, //不碰触火元素对手
        HitHeroWaterDie = 132, //不碰触水元素对手
        HitHeroGrassDie = 133, //不碰触草元素对手
        HitHeroGhostDie = 134, //不碰触鬼元素对手
        HitHeroFlyDie = 139, //不碰触小飞象
        HitHeroSuperDie = 140, //不碰触神龙
        HitEnemyByMissile = 135, //使用导弹破坏道具箱超过3次
        HitEnemyByMagnet = 136, //使用链钩破坏道具箱超过3次
        UseSliderFull = 137, //使用机械滑索超过3次
        UseBubbleFull = 138, //使用气泡破坏道具箱超过3次
        UseActiveTrunk = 141, //装备大鼻子不超过X个
        NoTrap = 503, //不使用障碍
        NoDie = 508, //不被重置
        NoPet = 514, //不召唤精灵
        NoPetRank1 = 515, //漏掉1个随机所有元素都不会冲刺的精灵
        UseAllProp = 520, //不放置障碍
        #region 解锁精灵
        CollectionItem700 = 700, // 玩家通过任意第21-30关
        CollectionItem701 = 701, // 玩家击败华莱士
        CollectionItem702 = 702, // 玩家击败土龙
        CollectionItem703 = 703, // 玩家击败朱丽叶
        CollectionItem704 = 704, // 玩家击败实验体
        #endregion
    }

    //指定任务类型
    public static Dictionary<ConditionType, Type> ConditionType2Comp = new Dictionary<ConditionType, Type>(){
		{ConditionType.FirstFinish, typeof(FirstFinishCondition) },
		{ConditionType.PropBattleMode, typeof(PropBattleCondition) },
		{ConditionType.TimeLimitMode, typeof(TimeLimitCondition) },	
		{ConditionType.PlayerDieCount, typeof(ConditionType5) },
		
		{ConditionType.FinishInNSeconds, typeof(ConditionType100) },
		{ConditionType.UseSpecialTerrian, typeof(ConditionType101)},
		{ConditionType.BeatAINTime, typeof(ConditionType102)},
		{ConditionType.HitByTrapCount, typeof(ConditionType103)},
		{ConditionType.SummonPetMore, typeof(ConditionType104)},
		{ConditionType.HitEnemy, typeof(ConditionType105)},
		{ConditionType.AheadOfEnemy, typeof(ConditionType106)},
		{ConditionType.UseMissile, typeof(ConditionType107)},
		{ConditionType.DieCount, typeof(ConditionType108)},
		{ConditionType.ShieldDefence, typeof(ConditionType109)},
		{ConditionType.CursedTreasure, typeof(ConditionType110)},
		{ConditionType.CrashBoxes, typeof(ConditionType111)},
		{ConditionType.CollectTreasure, typeof(ConditionType112)},
		{ConditionType.CollectTimeItem, typeof(ConditionType113)},
		{ConditionType.SummonPetLess, typeof(ConditionType114)},
		{ConditionType.PickUpHeart, typeof(ConditionType115)},
		{ConditionType.KickTortoise, typeof(ConditionType116)},
		{ConditionType.UseSlider, typeof(ConditionType117)},
		{ConditionType.UseBubble, typeof(ConditionType118)},

		// Trap
		{ConditionType.HitEnemyByTrap, typeof(ConditionType119)},
		{ConditionType.CrashBoxByRobot, typeof(ConditionType120)},
		{ConditionType.CrashBoxByPet, typeof(ConditionType121)},
		{ConditionType.HitEnemyByRobot, typeof(ConditionType122)},
		{ConditionType.HitEnemyBySpeed2, typeof(ConditionType123)},
		
		// Special Trap
		{ConditionType.BreakSporeByTrap, typeof(ConditionType124)},
		{ConditionType.BreakFallStone, typeof(ConditionType125)},
		{ConditionType.BreakEnemyBubble, typeof(ConditionType126)},
		{ConditionType.TrigShyPlant, typeof(ConditionType127)},
		{ConditionType.HitByFallStoneCount, typeof(ConditionType128)},
		{ConditionType.HitBySporeCount, typeof(ConditionType129)},

		{ConditionType.ActLionSpeed, typeof(ConditionType130)},
		{ConditionType.HitHeroFireDie, typeof(ConditionType131)},
		{ConditionType.HitHeroWaterDie, typeof(ConditionType132)},
		{ConditionType.HitHeroGrassDie, typeof(ConditionType133)},
		{ConditionType.HitHeroGhostDie, typeof(ConditionType134)},
		{ConditionType.HitHeroFlyDie, typeof(ConditionType139)},
		{ConditionType.HitHeroSuperDie, typeof(ConditionType140)},
		{ConditionType.HitEnemyByMissile, typeof(ConditionType135) },
		{ConditionType.HitEnemyByMagnet, typeof(ConditionType136) },
		{ConditionType.UseSliderFull, typeof(ConditionType137) },
		{ConditionType.UseBubbleFull, typeof(ConditionType138) },
        {ConditionType.UseActiveTrunk, typeof(ConditionType141) },
        {ConditionType.NoTrap, typeof(ConditionType503) }, 
        {ConditionType.NoDie, typeof(ConditionType508) },
        {ConditionType.NoPet, typeof(ConditionType514) },
        {ConditionType.NoPetRank1, typeof(ConditionType515) },
        {ConditionType.UseAllProp, typeof(ConditionType520) },
        {ConditionType.CollectionItem700, typeof(ConditionType700) },
        {ConditionType.CollectionItem701, typeof(ConditionType701) },
        {ConditionType.CollectionItem702, typeof(ConditionType702) },
        {ConditionType.CollectionItem703, typeof(ConditionType703) },
        {ConditionType.CollectionItem704, typeof(ConditionType704) }
	};

    /// <summary>
    /// Subclasses raise this with the current progress value (a count, elapsed seconds or a
    /// distance) each time it changes. The call is skipped while it is null, so listeners must
    /// subscribe before events arrive.
    /// </summary>
    public Action<float> OnConditionValueChange;
    /// <summary>
    /// Set by SetCondtionFail. Subclasses read it in GetStatus (ConditionType110 reads it in
    /// isConditionMeet) and swap their progress for a value that reports failure, such as 0 for
    /// counts.
    /// </summary>
    protected bool isConditionFailSet = false;
    /// <summary>
    /// 比较运算符 
    /// </summary>
    public enum TaskRelation {
        /// <summary>
        /// These numbers are what initValues receives as compareType. CheckIsComplete only acts on
        /// Greater (1) and GreaterOrEqual (4), so with the other three the completion event is
        /// never posted.
        /// </summary>
        Greater = 1,    //要求某数值”大于“某目标 
        Less = 2,      //要求某数值”小于“某目标 
        Equal = 3,     //要求某数值”等于“某目标 
        GreaterOrEqual = 4,     //要求某数值”不小于“某目标 
        LessOrEqual = 5,    //要求某数值”不大于“某目标 
    }

    /// <summary>
    /// Running total per hero, filled by AddValue and pre-seeded with zeros for quest type 2;
    /// CalcFinalValue reduces it to one number.
    /// </summary>
    Dictionary<Hero, float> dicValue = new Dictionary<Hero, float>();
    /// <summary>
    /// 完成这个任务应该采用哪种比较方式
    /// </summary>
    int CompareType;
    /// <summary>
    /// CompareType and TargetVal drive only CheckIsComplete; subclasses keep their own target field
    /// for isConditionMeet.
    /// </summary>
    int TargetVal;

    /// <summary>
    /// Latches after the first passing check, so EVENT_TASK_COMPLETE goes out at most once per
    /// instance.
    /// </summary>
    bool isComplete = false;
    public const string EVENT_TASK_COMPLETE = "onStarTaskComplete";
    /// <summary>
    /// For quest type 2, where CalcFinalValue takes the minimum, every friendly hero starts at 0 so
    /// a hero that never scores still counts. With one hero at 3 and another unscored, the minimum
    /// is 0, not 3. This must run at most once, since Dictionary.Add throws on a hero already
    /// present.
    /// </summary>
    public virtual void onPlayerTriggerStart() {
        int n = Quest4stage.Instance[TaskID].type;
        if (n == 2) {
            var arrHero = ClientBattleManager.Instance.Heros;
            for (int i = 0; i < arrHero.Count; i++) {
                if (arrHero[i].IsFriend(Player.Instance)) {
                    dicValue.Add(arrHero[i], 0);
                }
            }
        }
    }
    /// <summary>
    /// Subclasses call this first and then copy val into their own target field.
    /// </summary>
    public virtual void initValues(int compareType, int val) {
        SparkNotification.Instance.AddListener(this, "onPlayerTriggerStart");
        CompareType = compareType;
        TargetVal = val;
    }
    public virtual void SetCondtionFail() {
        isConditionFailSet = true;
    }


    public abstract bool isConditionMeet();
    public abstract LevelConditionStatus GetStatus();
    /// <summary>
    /// Key into Quest4stage for the aggregation type, and the payload of EVENT_TASK_COMPLETE.
    /// </summary>
    public abstract string TaskID { get; }

    /// <summary>
    /// The first credit for a hero creates its entry and later ones add to it, so totals accumulate
    /// over the whole race.
    /// </summary>
    protected void AddValue(Hero hero, float value) {
        if (dicValue.ContainsKey(hero))
            dicValue[hero] += value;
        else
            dicValue.Add(hero, value);
    }

    /// <summary>
    /// Example: with Greater and target 3, a value of 3 fails and 4 completes; with GreaterOrEqual,
    /// 3 already completes.
    /// </summary>
    private void CheckIsComplete(float finalVal) {
        if (isComplete) {
            return;
        }
        if (CompareType == 1 && finalVal > TargetVal) {
            isComplete = true;
            this.PostEvent(EVENT_TASK_COMPLETE, EVENT_TASK_COMPLETE, TaskID);
        }
        if (CompareType == 4 && finalVal >= TargetVal) {
            isComplete = true;
            this.PostEvent(EVENT_TASK_COMPLETE, EVENT_TASK_COMPLETE, TaskID);
        }
    }
    /// <summary>
    /// Quest type 0 takes the player's own total, 1 sums all heroes, 2 takes the minimum and 3 the
    /// maximum. With Player at 2 and an ally at 5 these give 2, 7, 2 and 5. Each of these branches
    /// runs CheckIsComplete, so completion fires as soon as progress crosses the target.
    /// </summary>
    protected float CalcFinalValue() {
        int n = Quest4stage.Instance[TaskID].type;
        float val = 0;
        switch (n) {
            case 0: //玩家
                if (dicValue.ContainsKey(Player.Instance)) {
                    val = dicValue[Player.Instance];
                    CheckIsComplete(val);
                    return val;
                }
                else {
                    // The player has no entry yet, so 0 is returned without a completion check.
                    return 0;
                }
            case 1: //所有人
                val = dicValue.Sum(s => s.Value);
                CheckIsComplete(val);
                return val;
            case 2: //任意人大于
                val = dicValue.Min(s => s.Value);//任意人大于
                CheckIsComplete(val);
                return val;
            //任意人小于
            case 3:
                val = dicValue.Max(s => s.Value);//任意人小于
                CheckIsComplete(val);
                return val;
            // Unknown quest types report 0 and never complete.
            default:
                return 0;
        }
    }
}
