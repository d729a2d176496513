/// <summary>
/// Adds no behaviour of its own and uses Monkey2's skill, energy refill and cleanup unchanged.
/// </summary>
public class Monkey3 : Monkey2
{
}
