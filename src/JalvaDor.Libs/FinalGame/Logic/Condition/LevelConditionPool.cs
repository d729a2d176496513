/*
 * Defines level-goal trackers, one class per numeric condition type, each watching game events and
 * keeping a counter or a timer. A typical tracker registers for one event in Awake or Start, keeps
 * only heroes that IsFriend reports as friends of Player.Instance, passes one unit to the base
 * AddValue, copies the truncated CalcFinalValue result into its own field and raises
 * OnConditionValueChange with it. initValues stores the configured goal in target, isConditionMeet
 * compares the field with it, and GetStatus packs the type number and the value into a
 * LevelConditionStatus. When isConditionFailSet is set, GetStatus first overwrites the field, so
 * later isConditionMeet calls also see the overwritten value.
 */
using System.Collections.Generic;
using UnityEngine;
using Spark;

/// <summary>
/// Counts slider starts by friendly heroes and is met once count reaches target, which defaults to
/// 5 until initValues replaces it.
/// </summary>
public class ConditionType117 : ConditionBase
{
    public int count = 0;
    public int target = 5;

    public override string TaskID
    {
        get { return "117"; }
    }

    public void Start()
    {
        SparkNotification.Instance.AddListener(this, SliderBegin.EVENT_ON_SLIDER);
    }

    /// <summary>
    /// Runs once per slider-start event. Non-friendly users change nothing and raise no
    /// notification.
    /// </summary>
    public void onUseSlider(SparkEvent e)
    {
        // The event argument is cast directly to Hero, so an argument of any other type throws
        // InvalidCastException here.
        Hero user = (Hero)e.arg;
        if (user.IsFriend(Player.Instance))
        {
            AddValue(user, 1);
            // count is read back from CalcFinalValue after each AddValue rather than incremented
            // here, so how values added per hero combine is decided in the base class. The cast
            // truncates, so a total of 4.9 gives 4.
            this.count = (int)this.CalcFinalValue();
            // Listeners receive the new count as a float. The null check skips the call when
            // nothing has subscribed.
            if (OnConditionValueChange != null)
            {
                OnConditionValueChange((float)this.count);
            }
        }
    }

    public override void initValues(int compareType, int val)
    {
        // base.initValues runs first and target is overwritten afterwards, so the default of 5
        // only stays if initValues is never called.
        base.initValues(compareType, val);
        target = val;  // target of second display
    }

    public override bool isConditionMeet()
    {
        // Met at or above target: with target 5, counts 5 and 6 are met and 4 is not. A target of
        // 0 or less is met from the start.
        return count >= target;
    }

    public override RalbeTia.Models.LevelConditionStatus GetStatus()
    {
        // A failed level forces count to 0 before reporting. Because the field itself changes, a
        // later isConditionMeet also sees 0 and returns false for any positive target.
        if (isConditionFailSet)
        {
            count = 0;
        }

        // The status carries the raw count next to the fixed type number 117.
        RalbeTia.Models.LevelConditionStatus tmStatus = new RalbeTia.Models.LevelConditionStatus();
        tmStatus.Type = 117;
        tmStatus.Status = count;
        return tmStatus;
    }
}


/// <summary>
/// Same counter shape as ConditionType117, but it counts bubble uses by friendly heroes.
/// </summary>
public class ConditionType118 : ConditionBase
{
    public int count = 0;
    public int target = 5;

    public override string TaskID
    {
        get { return "118"; }
    }

    public void Start()
    {
        SparkNotification.Instance.AddListener(this, FlyBubbleEffect.EVENT_ON_USE_BUBBLE);
    }

    public void onUseBubble(SparkEvent e)
    {
        // The argument is read as the hero that used the bubble. Heroes for which
        // IsFriend(Player.Instance) is false are ignored.
        Hero user = (Hero)e.arg;
        if (user.IsFriend(Player.Instance))
        {
            // AddValue is keyed by the hero, and count is then read back from CalcFinalValue. Uses
            // by several friendly heroes therefore meet in one total, combined as the base class
            // decides.
            AddValue(user, 1f);
            this.count = (int)this.CalcFinalValue();

            if (OnConditionValueChange != null)
                OnConditionValueChange(this.count);
        }
    }

    public override void initValues(int compareType, int val)
    {
        base.initValues(compareType, val);
        target = val;  // target of second display
    }

    public override bool isConditionMeet()
    {
        return count >= target;
    }

    public override RalbeTia.Models.LevelConditionStatus GetStatus()
    {
        // Reset to 0 on failure, as in the other conditions whose goal is to reach target.
        if (isConditionFailSet)
        {
            count = 0;
        }

        RalbeTia.Models.LevelConditionStatus tmStatus = new RalbeTia.Models.LevelConditionStatus();
        tmStatus.Type = 118;
        tmStatus.Status = count;
        return tmStatus;
    }
}

/// <summary>
/// Counts trap effects applied by friendly heroes and uses IsTrapProp to decide which effects
/// qualify. ConditionType503 inherits this class and reuses that check.
/// </summary>
public class ConditionType119 : ConditionBase
{
    public int count = 0;
    public int target = 5;

    public override string TaskID
    {
        get { return "119"; }
    }

    public void Start()
    {
        SparkNotification.Instance.AddListener(this, Hero.EFFECT_ADD);
    }

    /// <summary>
    /// Virtual so that ConditionType503 can count by the hero the effect lands on instead of the
    /// hero that owns it.
    /// </summary>
    virtual public void onEffectAdd(SparkEvent e)
    {
        DebuffEffectData data = (DebuffEffectData)e.arg;
        // Filters on the effect's owner, so the credit goes to the hero who applied the effect,
        // not the one it hit.
        if (data.owner.IsFriend(Player.Instance))
        {
            if (IsTrapProp(data))
            {
                AddValue(data.owner, 1f);
                this.count = (int)CalcFinalValue();

                if (OnConditionValueChange != null)
                    OnConditionValueChange(this.count);
            }
        }
    }

    /// <summary>
    /// Returns true for debuffType 4 whatever the owner, and for debuffType 1 only when the owner's
    /// HeroConfigId is 100. For example, type 1 from a hero with config id 99 gives false, and any
    /// other debuffType gives false.
    /// </summary>
    protected bool IsTrapProp(DebuffEffectData data)
    {
        if (data.debuffType == 4)
        {
            return true;
        }
        else if (data.debuffType == 1)
        {
            if (data.owner.heroAttr.HeroConfigId == 100)
            {
                return true;
            }
        }
        return false;
    }


