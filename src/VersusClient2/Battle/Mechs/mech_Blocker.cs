/*
 * When a hero touches the trigger, raises the child Block wall and returns true, so the trigger
 * destroys itself.
 */
using UnityEngine;

public class mech_Blocker : MechBase
{
    public override bool trigger(GameObject target)
    {
        Hero hero = target.GetComponent<Hero>();
        if(hero != null)
        {
            cachedTransform.FindChild("Block").GetComponent<mech_Block>().activate();
            Debug.Log("wall up.");
            return true;
        }
        return false;
    }
}
