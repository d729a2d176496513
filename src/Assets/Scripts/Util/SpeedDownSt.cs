/// <summary>
/// A slow-down an attack leaves on its target: how long (duration, seconds) and how much of the speed goes (ration).
/// </summary>
[System.Serializable]
public struct SpeedDownSt
{
    public float duration;
    public float ration;

    public SpeedDownSt(float duration, float ration)
    {
        this.duration = duration;
        this.ration = ration;
    }
}