    public override void initValues(int compareType, int val)
    {
        // Subclasses that do not override initValues, such as ConditionType503, get target set
        // here.
        base.initValues(compareType, val);
        target = val;  // target of second display
    }

    public override bool isConditionMeet()
    {
        return count >= target;
    }

    public override RalbeTia.Models.LevelConditionStatus GetStatus()
    {
        // Zeroing count here also makes isConditionMeet false for any positive target.
        if (isConditionFailSet)
        {
            count = 0;
        }

        RalbeTia.Models.LevelConditionStatus tmStatus = new RalbeTia.Models.LevelConditionStatus();
        tmStatus.Type = 119;
        tmStatus.Status = count;
        return tmStatus;
    }
}

/// <summary>
/// Counts box crashes of crashType 2 caused by friendly heroes. The default target is 10 rather
/// than 5, and ConditionType121 reuses these fields and the registration.
/// </summary>
public class ConditionType120 : ConditionBase
{
    public int count = 0;
    public int target = 10;

    public override string TaskID
    {
        get { return "120"; }
    }

    void Awake()
    {
        // Registers in Awake, which Unity runs before Start, unlike most classes here, which
        // register in Start.
        SparkNotification.Instance.AddListener(this, CrashBox.BOX_CRASH);
    }

    /// <summary>
    /// Virtual so that ConditionType121 can change which crash type is counted.
    /// </summary>
    virtual public void onBoxCrashed(SparkEvent e)
    {
        EvtCrashData data = (EvtCrashData)e.arg;
        if (data.owner.IsFriend(Player.Instance))
        {
            // Only crashType 2 counts here. Events of any other crash type pass through without
            // effect.
            if (data.crashType == 2)
            {
                AddValue(data.owner, 1f);
                this.count = (int)CalcFinalValue();

                if (OnConditionValueChange != null)
                    OnConditionValueChange(this.count);
            }
        }
    }

    public override void initValues(int compareType, int val)
    {
        base.initValues(compareType, val);
        target = val;  // target of second display
    }

    public override bool isConditionMeet()
    {
        return count >= target;
    }


    public override RalbeTia.Models.LevelConditionStatus GetStatus()
    {
        if (isConditionFailSet)
        {
            count = 0;
        }

        RalbeTia.Models.LevelConditionStatus tmStatus = new RalbeTia.Models.LevelConditionStatus();
        tmStatus.Type = 120;
        tmStatus.Status = count;
        return tmStatus;
    }
}

/// <summary>
/// Inherits count, target (default 10), the Awake registration, initValues and isConditionMeet from
/// ConditionType120. It changes only the counted crash type and the reported type number.
/// </summary>
public class ConditionType121 : ConditionType120
{
    public override string TaskID
    {
        get { return "121"; }
    }

    public override void onBoxCrashed(SparkEvent e)
    {
        EvtCrashData data = (EvtCrashData)e.arg;
        if (data.owner.IsFriend(Player.Instance))
        {
            // Only crashType 1 counts, so crashType 2 events, which the parent counts, are ignored
            // here.
            if (data.crashType == 1)
            {
                AddValue(data.owner, 1f);
                this.count = (int)CalcFinalValue();

                if (OnConditionValueChange != null)
                    OnConditionValueChange(this.count);
            }
        }
    }

    public override RalbeTia.Models.LevelConditionStatus GetStatus()
    {
        if (isConditionFailSet)
        {
            // Writes the inherited count field, so the parent's isConditionMeet sees 0 afterwards.
            count = 0;
        }

        RalbeTia.Models.LevelConditionStatus tmStatus = new RalbeTia.Models.LevelConditionStatus();
        tmStatus.Type = 121;
        tmStatus.Status = count;
        return tmStatus;
    }
}

/// <summary>
/// Counts effects of debuffType 6 owned by friendly heroes. ConditionType135 and ConditionType136
/// inherit this class and swap in other debuff types.
/// </summary>
public class ConditionType122 : ConditionBase
{
    public int count = 0;
    public int target = 5;

    public override string TaskID
    {
        get { return "122"; }
    }

    public void Start()
    {
        SparkNotification.Instance.AddListener(this, Hero.EFFECT_ADD);
    }

    /// <summary>
    /// Virtual so that subclasses can replace the debuffType filter while keeping the Start
    /// registration.
    /// </summary>
    virtual public void onEffectAdd(SparkEvent e)
    {
        DebuffEffectData data = (DebuffEffectData)e.arg;
        if (data.owner.IsFriend(Player.Instance))
        {
            if (data.debuffType == 6)
            {
                AddValue(data.owner, 1f);
                this.count = (int)CalcFinalValue();

                if (OnConditionValueChange != null)
                    OnConditionValueChange(this.count);
            }
        }
    }

    public override void initValues(int compareType, int val)
    {
        base.initValues(compareType, val);
        target = val;  // target of second display
    }

    public override bool isConditionMeet()
    {
        return count >= target;
    }

    public override RalbeTia.Models.LevelConditionStatus GetStatus()
    {
        if (isConditionFailSet)
        {
            count = 0;
        }

        RalbeTia.Models.LevelConditionStatus tmStatus = new RalbeTia.Models.LevelConditionStatus();
        tmStatus.Type = 122;
        tmStatus.Status = count;
        return tmStatus;
    }
}


/// <summary>
/// Builds on ConditionType107, whose count field and other members it uses. It counts friendly uses
/// of PropType.Speed props and reports type 123.
/// </summary>
public class ConditionType123 : ConditionType107
{
    public override string TaskID
    {
        get { return "123"; }
    }

    /// <summary>
    /// Takes a Notification rather than a SparkEvent: the sender is the hero and the data is an
    /// index into that hero's CurrentProp.
    /// </summary>
    private void OnPlayerUsePropEvt(Notification e)
    {
        Hero user = (Hero)(e.sender as MonoBehaviour);
        if (user.IsFriend(Player.Instance))
        {
            // The boxed int in e.data selects the CurrentProp slot whose prop is checked at the
            // moment of the event.
            int idx = (int)e.data;
            PropBase prop = user.CurrentProp[idx];
            if (prop.propType == PropType.Speed)
            {
                AddValue(user, 1f);
                this.count = (int)CalcFinalValue();

                if (OnConditionValueChange != null)
                    OnConditionValueChange(this.count);
            }
        }
    }

