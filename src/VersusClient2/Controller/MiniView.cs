/// <summary>
/// Priorities of the mini camera requests of the race views (MiniCameraManager.request: a higher one takes the
/// camera from a lower one; 0 is a plain prop hit).
/// </summary>
public static class MiniView
{
    /// <summary>
    /// A black man coming into the race (as BlackManSpawnEffect's requestOnGo).
    /// </summary>
    public const int BlackPrio = 2;
}
