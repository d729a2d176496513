/// <summary>
/// PVE 关卡的模式 (StageConfig 的 mainTask[0] / hardMode[0]).
/// 教学关由 PVELevelConfig 加 TeachLevel, 不用 ConditionBase, 所以它的模式号不与 ConditionType 重复.
/// </summary>
public enum PVETaskId
{
    TaskStudy = 6,
}
