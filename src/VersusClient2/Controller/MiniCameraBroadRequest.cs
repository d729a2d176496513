/// <summary>
/// Priorities of the mini camera requests of the map mechanisms (MiniCameraManager.request).
/// </summary>
public static class MiniCameraBroadRequest
{
    /// <summary>
    /// A hero of the player's oil field slips in it (as the jellyfish of a mechanism, above a plain prop hit).
    /// </summary>
    public const int OIL_FIELD_CAMERAS = 1;
}
