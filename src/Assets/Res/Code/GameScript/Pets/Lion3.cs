/*
 * Replaces the base lion's +5 rightward velocity burst with a max-speed change by ration, without
 * the 3-second cooldown gate.
 */
using UnityEngine;

/// <summary>
/// 金狮终极形态
/// </summary>
public class Lion3 : Lion2
{
    public override void AddSpeed()
    {
        if (anim != null)
        {
            anim.SetBool("speedUp", true);
        }
        owner.changeMaxSpeed(ration);
    }
}
