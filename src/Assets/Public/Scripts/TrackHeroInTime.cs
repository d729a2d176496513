/*
 * Moves this object from where it stood when StartTrack was called toward a hero's current
 * position over Track_Time seconds. It calls the finish callback once on arrival, and destroys
 * itself if the hero is gone after tracking started.
 */
using System;
using UnityEngine;

/*
 * 追踪对象x秒 execute追踪结束时的回调接口
 */

public class TrackHeroInTime : SparkBehaviour {
	public Hero TrackHero;
	private float t ;
	public float Track_Time = 1;   //追踪时间限制 秒
	private Vector3 fromPos;

	private Action<GameObject> onTrackFinish;
	private bool isStart = false;
	
	public void StartTrack(Hero hero,Action<GameObject> trackFinish){
		TrackHero = hero;
		fromPos = cachedTransform.position;
		onTrackFinish = trackFinish;
		isStart = true;
	}
	
	// Update is called once per frame
	void Update () {
		if(TrackHero == null && isStart){
			DestroyObject();
		}
		if(TrackHero != null && t<1 ){
			// t is the elapsed fraction of Track_Time, so with Track_Time 2 it gains half of
			// deltaTime each frame.
			t+= Time.deltaTime/Track_Time;
			cachedTransform.position = Vector3.Lerp(fromPos, TrackHero.cachedTransform.position ,t);
			if(t>=1 && onTrackFinish != null){
				onTrackFinish(cachedGameObject);
			}
		}
	}
}
