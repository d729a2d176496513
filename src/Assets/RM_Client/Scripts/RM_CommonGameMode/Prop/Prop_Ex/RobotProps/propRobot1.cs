/*
 * Props a hero can use (robot, shield and speed tiers and the unique skills), plus the debuff
 * effects placed on heroes. Each useProp calls PropBase.useProp first. It then either applies a
 * named effect to the owner through setPropEffect, or spawns a prefab. Spawning props write a
 * parameter BitStream on the server or in non-PVE clients, instantiate through the server battle
 * manager or the client helper, then copy the owner and values onto the spawned script. Tier
 * subclasses only change name fields before delegating. DebuffEffect supplies the shared zoom,
 * follow-up and stacking rules.
 */
using System.Collections;

using System.Collections.Generic;

using UnityEngine;

using uLink;

/// <summary>
/// 道具1 : 自动机器人. 
/// </summary>
public class propRobot1 : PropBase
{

    /// <summary>
    /// Posted only when the owner is Player.Instance, so AI and remote owners never post it.
    /// </summary>
    public const string EVENT_PLAYER_USE_ROBOT = "onPlayerUseRobot";

    /// <summary>
    /// Filled by CalcAttackValue. It is written first into the network stream and becomes the
    /// spawned Robot's attackValue.
    /// </summary>
    protected float duration;

    /// <summary>
    /// Tier subclasses overwrite both paths in useProp before calling this base, so each tier
    /// spawns its own robot prefab.
    /// </summary>
    protected string prefabPath = "Client/Props/robot1";
    protected string serverPrefab = "Server/Props/robot1";

    public propRobot1()
    {
    }

    /// <summary>
    /// Read from the owner's attributes on every access, so the stream, the log and the Robot
    /// script each read the value current at that moment.
    /// </summary>
    public float StaAttackValue
    {
        get
        {
            return owner.heroAttr.RobotAttackValue;
        }
    }

    /// <summary>
    /// CalcAttackValue must run before the stream is written and before the Robot is set up;
    /// otherwise both carry a stale duration, or 0 on first use.
    /// </summary>
    public override void useProp()
    {
        base.useProp();

        if (owner == Player.Instance)
        {
            this.PostEvent(EVENT_PLAYER_USE_ROBOT, EVENT_PLAYER_USE_ROBOT, null);
        }

        CalcAttackValue();

        BitStream stream = null;
        // The stream stays null in PVE clients. Write order is duration, attack value, then owner
        // view id, and the receiving side must read in that order.
        if (SparkNetwork.isServer || !ClientBattleManager.Instance.IsPVE)
        {
            stream = new BitStream(true);
            stream.Write<float>(duration);
            stream.Write<float>(StaAttackValue);
            stream.Write<NetworkViewID>(owner.networkView.viewID);
        }

        GameObject goPofb = null;
        // The server clones the server prefab locally for its own Robot logic, then separately
        // asks the server battle manager to instantiate the client prefab at the same position
        // with the stream.
        if (SparkNetwork.isServer)
        {
            goPofb = Resources.Load<GameObject>(serverPrefab).Clone(cachedTransform.position, Quaternion.identity);
            owner.battleManager.serverBattleManger.ServerInstantiatePrefab(prefabPath, cachedTransform.position, owner.networkView.viewID, 10, stream);
        }
        else
        {
            // Clients get one object from prefabInstantiate with no parent. Only this branch
            // changes the face, plays sound and logs.
            goPofb = RMDEMO_Client.Instance.prefabInstantiate(prefabPath, serverPrefab, cachedTransform.position, owner.networkView.viewID, null, 10, stream);
            if (owner.faceManager != null)
            {
                owner.faceManager.SetHeroFace(HeroFaceManager.FaceType.Laugh);
            }

            if (owner is Player)
            {
                SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.robot);
            }

            Spark.SparkLog.Log(owner + " use prop:" + this + " attack time = " + duration + ",sta attack value =" + StaAttackValue);
        }

        // goPofb is set on both branches. The Robot receives duration as its attackValue, along
        // with the stamina attack value and the owner.
        Robot robot = goPofb.GetComponent<Robot>();
        robot.attackValue = duration;
        robot.StaAttackValue = StaAttackValue;
        robot.owner = owner;


    }

    /// <summary>
    /// The base tier uses a fixed duration of 1; higher tiers derive it from hero attributes.
    /// </summary>
    protected virtual void CalcAttackValue()
    {
        duration = 1;
    }



    /// <summary>
    /// Inherited by every robot tier and passed to GetPropAttackByAddtion when they scale their
    /// duration.
    /// </summary>
    public override PropType propType
    {
        get
        {
            return PropType.Robot;
        }
    }

}


