using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;

public class TrigForCameraStopMove : TrigFunBase
{
	// End duration in seconds: total time it will take to return the camera to the original position
	public float EndDuration = 1;

	public override void DoTrigFun()
	{
		if (isExecuted)
		{
			return;
		}
		base.DoTrigFun();
		ProCamera2DCinematics cinematics=ProCamera2D.Instance.GetComponent<ProCamera2DCinematics>();
		// With no cinematics component nothing is stopped. Targets are cleared before Stop, so a
		// later Play starts empty.
		if(cinematics!=null)
		{
			cinematics.CinematicTargets.Clear();
			cinematics.EndDuration = EndDuration;
			cinematics.Stop();
		}
	}
}
