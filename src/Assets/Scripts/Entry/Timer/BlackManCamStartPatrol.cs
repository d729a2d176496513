/*
 * Moves a camera object from its start to racePoint[7] at 3 units per second, waits a second, then
 * plays the tween back. While it returns, it polls each frame until its truncated local x equals
 * the player's, calling SendMessageToStartRun for each race point it passes. It then glides into
 * the player's CameraHolder and parents itself there.
 */
using Spark;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class BlackManCamStartPatrol : SparkBehaviour {
    public Transform[] racePoint;
    private TweenPosition tp;
    private bool enableTween = true;
	private float traceTime = 0.25f;
    private const float Patrol_Speed = 3;
	[HideInInspector]
	public Transform PlayerPosition;        //是否移动与此相关

    private void Start()
    {
        tp = cachedTransform.GetComponent<TweenPosition>();

        StartCoroutine(StartMoveCam());
    }

	public IEnumerator StartMoveCam(){
		if (!enableTween)
        {
            yield break;
        }

		Vector3 m_pos = cachedTransform.position;
		// Needs at least eight race points; the camera keeps its own z.
		Vector3 pos1 = new Vector3 (racePoint[7].position.x, racePoint[7].position.y, m_pos.z);
		float distance = (pos1 - m_pos).magnitude;
		tp = TweenPosition.Begin (cachedGameObject, distance / Patrol_Speed, pos1, true);
		// Example: 12 units at 3 per second tweens for 4 s, and the wait is 5 s.
		yield return new WaitForSeconds(distance / Patrol_Speed + 1f);
		tp.PlayReverse();
		StartCoroutine(CheckPoint());
	}
	IEnumerator CheckPoint(){
		if (PlayerPosition == null) {
			yield break;
		}
		// The int cast happens before the multiply, so this just truncates: 3.7 gives 3.
		float camPos = (int)cachedTransform.localPosition.x * 10 / 10;
		// If the truncated values never become equal, the loop keeps polling every frame.
		while (camPos != (int)PlayerPosition.localPosition.x * 10/ 10)
		{
			camPos = (int)cachedTransform.localPosition.x * 10/ 10;
			// Counts down, so when several points match the same x the highest index is sent
			// first.
			for (int i = racePoint.Length; i>0 ; i--) {
				if (camPos == (int)racePoint [i - 1].localPosition.x * 10/ 10) {
					SendMessageToStartRun (i - 1);	
				}
			}
			yield return null;
		}
		// Turns the tween off before SetCamInPlayer destroys it.
		tp.enabled = false;
		SetCamInPlayer();
	}

	private void SendMessageToStartRun(int index){
	}
    public void SetCamInPlayer()
    {
        Transform camHolder = Player.Instance.cachedTransform.FindChild("CameraHolder").transform;
        Destroy(tp);
        StartCoroutine(tracePlayer(camHolder));
    }

	private IEnumerator tracePlayer(Transform camHolder)
	{
		// Closes the gap linearly over traceTime. Each frame the camera sits t times the starting
		// distance from the holder, along the current direction, with t falling from 1 to 0; this
		// keeps up with a moving player.
		Vector3 vec = cachedTransform.position - camHolder.position;
		float distance = vec.magnitude;
		float startTime = Time.time;
		// Yields once so that Time.time has moved past startTime.
		yield return null;
		while (Time.time - startTime <= traceTime)
		{
			float t = 1f - (Time.time - startTime) / traceTime;
			float targetMagnitude = t * distance;
			Vector3 player = camHolder.position;
			Vector3 dir = camHolder.position - cachedTransform.position;
			Vector3 targetPos = player - dir.normalized * targetMagnitude;
			cachedTransform.position = targetPos;
			yield return null;
		}
		cachedTransform.SetParent(camHolder);
		Vector3 camLocalPos = cachedTransform.localPosition;
		// Only x and y are zeroed, so the camera keeps its depth offset under the holder.
		camLocalPos.x = camLocalPos.y = 0;
		cachedTransform.localPosition = camLocalPos;
	}
}