/// <summary>
/// 道具2 : 自动机器人. 
/// </summary>
public class propRobot2 : propRobot1
{
    public propRobot2()
        : base()
    {
    }


    /// <summary>
    /// Paths must be assigned before base.useProp, because that method reads them when spawning.
    /// </summary>
    public override void useProp()
    {
        prefabPath = "Client/Props/robot2";
        serverPrefab = "Server/Props/robot2";
        base.useProp();
    }

    /// <summary>
    /// GetRobotAttackValue fills the seven-slot addition array by ref. The mesocarp1 slot is cast
    /// to float and scaled by GetPropAttackByAddtion for PropType.Robot. percentAddition starts
    /// null and is not read here.
    /// </summary>
    protected override void CalcAttackValue()
    {
        double[] addition = new double[7];
        double[] percentAddition = null;
        owner.heroAttr.GetRobotAttackValue(ref addition, ref percentAddition);
        duration = owner.heroAttr.GetPropAttackByAddtion((float)addition[(int)HeroAttrType.mesocarp1], propType);
    }
}

/// <summary>
/// 道具3 : 自动机器人. 
/// </summary>
public class propRobot3 : propRobot1
{
    public propRobot3()
        : base()
    {
    }


    public override void useProp()
    {
        prefabPath = "Client/Props/robot3";
        serverPrefab = "Server/Props/robot3";

        base.useProp();
    }

    protected override void CalcAttackValue()
    {
        double[] addition = new double[7];
        double[] percentAddition = null;
        // Same calculation as tier 2, but reading the mesocarp4 slot.
        owner.heroAttr.GetRobotAttackValue(ref addition, ref percentAddition);
        duration = owner.heroAttr.GetPropAttackByAddtion((float)addition[(int)HeroAttrType.mesocarp4], propType);
    }
}

/// <summary>
/// 道具4 : 自动机器人. 
/// </summary>
public class propRobot4 : propRobot1
{
    public propRobot4()
        : base()
    {

    }


    public override void useProp()
    {
        prefabPath = "Client/Props/robot4";
        serverPrefab = "Server/Props/robot4";
        base.useProp();
    }


    protected override void CalcAttackValue()
    {
        double[] addition = new double[7];
        double[] percentAddition = null;
        // Same calculation as tier 2, but reading the mesocarp3 slot.
        owner.heroAttr.GetRobotAttackValue(ref addition, ref percentAddition);
        duration = owner.heroAttr.GetPropAttackByAddtion((float)addition[(int)HeroAttrType.mesocarp3], propType);
    }
}

/// <summary>
/// 道具5 : 自动机器人. 
/// </summary>
public class propRobot5 : propRobot1
{
    public propRobot5()
        : base()
    {
    }


    public override void useProp()
    {
        prefabPath = "Client/Props/robot5";
        serverPrefab = "Server/Props/robot5";
        base.useProp();
    }

    protected override void CalcAttackValue()
    {
        double[] addition = new double[7];
        double[] percentAddition = null;
        // Reads the mesocarp1 slot, as tier 2 does.
        owner.heroAttr.GetRobotAttackValue(ref addition, ref percentAddition);
        duration = owner.heroAttr.GetPropAttackByAddtion((float)addition[(int)HeroAttrType.mesocarp1], propType);
    }
}

/// <summary>
/// 道具1 : 保护罩. 
/// </summary>
public class propShield1 : PropBase
{
    /// <summary>
    /// Posted only when the owner is Player.Instance.
    /// </summary>
    public const string EVENT_PLAYER_USE_SHIELD = "onPlayerUseShield";

    public float duration;
    /// <summary>
    /// Name passed to setPropEffect. Tier subclasses replace it in useProp before calling this
    /// base.
    /// </summary>
    protected string effectName = "ShieldEffect1";
	public propShield1() : base()
    {
    }

    public override void useProp()
    {
        base.useProp();
        if (owner == Player.Instance)
        {
            this.PostEvent(EVENT_PLAYER_USE_SHIELD, EVENT_PLAYER_USE_SHIELD, null);
        }


        // Duration is the base value plus the bonus. For example, base 5 and bonus 2 give a 7
        // second shield, and a Player owner sees the bonus text with 2.
        float addTime = owner.heroAttr.ShieldDurationAddValue;
        float duration = owner.heroAttr.ShieldDurationBaseValue + addTime;

        // Bonus text appears only for Player owners whose bonus is positive; a zero or negative
        // bonus shows nothing.
        if ((addTime > 0) && (owner is Player))
        {
            string str = string.Format("护盾时间  +{0}秒", addTime);
            this.PostEvent(EvtType.OnBuffEffectAddText, ClientBattleManager.Evt2String[EvtType.OnBuffEffectAddText], str);
        }

        owner.setPropEffect(effectName, duration);

        if (owner.faceManager != null)
        {
            owner.faceManager.SetHeroFace(HeroFaceManager.FaceType.Happy);
        }

        if (owner is Player)
        {
            SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.shield);
        }
    }



    public override PropType propType
    {
        get
        {
            return PropType.Shield;
        }
    }

}


