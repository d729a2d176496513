/// <summary>
/// Where an effect prefab of a hero is put (the holderType of RMDEMO_Client.prefabInstantiate and
/// ServerInstantiatePrefab, read by Hero.GetPropHolder).
/// </summary>
public enum PrefabTag
{
    Collider = (int)ViewHolder.HolderType.shield,
    EffectLayer = (int)ViewHolder.HolderType.vertigo,
    BuffLayer = (int)ViewHolder.HolderType.pumpkin,
}
