/// <summary>
/// Where a prop a hero holds came from, as its prop type tells it: a picked-up hero prop (the unique prop of
/// propUniqueFire and the others, id 1000+) is of PropType.Unique.
/// </summary>
public static class EffectSourceType
{
    public const PropType pick = PropType.Unique;
}