/// <summary>
/// 道具2 : 保护罩. 
/// </summary>
public class propShield2 : propShield1
{
    public propShield2()
        : base()
    {
    }

    public override void useProp()
    {
        // Only the effect name differs per tier; the duration rule is inherited.
        effectName = "ShieldEffect2";
        base.useProp();
    }
}

/// <summary>
/// 道具3 : 保护罩. 
/// </summary>
public class propShield3 : propShield1
{
    public propShield3()
        : base()
    {
    }

    public override void useProp()
    {
        effectName = "ShieldEffect3";
        base.useProp();
    }
}

/// <summary>
/// 道具4 : 保护罩. 
/// </summary>
public class propShield4 : propShield1
{
    public propShield4()
        : base()
    {
    }

    public override void useProp()
    {
        effectName = "ShieldEffect4";
        base.useProp();
    }
}

/// <summary>
/// 道具5 : 保护罩. 
/// </summary>
public class propShield5 : propShield1
{
    public propShield5()
        : base()
    {
    }

    public override void useProp()
    {
        effectName = "ShieldEffect5";
        base.useProp();
    }
}

/// <summary>
/// 道具1 : 加速. 
/// </summary>
public class propSpeed1 : PropBase
{

    /// <summary>
    /// Unlike shield and robot, this is posted for any Player owner, not only Player.Instance.
    /// </summary>
    public const string EVENT_PLAYER_USE_SPEED = "onPlayerUseSpeed";
    protected string effect = "SpeedUpEffect1";
    public propSpeed1()
        : base()
    {
    }

    public override void useProp()
    {
        base.useProp();
        if (owner is Player)
        {
            this.PostEvent(EVENT_PLAYER_USE_SPEED, EVENT_PLAYER_USE_SPEED, null);
        }

        // Uses the same base-plus-bonus rule as the shield. For example, base 3 and bonus 1.5 give
        // 4.5 seconds and text showing 1.5.
        float addTime = owner.heroAttr.SpeedDurationAddValue;
        float duration = owner.heroAttr.SpeedDurationBaseValue + addTime;

        if ((addTime > 0) && (owner is Player))
        {
            string str = string.Format("加速时间 +{0}秒", addTime);
            this.PostEvent(EvtType.OnBuffEffectAddText, ClientBattleManager.Evt2String[EvtType.OnBuffEffectAddText], str);
        }

        owner.setPropEffect(effect, duration);

        if (owner.faceManager != null)
        {
            owner.faceManager.SetHeroFace(HeroFaceManager.FaceType.Happy);
        }

        if (owner is Player)
        {
            SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.speed);
        }
    }



    public override PropType propType
    {
        get
        {
            return PropType.Speed;
        }
    }

}

/// <summary>
/// 道具2 : 加速. 
/// </summary>
public class propSpeed2 : propSpeed1
{
    public propSpeed2()
        : base()
    {
    }

    public override void useProp()
    {
        // Only the effect name differs per tier.
        effect = "SpeedUpEffect2";

        base.useProp();
    }
}

/// <summary>
/// 道具3 : 加速. 
/// </summary>
public class propSpeed3 : propSpeed1
{
    public propSpeed3()
        : base()
    {
    }

    public override void useProp()
    {
        effect = "SpeedUpEffect3";
        base.useProp();
    }
}

/// <summary>
/// 道具4 : 加速. 
/// </summary>
public class propSpeed4 : propSpeed1
{
    public propSpeed4()
        : base()
    {
    }

    public override void useProp()
    {
        effect = "SpeedUpEffect4";

        base.useProp();
    }
}

/// <summary>
/// 道具5 : 加速. 
/// </summary>
public class propSpeed5 : propSpeed1
{
    public propSpeed5()
        : base()
    {
    }

    public override void useProp()
    {
        effect = "SpeedUpEffect5";

        base.useProp();
    }
}

/// <summary>
/// 道具1 : 火种. 
/// </summary>
public class propUniqueFire : PropBase
{
    public propUniqueFire()
        : base()
    {
    }

