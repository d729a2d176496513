using UnityEngine;

/// <summary>
/// Control what happen when it is trigger.
/// Attach it to a most high level in hierarchy.
/// </summary>
public class MechBase : SparkBehaviour
{
    //Inversly control other components, e.g. Hero, Pets and elements
    public virtual bool trigger(GameObject target)
    {
        // Returning true makes MechTrigger destroy itself; the base accepts nothing.
        return false;
    }
}