    /// <summary>
    /// Type 123 is reported even though the counting fields come from ConditionType107.
    /// </summary>
    public override RalbeTia.Models.LevelConditionStatus GetStatus()
    {
        if (isConditionFailSet)
        {
            count = 0;
        }

        RalbeTia.Models.LevelConditionStatus tmStatus = new RalbeTia.Models.LevelConditionStatus();
        tmStatus.Type = 123;
        tmStatus.Status = count;
        return tmStatus;
    }
}

/// <summary>
/// Counts distinct spores hit by traps whose owner is friendly, crediting that trap owner.
/// </summary>
public class ConditionType124 : ConditionBase
{
    public int count = 0;
    public int target = 5;

    /// <summary>
    /// Spores already counted, so each spore adds at most one to count however many trap hits it
    /// takes. Contains scans this list linearly.
    /// </summary>
    List<Spore> spores = new List<Spore>();

    public override string TaskID
    {
        get { return "124"; }
    }

    public void Start()
    {
        SparkNotification.Instance.AddListener(this, Spore.EVENT_SPORE_HIT_BY_TRAP);
    }

    public void onHitByTrap(SparkEvent e)
    {
        EventSporeHitData data = (EventSporeHitData)e.arg;
        if (data.trap.owner.IsFriend(Player.Instance))
        {
            // Repeated hits on the same spore are ignored: one spore hit three times counts once.
            if (!spores.Contains(data.spore))
            {
                AddValue(data.trap.owner, 1f);
                this.count = (int)CalcFinalValue();
                // Added only after counting. This class never clears the list, so a spore stays
                // excluded for the life of this object.
                spores.Add(data.spore);

                if (OnConditionValueChange != null)
                    OnConditionValueChange(this.count);
            }
        }
    }

    public override void initValues(int compareType, int val)
    {
        base.initValues(compareType, val);
        target = val;  // target of second display
    }

    public override bool isConditionMeet()
    {
        return count >= target;
    }

    public override RalbeTia.Models.LevelConditionStatus GetStatus()
    {
        if (isConditionFailSet)
        {
            count = 0;
        }

        RalbeTia.Models.LevelConditionStatus tmStatus = new RalbeTia.Models.LevelConditionStatus();
        tmStatus.Type = 124;
        tmStatus.Status = count;
        return tmStatus;
    }
}


/// <summary>
/// Counts every falling-stone break credited to a friendly owner. ConditionType128 listens to the
/// same event but counts only breaks that hit a hero.
/// </summary>
public class ConditionType125 : ConditionBase
{
    public int count = 0;
    public int target = 5;

    public override string TaskID
    {
        get { return "125"; }
    }

    public void Start()
    {
        SparkNotification.Instance.AddListener(this, FallDownStoneTrig.EVENT_ON_FALL_STONE_BREAK);
    }

    public void onFallStoneBreak(SparkEvent e)
    {
        EvtBreakStoneData data = (EvtBreakStoneData)e.arg;
        // The owner in the event data decides both the friend check and which hero AddValue
        // credits.
        if (data.owner.IsFriend(Player.Instance))
        {
            AddValue(data.owner, 1f);
            this.count = (int)CalcFinalValue();

            if (OnConditionValueChange != null)
                OnConditionValueChange(this.count);
        }
    }

    public override void initValues(int compareType, int val)
    {
        base.initValues(compareType, val);
        target = val;  // target of second display
    }

    public override bool isConditionMeet()
    {
        return count >= target;
    }

    public override RalbeTia.Models.LevelConditionStatus GetStatus()
    {
        if (isConditionFailSet)
        {
            count = 0;
        }

        RalbeTia.Models.LevelConditionStatus tmStatus = new RalbeTia.Models.LevelConditionStatus();
        tmStatus.Type = 125;
        tmStatus.Status = count;
        return tmStatus;
    }
}

/// <summary>
/// Counts bubble-break events whose hero is friendly.
/// </summary>
public class ConditionType126 : ConditionBase
{
    public int count = 0;
    public int target = 5;

    public override string TaskID
    {
        get { return "126"; }
    }

    public void Start()
    {
        SparkNotification.Instance.AddListener(this, FlyBubbleEffect.EVENT_ON_BUBBLE_BREAK);
    }

    public void onBubbleBreak(SparkEvent e)
    {
        // The argument is cast directly to Hero, and that hero gets the credit.
        Hero hero = (Hero)e.arg;
        if (hero.IsFriend(Player.Instance))
        {
            AddValue(hero, 1f);
            this.count = (int)CalcFinalValue();

            if (OnConditionValueChange != null)
                OnConditionValueChange(this.count);
        }
    }

    public override void initValues(int compareType, int val)
    {
        base.initValues(compareType, val);
        target = val;  // target of second display
    }

    public override bool isConditionMeet()
    {
        return count >= target;
    }

    public override RalbeTia.Models.LevelConditionStatus GetStatus()
    {
        if (isConditionFailSet)
        {
            count = 0;
        }

        RalbeTia.Models.LevelConditionStatus tmStatus = new RalbeTia.Models.LevelConditionStatus();
        tmStatus.Type = 126;
        tmStatus.Status = count;
        return tmStatus;
    }
}

/// <summary>
/// Counts distinct shy plants stood on by friendly heroes, identifying each plant by the object
/// that sent the event.
/// </summary>
public class ConditionType127 : ConditionBase
{
    public int count = 0;
    public int target = 5;

    /// <summary>
    /// Plants already counted, keyed by the sending MonoBehaviour, so a second friendly hero
    /// standing on the same plant adds nothing.
    /// </summary>
    private List<MonoBehaviour> shyPlant = new List<MonoBehaviour>();

    public override string TaskID
    {
        get { return "127"; }
    }

    public void Start()
    {
        SparkNotification.Instance.AddListener(this, ShyPlant.EVENT_ON_STANDON_SHYPLANT);
    }