    /// <summary>
    /// Re-read from the owner's attributes on each access. It goes into the stream and onto the
    /// UniqueFireNew script.
    /// </summary>
    public float StaAttackValue
    {
        get
        {
            return owner.heroAttr.UniqueAttackValue;
        }
    }

    public override void useProp()
    {
       // The paths are locals here, so unlike the robot they cannot be swapped by a subclass.
       string prefabPath = "Client/Props/fire_unique";
       string serverPrefab = "Server/Props/fire_unique";

        base.useProp();
        Vector3 pos = this.cachedTransform.position;

        CalcAttackValue();
        BitStream stream = null;
        // This stream carries only the attack value followed by the owner view id.
        if (SparkNetwork.isServer || !ClientBattleManager.Instance.IsPVE)
        {
            stream = new BitStream(true);
            stream.Write<float>(StaAttackValue);
            stream.Write<NetworkViewID>(owner.networkView.viewID);
        }
        GameObject goPofb = null;
        if (SparkNetwork.isServer)
        {
            goPofb = Resources.Load<GameObject>(serverPrefab).Clone(cachedTransform.position, Quaternion.identity);
            owner.battleManager.serverBattleManger.ServerInstantiatePrefab(prefabPath, cachedTransform.position, owner.networkView.viewID, 6, stream);

        }
        else
        {
            // On clients the fire is parented to owner.WandHolder, and its localPosition is zeroed
            // so it sits at the holder's origin; the server clone gets no parent.
            goPofb = RMDEMO_Client.Instance.prefabInstantiate(prefabPath, serverPrefab, cachedTransform.position, owner.networkView.viewID, owner.WandHolder, 6, stream);
            if (owner is Player)
            {
                SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.drop);
            }

            goPofb.transform.localPosition = Vector3.zero;
        }
        UniqueFireNew unqueFireScript = goPofb.GetComponent<UniqueFireNew>();
        unqueFireScript.owner = owner;
        unqueFireScript.StaAttackValue = StaAttackValue;
    }

    private void CalcAttackValue()
    {
        double[] addition = new double[7];
        double[] percentAddition = null;
        owner.heroAttr.GetUniqueAttackValue(ref addition, ref percentAddition);
    }

    public override PropType propType
    {
        get
        {
            return PropType.Unique;
        }
    }

}

/// <summary>
/// 道具1 : 金蝉脱壳. 
/// </summary>
public class propUniqueFly : PropBase
{
    public propUniqueFly()
        : base()
    {
    }

    public override void useProp()
    {
        base.useProp();

        // Applied without a duration argument.
        owner.setPropEffect("UniqueFlyEffect");
    }

    public override PropType propType
    {
        get
        {
            return PropType.Unique;
        }
    }

}

/// <summary>
/// 道具1 : 蜂笼. 
/// </summary>
public class propUniqueGhost : PropBase
{
    public float StaAttackValue;

    protected string clientPrefab = "Client/Props/ghost_unique";
    protected string serverPrefab = "Server/Props/ghost_unique";
    public propUniqueGhost()
        : base()
    {
    }

    /// <summary>
    /// Keeps at most one ghost per owner: any UniqueGhost already under WandHolder is destroyed
    /// before the new one is made.
    /// </summary>
    public override void useProp()
    {
        base.useProp();
        
        UniqueGhost duplicateProp;
        BitStream stream = null; 
        
        // The server branch runs only for AI owners; every other case, including a server with a
        // Player owner, takes the client branch.
        if (SparkNetwork.isServer && owner is AI)
        {
            duplicateProp = owner.WandHolder.GetComponentInChildren<UniqueGhost>();
            if (duplicateProp != null)
            {
                // The server removes the previous ghost by the id stored on it when it was
                // created.
                owner.battleManager.serverBattleManger.serverDestroyGO(duplicateProp.ServerGoId);
            }

            GameObject goPofb = Resources.Load<GameObject>(serverPrefab).Clone();
            goPofb.setParent(owner.WandHolder);
            goPofb.transform.localPosition = Vector3.zero;
            stream = new BitStream(true);
            stream.Write<NetworkViewID>(owner.networkView.viewID);
            // The returned id is kept on the new script so that a later use can destroy this ghost
            // through serverDestroyGO.
            int goId = owner.battleManager.serverBattleManger.ServerInstantiatePrefab(clientPrefab, Vector3.zero, owner.networkView.viewID, 6, stream);
            duplicateProp = goPofb.GetComponent<UniqueGhost>();
            duplicateProp.owner = owner;
            duplicateProp.ServerGoId = goId;
        }
        else
        {
            duplicateProp = owner.WandHolder.GetComponentInChildren<UniqueGhost>();
            if (duplicateProp != null)
            {
                RMDEMO_Client.Instance.destroyNetworkGO(duplicateProp.cachedGameObject);
            }

            stream = new BitStream(true);
            stream.Write<NetworkViewID>(owner.networkView.viewID);
            // On clients the ghost is spawned under WandHolder at local zero.
            GameObject goPofb = RMDEMO_Client.Instance.prefabInstantiate(clientPrefab, serverPrefab, Vector3.zero, owner.networkView.viewID, owner.WandHolder, 6, stream);
            duplicateProp = goPofb.GetComponent<UniqueGhost>();
            duplicateProp.owner = owner;

            if (owner is Player)
            {
                SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.ghost);
            }
        }
    }

    public override PropType propType
    {
        get
        {
            return PropType.Unique;
        }
    }

}

