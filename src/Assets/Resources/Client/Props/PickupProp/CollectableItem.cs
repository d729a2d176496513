/// <summary>
/// 关卡里的收集物 (加时 PickupTime, 诅咒宝箱 PickupCurseBox) 被收集时发出的事件, 参数为 ItemCollectInfo (条件 113 监听)。
/// </summary>
public static class CollectableItem
{
    public static string EVENT_COLLECT_ITEM = "onCollectItem";

    public class ItemCollectInfo
    {
        public Hero Collector;
        public string ItemName;
    }
}