    public void onStandOnShyPlant(SparkEvent e)
    {
        Hero hero = (Hero)e.arg;
        if (hero.IsFriend(Player.Instance))
        {
            // The sender is cast to MonoBehaviour. A sender of another type throws
            // InvalidCastException.
            if (!shyPlant.Contains((MonoBehaviour)e.sender))
            {
                AddValue(hero, 1f);
                this.count = (int)CalcFinalValue();
                this.shyPlant.Add((MonoBehaviour)e.sender);

                if (OnConditionValueChange != null)
                    OnConditionValueChange(this.count);
            }
        }
    }

    public override void initValues(int compareType, int val)
    {
        base.initValues(compareType, val);
        target = val;  // target of second display
    }

    public override bool isConditionMeet()
    {
        return count >= target;
    }

    public override RalbeTia.Models.LevelConditionStatus GetStatus()
    {
        if (isConditionFailSet)
        {
            count = 0;
        }

        RalbeTia.Models.LevelConditionStatus tmStatus = new RalbeTia.Models.LevelConditionStatus();
        tmStatus.Type = 127;
        tmStatus.Status = count;
        return tmStatus;
    }
}

/// <summary>
/// Counts falling-stone breaks by friendly owners that hit a hero, and is met while that count
/// stays below target.
/// </summary>
public class ConditionType128 : ConditionBase
{
    public int count = 0;
    public int target = 5;

    public override string TaskID
    {
        get { return "128"; }
    }

    public void Start()
    {
        SparkNotification.Instance.AddListener(this, FallDownStoneTrig.EVENT_ON_FALL_STONE_BREAK);
    }

    public void onFallStoneBreak(SparkEvent e)
    {
        EvtBreakStoneData data = (EvtBreakStoneData)e.arg;
        if (data.owner.IsFriend(Player.Instance))
        {
            // Only breaks with isHitHero set count.
            if (data.isHitHero)
            {
                AddValue(data.owner, 1f);
                this.count = (int)CalcFinalValue();

                if (OnConditionValueChange != null)
                    OnConditionValueChange(this.count);
            }
        }
    }

    public override void initValues(int compareType, int val)
    {
        base.initValues(compareType, val);
        target = val;  // target of second display
    }

    /// <summary>
    /// The comparison is inverted: with target 5, counts 0 to 4 are met and 5 is not. With target 0
    /// it is never met.
    /// </summary>
    public override bool isConditionMeet()
    {
        //  关卡条件设为失败,当做人满足条件
        //      先把条件设为最大,条件达成,
        return count < target;
    }

    public override RalbeTia.Models.LevelConditionStatus GetStatus()
    {
        if (isConditionFailSet)
        {
            // int.MaxValue is never below target, so after a failure this condition stays unmet
            // and the status reports 2147483647.
            count = int.MaxValue;
        }

        RalbeTia.Models.LevelConditionStatus tmStatus = new RalbeTia.Models.LevelConditionStatus();
        tmStatus.Type = 128;
        tmStatus.Status = count;
        return tmStatus;
    }
}

/// <summary>
/// Counts spore hits on friendly heroes and, like ConditionType128, is met only while the count
/// stays below target.
/// </summary>
public class ConditionType129 : ConditionBase
{
    public int count = 0;
    public int target = 5;

    public override string TaskID
    {
        get { return "129"; }
    }

    public void Start()
    {
        SparkNotification.Instance.AddListener(this, Spore.EVENT_HIT_BY_SPORE);
    }

    public void onHitBySpore(SparkEvent e)
    {
        Hero hero = (Hero)e.arg;
        if (hero.IsFriend(Player.Instance))
        {
            AddValue(hero, 1f);
            this.count = (int)CalcFinalValue();

            if (OnConditionValueChange != null)
                OnConditionValueChange(this.count);
        }
    }

    public override void initValues(int compareType, int val)
    {
        base.initValues(compareType, val);
        target = val;  // target of second display
    }

    /// <summary>
    /// Inverted like ConditionType128: each spore hit brings the condition closer to failing.
    /// </summary>
    public override bool isConditionMeet()
    {
        //  关卡条件设为失败,当做人满足条件
        //      先把条件设为最大,条件达成,
        return count < target;
    }

    public override RalbeTia.Models.LevelConditionStatus GetStatus()
    {
        if (isConditionFailSet)
        {
            // Forcing the maximum makes count < target false for every target.
            count = int.MaxValue;
        }

        RalbeTia.Models.LevelConditionStatus tmStatus = new RalbeTia.Models.LevelConditionStatus();
        tmStatus.Type = 129;
        tmStatus.Status = count;
        return tmStatus;
    }
}

/// <summary>
/// Builds up time while friendly heroes have a pet, in whole-second ticks driven by Update, and is
/// met once the total reaches target.
/// </summary>
public class ConditionType130 : ConditionBase
{
    /// <summary>
    /// Holds CalcFinalValue's result without truncation. GetStatus truncates it, and on failure
    /// resets it to 0.
    /// </summary>
    private float duration = 0;
    private int target = 0;

    /// <summary>
    /// Friendly heroes whose Mount reported OnPetAdded and that have not yet been removed. Only the
    /// keys drive the ticks in Update.
    /// </summary>
    private Dictionary<Hero, float> dicStartTime = new Dictionary<Hero, float>();
    /// <summary>
    /// Time of the last tick. It starts at 0 and does not move while the dictionary is empty.
    /// </summary>
    private float lastUpdateTime;

    public override string TaskID
    {
        get { return "130"; }
    }

    /// <summary>
    /// Finishing is observed on two channels: a NotificationCenter observer that drops
    /// Player.Instance, and a SparkEvent listener that drops any friendly hero that finishes.
    /// </summary>
    void Awake()
    {
        NotificationCenter.DefaultCenter().AddObserver(this, "OnPetAdded");
        NotificationCenter.DefaultCenter().AddObserver(this, "OnPetRemoved");
        SparkNotification.Instance.AddListener(this, EvtType.OnPlayerFinishGame);
        NotificationCenter.DefaultCenter().AddObserver(this, "OnPlayerFinishGame");
    }

    /// <summary>
    /// Removes only Player.Instance, whatever the notification carries.
    /// </summary>
    void OnPlayerFinishGame(Notification e)
    {
        if (dicStartTime.ContainsKey(Player.Instance))
        {
            dicStartTime.Remove(Player.Instance);
        }
    }