/// <summary>
/// 道具1 : 蝶戏. 
/// </summary>
public class propUniqueGrass : propMissileBase
{
    public propUniqueGrass()
        : base()
    {
    }

    public override float StaAttackValue
    {
        get
        {
            return missileOwner.heroAttr.UniqueAttackValue;
        }
    }

    public override void useProp()
    {
        clientPrefab = "Client/Props/MissileButterfly";
        serverPrefab = "Server/Props/MissileButterfly";

        // The ratio and paths are set before base.useProp, which is expected to read them.
        attValueRation = 1.0f;

        base.useProp();

        if (missileOwner is Player)
        {
            SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.angel);
        }
    }

    /// <summary>
    /// These are static SpeedDown values: a 3 second duration and a 0.5 ratio, shared by anything
    /// that reads SpeedDown.
    /// </summary>
    protected override void CalcAttackValue()
    {
        SpeedDown.duration = 3;
        SpeedDown.ration = 0.5f;
    }


    public override PropType propType
    {
        get
        {
            return PropType.Unique;
        }
    }

    /// <summary>
    /// The prop id comes from the owner's configured unique prop id instead of a fixed value.
    /// </summary>
    public override int propId
    {
        get
        {
            return missileOwner.heroAttr.UniquePropId;
        }
    }

}

/// <summary>
/// 道具1 : 水幕墙. 
/// </summary>
public class propUniqueNWater : PropBase
{
    /// <summary>
    /// Fixed at 3 seconds, independent of hero attributes.
    /// </summary>
    private float duration = 3.0f;
    public propUniqueNWater()
        : base()
    {
    }

    public override void useProp()
    {
        base.useProp();

        owner.setPropEffect("UniqueNWaterEffect", duration);
    }

    public override PropType propType
    {
        get
        {
            return PropType.Unique;
        }
    }

}


/// <summary>
/// 道具1 : 彗星. 
/// </summary>
public class propUniqueQueen : PropBase
{
    private float duration;
    protected string prefabPath = "Client/Props/snowball_queen";
    protected string serverPrefab = "Server/Props/snowball_queen";

    public propUniqueQueen()
        : base()
    {
    }

    public float StaAttackValue
    {
        get
        {
            return owner.heroAttr.UniqueAttackValue;
        }
    }


    /// <summary>
    /// There is no CalcAttackValue step. The stream carries the attack value, then the owner view
    /// id.
    /// </summary>
    public override void useProp()
    {
        base.useProp();

        BitStream stream = null;

        if (SparkNetwork.isServer || !ClientBattleManager.Instance.IsPVE)
        {
            stream = new BitStream(true);
            stream.Write<float>(StaAttackValue);
            stream.Write<NetworkViewID>(owner.networkView.viewID);
        }

        GameObject goPofb = null;
        if (SparkNetwork.isServer)
        {
            goPofb = Resources.Load<GameObject>(serverPrefab).Clone(cachedTransform.position, Quaternion.identity);
            owner.battleManager.serverBattleManger.ServerInstantiatePrefab(prefabPath, cachedTransform.position, owner.networkView.viewID, 10, stream);
        }
        else
        {
            goPofb = RMDEMO_Client.Instance.prefabInstantiate(prefabPath, serverPrefab, cachedTransform.position, owner.networkView.viewID, null, 10, stream);
        }
        // The value and owner are copied onto the spawned SnowBallQueen on both server and client.
        SnowBallQueen snowBallScript = goPofb.GetComponent<SnowBallQueen>();
        snowBallScript.StaAttackValue = StaAttackValue;
        snowBallScript.owner = owner;

    }

    public override PropType propType
    {
        get
        {
            return PropType.Unique;
        }
    }

}

