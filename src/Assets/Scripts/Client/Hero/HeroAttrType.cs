/// <summary>
/// Index of a value in the effect list of a prop's config row (HeroAttribute.GetXxxAttackValue fills a double[7]
/// with `prop.effect` in order).
/// </summary>
public enum HeroAttrType
{
    mesocarp1 = 0,
    mesocarp3 = 2,
    mesocarp4 = 3,
    mesocarp5 = 4,
}