    /// <summary>
    /// A friendly hero that finishes stops gaining time. A hero with no entry is left as it is.
    /// </summary>
    public void onPlayerFinishGame(SparkEvent e)
    {
        EndPointCheck.EndPointColInfo data = (EndPointCheck.EndPointColInfo)e.arg;
        if (data.hero.IsFriend(Player.Instance))
        {
            if (dicStartTime.ContainsKey(data.hero))
            {
                dicStartTime.Remove(data.hero);
            }
        }
    }

    void OnPetAdded(Notification e)
    {
        Hero user = ((Mount)e.sender).owner;
        if (user.IsFriend(Player.Instance))
        {
			// A hero already present is logged with SparkLog.LogError and keeps its entry, so a
			// repeated add does not reset it.
			if(!dicStartTime.ContainsKey(user)) {
				dicStartTime.Add(user, Time.time);		
			} else {
				SparkLog.LogError(this + "," + user);
			}
        }
    }

    void OnPetRemoved(Notification e)
    {
        Hero user = ((Mount)e.sender).owner;
        if (user.IsFriend(Player.Instance))
        {
            if (dicStartTime.ContainsKey(user))
            {
                dicStartTime.Remove(user);
            }
        }
    }

    void Update()
    {
        // With nobody tracked there is nothing to tick. Because lastUpdateTime stays where it was,
        // the first tick after a new entry can fire at once: last tick at 10 s and a pet added at
        // 25 s gives a tick at 25 s.
        if (dicStartTime.Count <= 0)
            return;
        // At most one tick per frame, and only after at least 1 second. A 2.5 s gap between frames
        // still yields a single tick, not two.
        if (Time.time - lastUpdateTime >= 1f)
        {
            foreach (var item in dicStartTime)
            {
                // Each tracked hero receives 1f per tick, so two friendly heroes with pets both
                // gain a unit in the same tick.
                AddValue(item.Key, 1f);
            }
            // Read once per tick after all additions, so listeners see one update per tick rather
            // than one per hero.
            duration = CalcFinalValue();

            if (OnConditionValueChange != null)
                OnConditionValueChange(this.duration);

            lastUpdateTime = Time.time;
        }
    }

    public override void initValues(int compareType, int val)
    {
        base.initValues(compareType, val);
        target = val;  // target of second display
    }

    public override bool isConditionMeet()
    {
        // Compares the float duration with the int target: 9.0 against 10 is not met and 10.0 is.
        return duration >= target;
    }

    public override RalbeTia.Models.LevelConditionStatus GetStatus()
    {
        if (isConditionFailSet)
        {
            // Clearing duration also makes isConditionMeet false for any positive target.
            duration = 0;
        }

        RalbeTia.Models.LevelConditionStatus tmStatus = new RalbeTia.Models.LevelConditionStatus();
        tmStatus.Type = 130;
        // Truncates, so a duration of 12.7 reports 12.
        tmStatus.Status = (int)duration;
        return tmStatus;
    }
}

/// <summary>
/// Counts deaths of AI heroes whose AIView equals heroView when the effect owner is friendly.
/// Subclasses choose a different view in initValues.
/// </summary>
public class ConditionType131 : ConditionBase
{
    public int count;
    public int target = 10;

    /// <summary>
    /// Set only in initValues. Before that it holds the type's default value, so events arriving
    /// earlier are compared against that default.
    /// </summary>
    protected HeroView heroView;


    public override string TaskID
    {
        get { return "131"; }
    }

    void Awake()
    {
        SparkNotification.Instance.AddListener(this, Hero.EFFECT_ADD);
    }

    public void onEffectAdd(SparkEvent e)
    {
        DebuffEffectData data = (DebuffEffectData)e.arg;
        // All three parts must hold: the effect killed its target, the target is an AI, and that
        // AI's view matches heroView. Only then is the owner who caused it checked for
        // friendliness.
        if (data.isDie && data.target is AI && ((AI)data.target).AIView == heroView)
        {
            if (data.owner.IsFriend(Player.Instance))
            {
                AddValue(data.owner, 1f);
                this.count = (int)CalcFinalValue();

                if (OnConditionValueChange != null)
                    OnConditionValueChange(this.count);
            }
        }
    }

    public override void initValues(int compareType, int val)
    {
        base.initValues(compareType, val);
        // Set after base.initValues. Subclasses call this method first and then replace heroView,
        // so their value wins.
        heroView = HeroView.HeroFire;
        target = val;  // target of second display
    }

    public override bool isConditionMeet()
    {
        return count >= target;
    }

    public override RalbeTia.Models.LevelConditionStatus GetStatus()
    {
        if (isConditionFailSet)
        {
            count = 0;
        }

        RalbeTia.Models.LevelConditionStatus tmStatus = new RalbeTia.Models.LevelConditionStatus();
        tmStatus.Type = 131;
        tmStatus.Status = count;
        return tmStatus;
    }
}

/// <summary>
/// ConditionType131 counting kills of HeroWater AIs and reporting type 132.
/// </summary>
public class ConditionType132 : ConditionType131
{
    public override string TaskID
    {
        get { return "132"; }
    }

    public override void initValues(int compareType, int val)
    {
        // The base call sets HeroFire and target first, then heroView is replaced and target is
        // set again to the same val.
        base.initValues(compareType, val);
        heroView = HeroView.HeroWater;
        target = val;  // target of second display
    }
    public override RalbeTia.Models.LevelConditionStatus GetStatus()
    {
        if (isConditionFailSet)
        {
            count = 0;
        }

        RalbeTia.Models.LevelConditionStatus tmStatus = new RalbeTia.Models.LevelConditionStatus();
        tmStatus.Type = 132;
        tmStatus.Status = count;
        return tmStatus;
    }
}

/// <summary>
/// ConditionType131 counting kills of HeroGrass AIs and reporting type 133.
/// </summary>
public class ConditionType133 : ConditionType131
{
    public override string TaskID
    {
        get { return "133"; }
    }

    public override void initValues(int compareType, int val)
    {
        base.initValues(compareType, val);
        heroView = HeroView.HeroGrass;
        target = val;
    }

    public override RalbeTia.Models.LevelConditionStatus GetStatus()
    {
        if (isConditionFailSet)
        {
            count = 0;
        }

        RalbeTia.Models.LevelConditionStatus tmStatus = new RalbeTia.Models.LevelConditionStatus();
        tmStatus.Type = 133;
        tmStatus.Status = count;
        return tmStatus;
    }
}

