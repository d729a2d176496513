/// <summary>
/// A SparkBehaviour subclass with no members, so it adds no behavior of its own.
/// </summary>
public class UIShowFillEnergy : SparkBehaviour
{
    
}
