/*
 * Once triggered, clears every ProCamera2D target and follows only target. If target is unset, it
 * falls back to the player's transform and stores it in target.
 */
using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;

public class TrigSetCameraTarget : TrigFunBase
{
    public Transform target;

    public override void DoTrigFun()
    {
        if (isExecuted)
        {
            return;
        }

        base.DoTrigFun();

        ProCamera2D.Instance.RemoveAllCameraTargets(0f);

        if (target == null)
        {
            target = Player.Instance.cachedTransform;
        }

        ProCamera2D.Instance.AddCameraTarget(target, 1f, 1f, 0f, new Vector2());
    }
}
