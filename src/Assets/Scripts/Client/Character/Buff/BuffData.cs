/// <summary>
/// 英雄身上的一条属性: BuffPropertyConfig 的ID 和强化等级 (upVal 的下标, 小于0不强化)
/// </summary>
public struct BuffData
{
	public int buffId;
	public int addLevel;
}
