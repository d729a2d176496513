// 滚石地形: 滚石被震碎时发出的事件 (条件 125/128 监听). 关卡里的滚石机关本身不在代码里.
public static class FallDownStoneTrig
{
    public static string EVENT_ON_FALL_STONE_BREAK = "onFallStoneBreak";
}

// 滚石被震碎: 震碎它的角色 (owner), 是否砸中了角色 (isHitHero)
public class EvtBreakStoneData
{
    public Hero owner;
    public bool isHitHero;
}
