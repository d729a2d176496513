/// <summary>
/// Side of the guide mask's hole where its arrow points from; the arrow turns 90 degrees per step (guide config
/// Mask.ArrowPos, ShowMaskData.arrowPos).
/// </summary>
public static class ArrowPos
{
    public const int Up = 0;
    public const int Left = 1;
    public const int Down = 2;
    public const int Right = 3;
}
