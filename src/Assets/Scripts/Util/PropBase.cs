/*
 * Base for components that carry out a prop's use on the hero they sit on. Start stores that hero
 * as owner, and useProp does nothing unless a subclass overrides it. Two static tables map numeric
 * prop ids: Props gives a name for each family's base id, and PropId2Comp gives the component type
 * for each id.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
/// <summary>
/// 道具的使用逻辑。由PropTrigger触发
/// </summary>
public abstract class PropBase : SparkBehaviour
{
    /// <summary>
    /// Keys are the base id of each family (1010 missile, 1020 morph and so on). Only these seven
    /// ids have names here.
    /// </summary>
    public static Dictionary<int, string> Props = new Dictionary<int, string>()
    {
        { 1010,"propMissile" },
        { 1020,"propMorph" },
        { 1050,"propRobot" },
        { 1030,"propOctopus" },
        { 1060,"propSpeed" },
        { 1070,"propShield"},
        { 1040,"propMagnet"}
    };

    /// <summary>
    /// Ids 1000 to 1008 each map to one unique prop. The other families use base id plus 0 to 4 for
    /// five levels, so 1012 is propMissile3 and 1044 is propMagnet5.
    /// </summary>
    public static Dictionary<int, Type> PropId2Comp = new Dictionary<int, Type>()
    {
        { 1000, typeof(propUniqueFire)}, //独特道具：熔岩
        { 1001, typeof(propUniqueWater)}, //独特道具：冰封
        { 1002, typeof(propUniqueGrass)}, //独特道具：快速
        { 1003, typeof(propUniqueGhost)}, //独特道具：恐惧
        { 1004, typeof(propUniqueFly)  }, //独特道具：减速
        { 1005, typeof(propUniqueSuper)}, //独特道具：超人
        { 1006, typeof(propUniqueRock)}, //独特道具：坚不可摧
        { 1007, typeof(propUniqueNWater)}, //独特道具：雪球
        { 1008, typeof(propUniqueQueen )}, //独特道具：雪原女王

        { 1010, typeof(propMissile1) }, //飞弹
        { 1011, typeof(propMissile2) }, //飞弹
        { 1012, typeof(propMissile3) }, //飞弹
        { 1013, typeof(propMissile4) }, //飞弹
        { 1014, typeof(propMissile5) }, //飞弹

        { 1020, typeof(propMorph1) }, //变形(青蛙)
        { 1021, typeof(propMorph2) }, //变形(披萨)
        { 1022, typeof(propMorph3) }, //变形(地刺菇)
        { 1023, typeof(propMorph4) }, //变形(毛绒)
        { 1024, typeof(propMorph5) }, //变形(水滴)

        { 1050, typeof(propRobot1) }, //机器人
        { 1051, typeof(propRobot2) }, //机器人
        { 1052, typeof(propRobot3) }, //机器人
        { 1053, typeof(propRobot4) }, //机器人
        { 1054, typeof(propRobot5) }, //机器人

        { 1030, typeof(propOctopus1) }, //章鱼
        { 1031, typeof(propOctopus2) }, //章鱼
        { 1032, typeof(propOctopus3) }, //章鱼
        { 1033, typeof(propOctopus4) }, //章鱼
        { 1034, typeof(propOctopus5) }, //章鱼

        { 1060, typeof(propSpeed1) }, //因子
        { 1061, typeof(propSpeed2) }, //因子
        { 1062, typeof(propSpeed3) }, //因子
        { 1063, typeof(propSpeed4) }, //因子
        { 1064, typeof(propSpeed5) }, //因子

        { 1070, typeof(propShield1) }, //护盾
        { 1071, typeof(propShield2) }, //护盾
        { 1072, typeof(propShield3) }, //护盾
        { 1073, typeof(propShield4) }, //护盾
        { 1074, typeof(propShield5) }, //护盾

        { 1040, typeof(propMagnet1) }, //磁铁
        { 1041, typeof(propMagnet2) },
        { 1042, typeof(propMagnet3) },
        { 1043, typeof(propMagnet4) },
        { 1044, typeof(propMagnet5) },
    };

    /// <summary>
    /// Null until Start runs, so a useProp called earlier sees no owner.
    /// </summary>
    protected Hero owner;

    public abstract PropType propType { get; }

    void Start()
    {
        owner = GetComponent<Hero>();
    }

    /// <summary>
    /// No-op by default; each prop subclass supplies its own use.
    /// </summary>
    public virtual void useProp()
    {

    }
}
