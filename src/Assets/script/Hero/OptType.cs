/// <summary>
/// Holder of what a pet skill shows on its hero (the holderType of prefabInstantiate / ServerInstantiatePrefab).
/// </summary>
public enum OptType
{
    PET_SKILL = (int)ViewHolder.HolderType.petskill,
}
