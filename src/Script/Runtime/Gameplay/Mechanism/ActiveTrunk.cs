// 大鼻子: 角色装备大鼻子时发出的事件 (条件 141 监听, 参数为角色). 关卡里的大鼻子机关本身不在代码里.
public static class ActiveTrunk
{
    public static string EVENT_ON_ACTIVETRUNK = "onUseActiveTrunk";
}
