/// <summary>
/// 道具种类 (PropBase.propType). Unique..Robot 与 DebuffEffectType 的同名值相同:
/// Hero.BestUsePropAddEnergy 收到的是效果的 (int)DebuffType, 按 (int)PropType 分支;
/// 旧的加速/护盾效果直接传 13 / 14 (SpeedUpEffect1, ShieldEffect1).
/// Smoke..PropTypeDamage 是本游戏没有的道具 (Buff93..Buff96, 关卡条件 108/112/116), 取不与上面重合的值.
/// MOVE_SPEED 是减速类的伤害 (UniqueGhost 比较 GhostFireEffect 的 debuffType, 它是 Unique).
/// </summary>
public enum PropType
{
    Unique = 1,
    Missile = 2,
    Morph = 3,
    Octopus = 4,
    Magnet = 5,
    Robot = 6,
    Speed = 13,
    Shield = 14,
    Smoke = 15,
    Gravity = 16,
    ElectricTrap = 17,
    TowerAttack = 18,
    PropUseEvade = 19,
    PropTypeReset = 20,
    PropTypeForzen = 21,
    PropTypeDamage = 22,
    BUTT = 23,
    MOVE_SPEED = Unique,
}

/// <summary>
/// 道具的基础 id (prop.json / propUnlock.json 的 1010..1070, 等级加在个位: trySetProp(baseId + level)).
/// Unique 是特殊道具 999 (Buff91, PropBattleMenu; 起始道具 1999 = 1000 + 999).
/// NoProp: 道具箱已给出特殊道具, 不再给普通道具 (PickupProp 在 trySetUniqueProp 之后用它比较).
/// BUTT: 随机道具箱 (PickupProp.propBaseId 的默认值).
/// </summary>
public enum PropBaseId
{
    Unique = 999,
    Missile = 1010,
    Morph = 1020,
    Octopus = 1030,
    Magnet = 1040,
    Robot = 1050,
    Speed = 1060,
    Shield = 1070,
    BUTT = 1080,
    NoProp = Unique,
}

/// <summary>
/// HeroAttribute.propAttackAdd* / propHitReduce* 的下标 (0 特殊道具, 1 导弹, 2 变身, 3 章鱼, 4 磁铁, 5 机器人):
/// Buff5/Buff6/Buff17/Buff18 一族依次为 1, 2, 3, Frost, Corrode, PureBall 与 1, Fire, Electric, Frost, Corrode, PureBall.
/// </summary>
public enum PropAttackType
{
    PureBall = 0,
    Fire = 2,
    Electric = 3,
    Frost = 4,
    Corrode = 5,
}

/// <summary>
/// HeroAttribute.controlAddValue / controlReduceValue 的下标: 有控制效果的道具 1 导弹, 2 变身, 3 章鱼, 4 磁铁
/// (Buff29..Buff32 加, Buff35/Buff36 减; 元素与 PropAttackType 相同: Fire 2, Electric 3, Frost 4).
/// </summary>
public enum ControlEffectEnum
{
    WATERSLIPPER = 1,
    BURN = 2,
    ELECTRIFIY = 3,
    FREEZING = 4,
}