/// <summary>
/// 道具1 : 石头. 
/// </summary>
public class propUniqueRock : PropBase
{
    public propUniqueRock()
        : base()
    {
    }

    public override void useProp()
    {
        base.useProp();
        // Using the prop again while a UniqueRockEffect is on the owner resets that effect instead
        // of adding a second one. Sound plays only on a fresh application.
        UniqueRockEffect urEffect = owner.GetComponent<UniqueRockEffect>();

        if (urEffect != null)
        {
            urEffect.Reset();
        }
        else
        {
            float duration = owner.heroAttr.UniqueDurationValue;
            owner.setPropEffect("UniqueRockEffect", duration);

            if (owner is Player)
            {
                SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.rockshield);
            }
        }
    }

    public override PropType propType
    {
        get
        {
            return PropType.Unique;
        }
    }

}

/// <summary>
/// 道具1 : 超级. 
/// </summary>
public class propUniqueSuper : propMissileBase
{
    public propUniqueSuper()
        : base()
    {
    }

    public override void useProp()
    {
        clientPrefab = "Client/Props/MissileSuperUnique";
        serverPrefab = "Server/Props/MissileSuperUnique";

        base.useProp();
        if (owner is Player)
        {
            SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.space);
        }
    }

    /// <summary>
    /// The missile attack value is UniqueDurationValue scaled by GetPropAttackByAddtion for the
    /// Unique type.
    /// </summary>
    protected override void CalcAttackValue()
    {
        float duration = missileOwner.heroAttr.UniqueDurationValue;

        MissileAttackValue = missileOwner.heroAttr.GetPropAttackByAddtion(duration, propType);
    }

    public override PropType propType
    {
        get
        {
            return PropType.Unique;
        }
    }

    public override int propId
    {
        get
        {
            return missileOwner.heroAttr.UniquePropId;
        }
    }

}

/// <summary>
/// 道具1 : 水幕. 
/// </summary>
public class propUniqueWater : PropBase
{
    public propUniqueWater()
        : base()
    {
    }

    public override void useProp()
    {
        base.useProp();
        // Duration comes from the owner's UniqueDurationValue.
        float duration = owner.heroAttr.UniqueDurationValue;

        Spark.SparkLog.Log("unique snow ball added,duration=" + duration);
        owner.setPropEffect("UniqueWaterEffect", duration);
    }

    public override PropType propType
    {
        get
        {
            return PropType.Unique;
        }
    }

}

public class BlackManFlyEffect : UniqueFlyEffect
{
    public static string EVENT_BLACK_FLY_PROTECTED = "onBlackFlyProtected";
    public override void init(params object[] ps)
    {
        // Paths, destroy time 0.5 and speed ratio 4 are set before base.init so the base reads
        // these values. The effect then subscribes to effect-add notifications.
        prefabPath = "Client/Props/PropEffect/BlackManFly";
        prefabPath2 = "Client/Props/PropEffect/BlackManAppear_world";
        DestroyTime = 0.5f;
        speedRation = 4;
        base.init();

        NotificationCenter.DefaultCenter().AddObserver(this, "OnPropEffectAdd");
    }

    /// <summary>
    /// Two BlackManFlyEffect instances never stack; any other effect may stack with it.
    /// </summary>
    public override bool canStackWith(PropEffect otherEffect)
    {
        if (otherEffect is BlackManFlyEffect) return false;
        return true;
    }

    /// <summary>
    /// Posts the protected event only when a Debuff is added to this effect's own owner. Other
    /// heroes and non-debuff effects are ignored.
    /// </summary>
    public void OnPropEffectAdd(Notification e)
    {
        EvtPropEffectAddData evtData = (EvtPropEffectAddData)e.data;
        Hero effectOwner = (Hero)e.sender;
        if (evtData.addEffect.EffectType == PropEffectType.Debuff  && effectOwner == owner)
        {
            SparkNotificationExtension.PostEvent(this, EVENT_BLACK_FLY_PROTECTED, EVENT_BLACK_FLY_PROTECTED, evtData);
        }
    }
}

public class ButterflyHitEffect : DebuffEffect
{

    private Hero target;

    private GameObject flyStun;

    private float stunTime;

    private bool isStunAdd;

    private int flyStunId = -1;

    /// <summary>
    /// ps[1] must be a SpeedDownSt. ps[2], if present, is the stun time, which defaults to 1.0.
    /// DestroyEffect is scheduled after moveSetting.duration seconds.
    /// </summary>
    public override void init(params object[] ps)
    {
        base.init();
        SpeedDownSt moveSetting = (SpeedDownSt)ps[1];
        stunTime = ps.Length > 2 ? (float)ps[2] : 1.0f;
        target = GetComponent<Hero>();

        StartCoroutine(InitEffect());

        if (target.faceManager != null)
        {
            target.faceManager.SetHeroFace(HeroFaceManager.FaceType.Lazy);
        }
        Invoke("DestroyEffect", moveSetting.duration);
    }

