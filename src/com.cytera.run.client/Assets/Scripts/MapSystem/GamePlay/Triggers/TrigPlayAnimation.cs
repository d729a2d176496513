/*
 * On the first Player entry, after the base trigger has marked itself executed, this activates the
 * animator's object and plays AnimState.
 */
using UnityEngine;

public class TrigPlayAnimation : TrigFunBase
{
    public Animator PlayerAnim;
    public string AnimState;

    public override void DoTrigFun()
    {
        if (isExecuted)
        {
            return;
        }

        base.DoTrigFun();

        PlayerAnim.gameObject.SetActive(true);

        PlayerAnim.Play(AnimState);
    }

}
