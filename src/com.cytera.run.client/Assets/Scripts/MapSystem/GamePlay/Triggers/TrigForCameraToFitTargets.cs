/*
 * When a Player enters, the base trigger calls DoTrigFun. It makes sure the ProCamera2D instance
 * has a zoom-to-fit component with MaxZoomOutAmount set to 8, then adds addTargets as camera
 * targets. DoTrigFinish removes those targets again after the base delay.
 */
using UnityEngine;
using System.Collections.Generic;
using Com.LuisPedroFonseca.ProCamera2D;

public class TrigForCameraToFitTargets : TrigFunBase
{
    public List<Transform> addTargets;
    public override void DoTrigFun()
    {
        // This check runs before base.DoTrigFun sets the flag, so a repeated call adds no targets.
        if(isExecuted)
        {
            return;
        }

        base.DoTrigFun();
        
        var comp = ProCamera2D.Instance.GetComponent<ProCamera2DZoomToFitTargets>();
        if (comp == null)
        {
            comp = ProCamera2D.Instance.gameObject.AddComponent<ProCamera2DZoomToFitTargets>();
        }
        comp.MaxZoomOutAmount = 8;

        ProCamera2D.Instance.AddCameraTargets(addTargets, 1f, 1f, 0, new Vector2());

    }


    protected override void DoTrigFinish()
    {
        base.DoTrigFinish();

        for (int i = 0; i < addTargets.Count; i++)
        {
            ProCamera2D.Instance.RemoveCameraTarget(addTargets[i], 0f);
        }

    }
}