    private IEnumerator InitEffect()
    {
        // The server keeps only an id for serverDestroyGO, while clients keep the object under
        // WandHolder. onRemoveEffect relies on exactly one of these being set.
        string prefab = "Client/Props/PropEffect/Butterfly";
        if (SparkNetwork.isServer)
        {
            flyStunId = target.battleManager.serverBattleManger.ServerInstantiatePrefab(prefab, Vector3.zero, networkView.viewID, 6, null);
        }
        else
		{
			flyStun = RMDEMO_Client.Instance.prefabInstantiate(prefab, string.Empty, Vector3.zero, networkView.viewID, target.WandHolder, 6, null);
		}
        // Control is disabled one frame after the visual spawn.
        yield return null;
        target.Controllable = false;

        if (target.Climbing)
        {
            ClimbBegin();
        }
    }

    /// <summary>
    /// Adds a 1.5 second StunEffect with zero attack values and drains extra stamina, then starts
    /// the end sequence. isStunAdd stops onRemoveEffect from restoring control.
    /// </summary>
    public void ClimbBegin()
    {
        isStunAdd = true;
        AttackSt stunSetting = new AttackSt()
        {
            attackRation = 0,
            attackValue = 0,
            owner = target
        };

        target.setPropEffect("StunEffect", stunSetting, 1.5f);

        addExVal();

        StartCoroutine("DestroyDidButtfly");
    }

    /// <summary>
    /// Removes half of the last stamina reduction again. For example, if lastReduceSta is 20,
    /// Stamina drops by a further 10.
    /// </summary>
    private void addExVal()
    {
        float lessVal = target.lastReduceSta;
        target.Stamina -= lessVal * 0.5f;
    }

    protected override void onRemoveEffect()
    {
        
        // If init never ran, nothing is undone, including the base zoom-out and the
        // HitLessAfterDebuff follow-up.
        if (!isInited)
            return;

        base.onRemoveEffect();

        if (flyStunId != -1)
        {
            target.battleManager.serverBattleManger.serverDestroyGO(flyStunId);
        }

        if (flyStun != null)
        {
            RMDEMO_Client.Instance.destroyNetworkGO(flyStun);
        }

        // Control and the run animation are restored only when the climbing stun was not added.
        if (!isStunAdd)
        {
            target.Controllable = true;

			animationBroadcaster.playAnimation("ViewHolder", target.playerAnimator, "run", false);
        }
    }

    //蝴蝶结束逻辑
    private IEnumerator DestroyDidButtfly()
    {
        // Climbing path: plays "die", then waits 0.35 seconds before DestroyMe.
        if (flyStun != null)
        {
            flyStun.GetComponentInChildren<Animator>().Play("die");
        }
        yield return new WaitForSeconds(0.35f);
        DestroyMe();
    }

    /// <summary>
    /// Invoked by name from init once the slow ends. The coroutine is also started by name, so
    /// renaming either method breaks it.
    /// </summary>
    private void DestroyEffect()
    {
        StartCoroutine("DestroyButtfly");
    }


    private IEnumerator DestroyButtfly()
    {
        // Normal timeout: plays state "2", then destroys after 0.35 seconds.
        if (flyStun != null)
        {
            flyStun.GetComponentInChildren<Animator>().Play("2");
        }
        yield return new WaitForSeconds(0.35f);
        DestroyMe();
    }

    public override DebuffEffectType DebuffType
    {
        get { return DebuffEffectType.Unique; }
    }
}

public class CannonEffect : MissileHitEffectBase
{

    public override DebuffEffectType DebuffType
    {
        get { return DebuffEffectType.None; }
    }

}

/// <summary>
/// Plain record describing a debuff between two heroes; it holds no logic.
/// </summary>
public class DebuffEffectData
{
    public Hero owner;
    public Hero target;
    public int debuffType;
    public bool isDie;
    public bool isMount;
    public float attack;
}

/// <summary>
///玩家身上的DEBUFF效果基类
/// </summary>
public abstract class DebuffEffect : PropEffect 
{
    /// <summary>
    /// Lazy cache of the Hero on the same GameObject, found on the first read of EffectOwner.
    /// </summary>
    private Hero effectowner;

    public abstract DebuffEffectType DebuffType { get; }

