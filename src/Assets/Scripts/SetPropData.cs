/// <summary>
/// 随 OnPlayerPickUpPropEvt 发出: 道具放进了第几个道具栏 (propIndex) 和它的 id (propId).
/// </summary>
public class SetPropData
{
    public int propIndex;
    public int propId;
}