/// <summary>
/// ConditionType131 counting kills of HeroGhost AIs and reporting type 134.
/// </summary>
public class ConditionType134 : ConditionType131
{
    public override string TaskID
    {
        get { return "134"; }
    }

    public override void initValues(int compareType, int val)
    {
        base.initValues(compareType, val);
        heroView = HeroView.HeroGhost;
        target = val;  // target of second display
    }

    public override RalbeTia.Models.LevelConditionStatus GetStatus()
    {
        if (isConditionFailSet)
        {
            count = 0;
        }

        RalbeTia.Models.LevelConditionStatus tmStatus = new RalbeTia.Models.LevelConditionStatus();
        tmStatus.Type = 134;
        tmStatus.Status = count;
        return tmStatus;
    }
}

/// <summary>
/// Reuses ConditionType122's fields, Start registration, initValues and isConditionMeet, counting
/// debuffType 2 instead of 6.
/// </summary>
public class ConditionType135 : ConditionType122
{
    public override string TaskID
    {
        get { return "135"; }
    }

    override public void onEffectAdd(SparkEvent e)
    {
        DebuffEffectData data = (DebuffEffectData)e.arg;
        // Effects without an owner are dropped before IsFriend is called on the owner.
        if (data.owner == null) return;
        if (data.owner.IsFriend(Player.Instance))
        {
            if (data.debuffType == 2)
            {
                AddValue(data.owner, 1f);
                this.count = (int)CalcFinalValue();

                if (OnConditionValueChange != null)
                    OnConditionValueChange(this.count);
            }
        }
    }

    public override RalbeTia.Models.LevelConditionStatus GetStatus()
    {
        if (isConditionFailSet)
        {
            count = 0;
        }

        RalbeTia.Models.LevelConditionStatus tmStatus = new RalbeTia.Models.LevelConditionStatus();
        tmStatus.Type = 135;
        tmStatus.Status = count;
        return tmStatus;
    }
}

/// <summary>
/// Reuses ConditionType122 entirely except for the handler, counting debuffType 5 instead of 6.
/// </summary>
public class ConditionType136 : ConditionType122
{
    public override string TaskID
    {
        get { return "136"; }
    }

    public override void onEffectAdd(SparkEvent e)
    {
        DebuffEffectData data = (DebuffEffectData)e.arg;
        if (data.owner.IsFriend(Player.Instance))
        {
            // Only debuffType 5 counts, so the parent's debuffType 6 is not counted by this class.
            if (data.debuffType == 5)
            {
                AddValue(data.owner, 1f);
                this.count = (int)CalcFinalValue();

                if (OnConditionValueChange != null)
                    OnConditionValueChange(this.count);
            }
        }
    }

    public override RalbeTia.Models.LevelConditionStatus GetStatus()
    {
        if (isConditionFailSet)
        {
            count = 0;
        }

        RalbeTia.Models.LevelConditionStatus tmStatus = new RalbeTia.Models.LevelConditionStatus();
        tmStatus.Type = 136;
        tmStatus.Status = count;
        return tmStatus;
    }
}

/// <summary>
/// Counts slider-end events for friendly heroes, the counterpart of ConditionType117's slider
/// starts.
/// </summary>
public class ConditionType137 : ConditionBase
{
    public int count = 0;
    public int target = 5;

    public override string TaskID
    {
        get { return "137"; }
    }

    public void Start()
    {
        SparkNotification.Instance.AddListener(this, SliderEnd.EVENT_END_SLIDER);
    }

    /// <summary>
    /// Each friendly slider end adds one unit for that hero.
    /// </summary>
    public void onEndSlider(SparkEvent e)
    {
        Hero hero = (Hero)e.arg;
        if (hero.IsFriend(Player.Instance))
        {
            AddValue(hero, 1f);
            this.count = (int)CalcFinalValue();

            if (OnConditionValueChange != null)
                OnConditionValueChange(this.count);
        }
    }

    public override void initValues(int compareType, int val)
    {
        base.initValues(compareType, val);
        target = val;  // target of second display
    }

    public override bool isConditionMeet()
    {
        return count >= target;
    }

    public override RalbeTia.Models.LevelConditionStatus GetStatus()
    {
        if (isConditionFailSet)
        {
            count = 0;
        }

        RalbeTia.Models.LevelConditionStatus tmStatus = new RalbeTia.Models.LevelConditionStatus();
        tmStatus.Type = 137;
        tmStatus.Status = count;
        return tmStatus;
    }
}

/// <summary>
/// Counts full bubble breaks by friendly heroes and keeps the value in useCount rather than count.
/// </summary>
public class ConditionType138 : ConditionBase
{
    /// <summary>
    /// Plays the role count plays elsewhere: isConditionMeet and GetStatus both read it.
    /// </summary>
    public int useCount = 0;
    public int target = 5;

    public override string TaskID
    {
        get { return "138"; }
    }

    public void Start()
    {
        SparkNotification.Instance.AddListener(this, FlyBubbleEffect.EVENT_ON_BUBBLE_FULL_BREAK);
    }

    public void onBubbleFullBreak(SparkEvent e)
    {
        Hero hero = (Hero)e.arg;
        if (hero.IsFriend(Player.Instance))
        {
            AddValue(hero, 1f);
            this.useCount = (int)CalcFinalValue();

            if (OnConditionValueChange != null)
                OnConditionValueChange(this.useCount);
        }
    }

    public override void initValues(int compareType, int val)
    {
        base.initValues(compareType, val);
        target = val;  // target of second display
    }

    public override bool isConditionMeet()
    {
        return useCount >= target;
    }

    public override RalbeTia.Models.LevelConditionStatus GetStatus()
    {
        if (isConditionFailSet)
        {
            useCount = 0;
        }

        RalbeTia.Models.LevelConditionStatus tmStatus = new RalbeTia.Models.LevelConditionStatus();
        tmStatus.Type = 138;
        tmStatus.Status = useCount;
        return tmStatus;
    }
}

/// <summary>
/// ConditionType131 counting kills of HeroFly AIs and reporting type 139.
/// </summary>
public class ConditionType139 : ConditionType131
{
    public override string TaskID
    {
        get { return "139"; }
    }

