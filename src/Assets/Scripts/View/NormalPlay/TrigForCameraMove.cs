using UnityEngine;
using System.Collections.Generic;
using Com.LuisPedroFonseca.ProCamera2D;

/// <summary>
/// One cinematic stop: its ease-in time, hold time and zoom.
/// </summary>
[System.Serializable]
public class MoveCinematicTargets
{
	public Transform target;
	public float easeInDuration = 1f;
	public float holdDuration = 1f;
	public float zoom = 1f;
}

public class TrigForCameraMove : TrigFunBase
{

	public List<MoveCinematicTargets> addTargets;
	// End duration in seconds: total time it will take to return the camera to the older position
	public float EndDuration = 1;

	public bool UseLetterbox = true;

	public override void DoTrigFun()
	{
		if (isExecuted)
		{
			return;
		}
		base.DoTrigFun();
		// The cinematics component is added if missing. Its targets are cleared so stops from an
		// earlier trigger do not replay.
		ProCamera2DCinematics cinematics=ProCamera2D.Instance.GetComponent<ProCamera2DCinematics>();
		if(cinematics==null)
		{
			cinematics = ProCamera2D.Instance.gameObject.AddComponent<ProCamera2DCinematics>();
		}
		cinematics.CinematicTargets.Clear();
		for(int i=0;i< addTargets.Count;i++)
		{
			// A null target is overwritten in the list itself with the player's transform.
			if(addTargets[i].target ==null)
				addTargets[i].target =Player.Instance.cachedTransform;
			
			cinematics.AddCinematicTarget(addTargets[i].target,addTargets[i].easeInDuration,addTargets[i].holdDuration,addTargets[i].zoom,EaseType.EaseOut,string.Empty,string.Empty);
			
		}
		// Duration in seconds: total time it will take to return the camera to the original position
		cinematics.EndDuration = EndDuration;
			
		// Display letterbox bars during this cinematic section
		cinematics.UseLetterbox = UseLetterbox;
		// End duration and letterbox are set before Play so this run uses them.
		cinematics.Play();
	}

	protected override void DoTrigFinish()
	{
		base.DoTrigFinish();
	}
}
