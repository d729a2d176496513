/// <summary>
/// HeroAttribute.attackAddtionEnergy 的下标: 使用各类道具攻击时多加的能量.
/// 下标与 Hero.energyAddtionRation 的道具顺序相同 (0 特殊道具由 Buff56 直接用),
/// Buff49..Buff55 依次对应 1..7.
/// </summary>
public enum EnergyAddByAttackEnum
{
	WATERSLIPPER = 1,
	FLIP = 2,
	BURN = 3,
	CONFUSION = 4,
	HEAVY = 5,
	FREEZING = 6,
	DISABLE = 7,
}