    public override void initValues(int compareType, int val)
    {
        base.initValues(compareType, val);
        heroView = HeroView.HeroFly;
        target = val;
    }

    public override RalbeTia.Models.LevelConditionStatus GetStatus()
    {
        if (isConditionFailSet)
        {
            count = 0;
        }

        RalbeTia.Models.LevelConditionStatus tmStatus = new RalbeTia.Models.LevelConditionStatus();
        tmStatus.Type = 139;
        tmStatus.Status = count;
        return tmStatus;
    }
}

/// <summary>
/// ConditionType131 counting kills of HeroSuper AIs and reporting type 140.
/// </summary>
public class ConditionType140 : ConditionType131
{
    public override string TaskID
    {
        get { return "140"; }
    }

    public override void initValues(int compareType, int val)
    {
        base.initValues(compareType, val);
        heroView = HeroView.HeroSuper;
        target = val;  // target of second display
    }

    public override RalbeTia.Models.LevelConditionStatus GetStatus()
    {
        if (isConditionFailSet)
        {
            count = 0;
        }

        RalbeTia.Models.LevelConditionStatus tmStatus = new RalbeTia.Models.LevelConditionStatus();
        tmStatus.Type = 140;
        tmStatus.Status = count;
        return tmStatus;
    }
}

/// <summary>
/// Counts uses of an active trunk by friendly heroes.
/// </summary>
public class ConditionType141 : ConditionBase
{
    public int count = 0;
    public int target = 5;

    public override string TaskID
    {
        get { return "141"; }
    }

    public void Start()
    {
        SparkNotification.Instance.AddListener(this, ActiveTrunk.EVENT_ON_ACTIVETRUNK);
    }

    /// <summary>
    /// The argument is cast directly to Hero, and each friendly use adds one unit for that hero.
    /// </summary>
    public void onUseActiveTrunk(SparkEvent e)
    {
        Hero hero = (Hero)e.arg;
        if (hero.IsFriend(Player.Instance))
        {
            AddValue(hero, 1f);
            this.count = (int)CalcFinalValue();

            if (OnConditionValueChange != null)
                OnConditionValueChange(this.count);
        }
    }

    public override void initValues(int compareType, int val)
    {
        base.initValues(compareType, val);
        target = val;  // target of second display
    }

    public override bool isConditionMeet()
    {
        return count >= target;
    }

    public override RalbeTia.Models.LevelConditionStatus GetStatus()
    {
        if (isConditionFailSet)
        {
            count = 0;
        }

        RalbeTia.Models.LevelConditionStatus tmStatus = new RalbeTia.Models.LevelConditionStatus();
        tmStatus.Type = 141;
        tmStatus.Status = count;
        return tmStatus;
    }
}

//  5:n次任务
public class ConditionType5 : ConditionBase
{
    /// <summary>
    /// Counter of qualifying deaths. target stays 3 because initValues here does not copy val into
    /// it.
    /// </summary>
    public int count = 0;
    public int target = 3;

    public override string TaskID
    {
        get { return "5"; }
    }

    void Awake()
    {
        SparkNotification.Instance.AddListener(this, Hero.EFFECT_ADD);
    }

    public void onEffectAdd(SparkEvent e)
    {
        DebuffEffectData data = (DebuffEffectData)e.arg;
        // Counts effects whose target is a Player and that killed it. There is no friend check and
        // no AddValue: count is simply incremented.
        if (data.target is Player && data.isDie)
        {
            this.count++;
            if (OnConditionValueChange != null)
                OnConditionValueChange(this.count);
        }
    }

    /// <summary>
    /// Only forwards to the base, so the configured val never reaches target.
    /// </summary>
    public override void initValues(int compareType, int val)
    {
        base.initValues(compareType, val);
    }

    public override bool isConditionMeet()
    {
        return count >= target;
    }

    public override RalbeTia.Models.LevelConditionStatus GetStatus()
    {

        if (isConditionFailSet)
        {
            // A failure sets count to 3, which also makes isConditionMeet return true from then on
            // and makes the reported status 1.
            count = 3;
        }

        // The status maps the count downward: 0 gives 3, 1 gives 2, and 2 or more gives 1.
        int tmStatusCount = 0;
        if (count == 0)
        {
            tmStatusCount = 3;
        }
        else if (count == 1)
        {
            tmStatusCount = 2;
        }
        else
        {
            tmStatusCount = 1;
        }

        RalbeTia.Models.LevelConditionStatus tmStatus = new RalbeTia.Models.LevelConditionStatus();
        tmStatus.Type = 5;
        tmStatus.Status = tmStatusCount;
        return tmStatus;
    }
}

/// <summary>
/// Uses ConditionType119's trap check but counts by the hero the effect lands on. It is met only
/// while no such effect has landed on a friendly hero.
/// </summary>
public class ConditionType503 : ConditionType119
{
    public override string TaskID
    {
        get { return "503"; }
    }

    public override void onEffectAdd(SparkEvent e)
    {
        DebuffEffectData data = (DebuffEffectData)e.arg;
        // Filters on data.target rather than data.owner, and AddValue credits that target.
        if (data.target.IsFriend(Player.Instance))
        {
            if (IsTrapProp(data))
            {
                AddValue(data.target, 1f);
                this.count = (int)CalcFinalValue();

                if (OnConditionValueChange != null)
                    OnConditionValueChange(this.count);
            }
        }
    }

    public override bool isConditionMeet()
    {
        // Any counted hit makes the condition unmet. target from initValues plays no part in this
        // comparison.
        return count == 0;
    }

    public override RalbeTia.Models.LevelConditionStatus GetStatus()
    {
        if (isConditionFailSet)
        {
            // int.MaxValue is never 0, so after a failure the condition stays unmet.
            count = int.MaxValue;
        }
        RalbeTia.Models.LevelConditionStatus tmStatus = new RalbeTia.Models.LevelConditionStatus();
        tmStatus.Type = 503;
        tmStatus.Status = count;
        return tmStatus;
    }
}

/// <summary>
/// Counts deaths of friendly heroes and is met only while none have happened.
/// </summary>
public class ConditionType508 : ConditionBase
{
    public int count = 0;
    public int target = 0;

    public override string TaskID
    {
        get { return "508"; }
    }

