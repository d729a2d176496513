/// <summary>
/// Starting values for normal and hard mode, set on the component.
/// </summary>
public class HardModeConfig : SparkBehaviour
{
	public int initValueNormal = 1;
	public int initValueHard = 3;
}
