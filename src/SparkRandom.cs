// The game's shared random source for values that need no engine state (a depth jitter, a pick).
public static class SparkRandom
{
    public static readonly System.Random Random = new System.Random();
}
