/// <summary>
/// Declares no members; anything it offers comes from SparkSingleton.
/// </summary>
public class SeasonTaskManager : SparkSingleton<SeasonTaskManager>
{
}
