/// <summary>
/// 队伍等级带来的一条加成 (AccountBuffManager), 升级界面 UIShowLevelBuff 显示
/// </summary>
public class AddtionBuffData
{
    public enum ValueType
    {
        PercentValue,
        AbsoluteValue,
    }

    public string des;
    public ValueType valueType;
    public int value;
}
