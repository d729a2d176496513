/// <summary>
/// Sent with OnStaValueChange when a hero's stamina changes: the change (addSta, negative for a loss), the maximum and
/// the value after it, the cause (param: 0 self, prop type of the hit, -1 from the server) and who caused it.
/// </summary>
public class StaChangeData
{
    public float addSta;
    public float maxSta;
    public int param;
    public float currentSta;
    public Hero owner;
}
