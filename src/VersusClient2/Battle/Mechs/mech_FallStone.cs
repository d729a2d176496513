/*
 * When a hero enters, activates the child Stone object and returns true, so the trigger destroys
 * itself.
 */
using UnityEngine;

public class mech_FallStone : MechBase
{
    public override bool trigger(GameObject target)
    {
        Hero hero = target.GetComponent<Hero>();
        if (hero != null)
        {
            cachedTransform.FindChild("Stone").gameObject.SetActive(true);
            Debug.Log("Stone fall.");
            return true;
        }
        return false;
    }
}
