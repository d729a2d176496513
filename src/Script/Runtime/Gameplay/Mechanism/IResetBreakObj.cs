// 关卡里会被打坏或改变的机关: 服务器回收关卡时 (ServerBattleManager.recycleMe) 把它们恢复原状, 以便下一场比赛再用。
public interface IResetBreakObj
{
    void Reset();
}
