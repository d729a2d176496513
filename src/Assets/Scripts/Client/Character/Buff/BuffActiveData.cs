/// <summary>
/// EvtType.OnBuffEffectActive 的参数: 哪个buff生效了, 以及它的数值 (时间, 道具ID...)
/// </summary>
public struct BuffActiveData
{
	public int buffId;
	public float param;
}
