// The props as the older prop effects name them: the value is the prop base id Hero.SetPropEffectIcon takes
// (1060 speed, 1070 shield).
public class Item
{
	public enum ItemType
	{
		prop_dashf = 1060,
		prop_shield1f = 1070,
	}
}
