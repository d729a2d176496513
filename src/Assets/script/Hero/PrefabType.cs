/// <summary>
/// Holder types of the prefabs that props spread over the network: an octopus trap stays where it is dropped (world
/// position), the jellyfish breaker hangs on the hero's wand.
/// </summary>
public static class PrefabType
{
    public const int Octopus1 = (int)ViewHolder.HolderType.none;
    public const int JellyFishBreaker = (int)ViewHolder.HolderType.wand;
}