    private Hero EffectOwner
    {
        get
        {
            if (effectowner == null)
            {
                effectowner = cachedGameObject.GetComponent<Hero>();
            }
            return effectowner;
        }
    }

    public override PropEffectType EffectType
    {
        get
        {
            return PropEffectType.Debuff;
        }
    }

    /// <summary>
    /// Set in init. Subclasses check it to skip cleanup for an effect that was never initialised.
    /// </summary>
    protected bool isInited = false;

    public override void init(params object[] ps)
    {
        isInited = true;
        PlayHitSound(EffectOwner);
        CamZommIn();
    }
    /// <summary>
    /// Reverses the camera zoom and applies HitLessAfterDebuff to the same hero.
    /// </summary>
    protected override void onRemoveEffect()
    {
        CamZoomOut();
        EffectOwner.setPropEffect("HitLessAfterDebuff");
    }

    public void CamZoomOut()
    {
        if (EffectOwner is Player)
        {
            ((Player)EffectOwner).CamZoomOut();
        }
    }

    public void CamZommIn()
    {
        if (EffectOwner is Player)
        {
            ((Player)EffectOwner).CamZoomIn();
        }
    }
    
    /// <summary>
    /// Empty by default so that subclasses can add a hit sound.
    /// </summary>
    public virtual void PlayHitSound(Hero hero)
    {
    }

    /// <summary>
    /// A debuff is refused while a HitLessEffect, FinishEffect or UniqueRockEffect is present.
    /// </summary>
    public override bool canApplyWith(PropEffect otherEffect)
    {
        if (otherEffect is HitLessEffect)
        {
            return false;
        }
        if (otherEffect is FinishEffect)
        {
            return false;
        }
        if (otherEffect is UniqueRockEffect)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Debuffs never stack with any effect.
    /// </summary>
    public override bool canStackWith(PropEffect otherEffect)
    {
        return false;
    }

    /// <summary>
    /// For Unique and the five named buffs, a null owner falls back to a fixed prop icon id,
    /// otherwise the owner's configured id is used. For example, BuffMe with an owner uses
    /// BattlePropList[1].
    /// </summary>
    public static Sprite GetDeuffIcon(Hero owner, int type)
    {
        switch (type)
        {
            case (int)DebuffEffectType.Unique:
                return owner == null ? PropConfigData.Instance.GetPropIcon(1000) : PropConfigData.Instance.GetPropIcon(owner.heroAttr.UniquePropId);

            case (int)DebuffEffectType.BuffXiahou:
                return owner == null ? PropConfigData.Instance.GetPropIcon(1010) : PropConfigData.Instance.GetPropIcon(owner.heroAttr.BattlePropList[0]);

            case (int)DebuffEffectType.BuffMe:
                return owner == null ? PropConfigData.Instance.GetPropIcon(1020) : PropConfigData.Instance.GetPropIcon(owner.heroAttr.BattlePropList[1]);

            case (int)DebuffEffectType.BuffLiubang:
                return owner == null ? PropConfigData.Instance.GetPropIcon(1030) : PropConfigData.Instance.GetPropIcon(owner.heroAttr.BattlePropList[2]);

            case (int)DebuffEffectType.BuffHuanggai:
                return owner == null ? PropConfigData.Instance.GetPropIcon(1040) : PropConfigData.Instance.GetPropIcon(owner.heroAttr.BattlePropList[3]);

            case (int)DebuffEffectType.BuffZhugeliang:
                return owner == null ? PropConfigData.Instance.GetPropIcon(1050) : PropConfigData.Instance.GetPropIcon(owner.heroAttr.BattlePropList[4]);

            case (int)DebuffEffectType.BuffIdleness:
                return PropConfigData.Instance.GetPropIcon(owner.heroAttr.BattlePropList[5]);

            // Uses the icon of the owner's pet's second skill. With fewer than two skills it
            // breaks out and returns null.
            case (int)DebuffEffectType.BuffPet:
                {
                    OnePetSpecData petData = PetConfigData.Instance.GetOnePetSpecData(owner.heroAttr.PetConfigId);
                    if (petData.skillId.Count > 1)
                    {
                        OneSkillSpecData skillData = SkillConfigData.Instance.GetOneSkillSpecData(petData.skillId[1]);
                        return SparkSingleton<PreLoadManager>.Instance.GetPetSkillIcon(skillData.ani);
                    }
                }
                break;
            case (int)DebuffEffectType.BuffJellyfish:
                return SparkSingleton<PreLoadManager>.Instance.GetPetSkillIcon("jellyFishSkill");
            // Unknown types have no icon.
            default:
                return null;
        }
        return null;
    }
}
