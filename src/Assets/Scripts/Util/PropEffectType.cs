/// <summary>
/// 道具效果的种类 (PropEffect.EffectType): 增益, 减益 (DebuffEffect), 无敌 (HitLessEffect).
/// </summary>
public enum PropEffectType
{
    Buff,
    Debuff,
    Hitless,
}

/// <summary>
/// 减益效果的来源 (DebuffEffect.DebuffType), 以 int 放在 DebuffEffectData.debuffType 里:
/// 1 特殊道具, 2 导弹 (Buff75, DailyTask616, 条件 135), 3 变身, 4 章鱼 (陷阱, 条件 IsTrapProp), 5 磁铁 (条件 136),
/// 6 机器人 (条件 122), 7 宠物技能 (定身, DailyTask606). Hero.defenseAddValue / CalcHurtAddEnergy 的下标为值减 1.
/// Buff* 是击杀提示图标 (DebuffEffect.GetDeuffIcon) 对同一来源的叫法: 夏侯 导弹, 魅 变身, 刘邦 章鱼, 黄盖 磁铁,
/// 诸葛亮 机器人, Idleness 加速 (SpeedUp2), Pet 宠物技能, Jellyfish 水母.
/// </summary>
public enum DebuffEffectType
{
    None = 0,
    Unique = 1,
    Missile = 2,
    Morph = 3,
    Octopus = 4,
    Magnet = 5,
    Robot = 6,
    PetSkill = 7,
    Spore = 8,
    SpeedUp2 = 9,
    JellyFish = 10,
    BuffXiahou = Missile,
    BuffMe = Morph,
    BuffLiubang = Octopus,
    BuffHuanggai = Magnet,
    BuffZhugeliang = Robot,
    BuffIdleness = SpeedUp2,
    BuffPet = PetSkill,
    BuffJellyfish = JellyFish,
}

/// <summary>
/// 黑人模式任务 (BlackTask8) 比较的 debuffType: 本游戏的效果没有这一种, 取 DebuffEffectType 以外的值.
/// </summary>
public enum EnumDebuffType
{
    CatchedByBlackHat = 11,
}