    public void Start()
    {
        SparkNotification.Instance.AddListener(this, DieEffect.HERO_DIE);
    }

    public void OnHeroDie(SparkEvent evt)
    {
        // as Hero yields null rather than throwing when the argument is not a Hero.
        Hero death = evt.arg as Hero;
        if (death.IsFriend(Player.Instance))
        {
            AddValue(death, 1f);
            this.count = (int)CalcFinalValue();

            if (OnConditionValueChange != null)
                OnConditionValueChange(this.count);
        }
    }

    public override void initValues(int compareType, int val)
    {
        base.initValues(compareType, val);
        target = val;  // target of second display
    }

    public override bool isConditionMeet()
    {
        // target is stored by initValues but not used here: one friendly death is enough to fail.
        return count == 0;
    }

    public override RalbeTia.Models.LevelConditionStatus GetStatus()
    {
        if (isConditionFailSet)
        {
            // Forces the count away from 0, so isConditionMeet returns false from then on.
            count = int.MaxValue;
        }
        RalbeTia.Models.LevelConditionStatus tmStatus = new RalbeTia.Models.LevelConditionStatus();
        tmStatus.Type = 508;
        tmStatus.Status = count;
        return tmStatus;
    }
}

/// <summary>
/// Counts mounts by friendly heroes and is met only while none have happened.
/// </summary>
public class ConditionType514 : ConditionBase
{
    public int count = 0;
    public int target = 0;

    public override string TaskID
    {
        get { return "514"; }
    }

    public void Start()
    {
        SparkNotification.Instance.AddListener(this, Hero.EVENT_PLAYER_MOUNT);
    }

    public void onPlayerMount(SparkEvent e)
    {
        // The hero comes from e.sender, not from e.arg as in most handlers here.
        Hero hero = (Hero)e.sender;
        if (hero.IsFriend(Player.Instance))
        {
            AddValue(hero, 1f);
            this.count = (int)CalcFinalValue();

            if (OnConditionValueChange != null)
                OnConditionValueChange(this.count);
        }
    }

    public override void initValues(int compareType, int val)
    {
        base.initValues(compareType, val);
        target = val;  // target of second display
    }

    public override bool isConditionMeet()
    {
        // A single friendly mount makes this false.
        return count == 0;
    }

    public override RalbeTia.Models.LevelConditionStatus GetStatus()
    {
        if (isConditionFailSet)
        {
            count = int.MaxValue;
        }
        RalbeTia.Models.LevelConditionStatus tmStatus = new RalbeTia.Models.LevelConditionStatus();
        tmStatus.Type = 514;
        tmStatus.Status = count;
        return tmStatus;
    }
}

/// <summary>
/// Becomes unmet if a friendly hero mounts, or if Player.Instance finishes in any place other than
/// 1.
/// </summary>
public class ConditionType515 : ConditionBase
{
    public int count = 0;
    public int target = 0;

    public override string TaskID
    {
        get { return "515"; }
    }

    public void Start()
    {
        SparkNotification.Instance.AddListener(this, Hero.EVENT_PLAYER_MOUNT);
        SparkNotification.Instance.AddListener(this, EvtType.OnPlayerFinishGame);
    }

    public void onPlayerMount(SparkEvent e)
    {
        Hero hero = (Hero)e.sender;
        if (hero.IsFriend(Player.Instance))
        {
            AddValue(hero, 1f);
            this.count = (int)CalcFinalValue();

            if (OnConditionValueChange != null)
                OnConditionValueChange(this.count);
        }
    }

    public void onPlayerFinishGame(SparkEvent e)
    {
        EndPointCheck.EndPointColInfo data = (EndPointCheck.EndPointColInfo)e.arg;
        // Compares with Player.Instance by reference, so only the player's own finish counts here,
        // not a friend's.
        if (data.hero == Player.Instance)
        {
            int order = data.order;
            // Finishing in place 1 leaves count unchanged.
            if (order != 1)
            {
                // Incremented directly, without AddValue or a change notification. Finishing in
                // place 2 raises count from 0 to 1, and isConditionMeet becomes false.
                count++;
            }
        }
    }

    public override void initValues(int compareType, int val)
    {
        base.initValues(compareType, val);
        target = val;  // target of second display
    }

    public override bool isConditionMeet()
    {
        return count == 0;
    }

    public override RalbeTia.Models.LevelConditionStatus GetStatus()
    {
        if (isConditionFailSet)
        {
            // Failure sets count to 1, which is enough to make count == 0 false.
            count = 1;
        }
        RalbeTia.Models.LevelConditionStatus tmStatus = new RalbeTia.Models.LevelConditionStatus();
        tmStatus.Type = 515;
        tmStatus.Status = count;
        return tmStatus;
    }
}

/// <summary>
/// Counts lost chances to use a prop by friendly heroes and is met only while none have been lost.
/// </summary>
public class ConditionType520 : ConditionBase
{
    public int count = 0;
    public int target = 0;

    public override string TaskID
    {
        get { return "520"; }
    }

    public void Start()
    {
        SparkNotification.Instance.AddListener(this, PropBattleMenu.EVENT_LOST_USE_PROP_CHANCE);
    }

    /// <summary>
    /// Each friendly lost chance adds one unit for that hero.
    /// </summary>
    public void onLostUsePropChance(SparkEvent e)
    {
        Hero hero = (Hero)e.arg;
        if (hero.IsFriend(Player.Instance))
        {
            AddValue(hero, 1f);
            this.count = (int)CalcFinalValue();

            if (OnConditionValueChange != null)
                OnConditionValueChange(this.count);
        }
    }

    public override void initValues(int compareType, int val)
    {
        base.initValues(compareType, val);
        target = val;  // target of second display
    }

    public override bool isConditionMeet()
    {
        // A single lost chance fails the condition. target is not part of this comparison.
        return count == 0;
    }

    public override RalbeTia.Models.LevelConditionStatus GetStatus()
    {
        if (isConditionFailSet)
        {
            // Failure sets count to 1, which makes the status 1 and isConditionMeet false.
            count = 1;
        }
        RalbeTia.Models.LevelConditionStatus tmStatus = new RalbeTia.Models.LevelConditionStatus();
        tmStatus.Type = 520;
        tmStatus.Status = count;
        return tmStatus;
    }
}
