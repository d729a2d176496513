/*
 * Every 4.5 s after init, with the first spawn also after 4.5 s, the broom drops a bubble at
 * SpawnPos whose BroomStarHit belongs to the owner. The spawn has no server or client check, so it
 * runs on every instance that calls init.
 */
using Spark;
using UnityEngine;

public class MagicBroom3 : MagicBroom2
{
	public Transform SpawnPos;

	protected string prefab = "Client/Pet/BroomBubble";

	private float spawnTime = 4.5f;

	public override void init(Hero owner, float speedRatio)
	{
		base.init(owner, speedRatio);
		InvokeRepeating("SpawnAStar", spawnTime, spawnTime);
	}

	private void SpawnAStar()
	{
		GameObject gameObject = Resources.Load<GameObject>(prefab).Clone(SpawnPos.position, Quaternion.identity);
		gameObject.GetComponent<BroomStarHit>().owner = this.owner;
	}
}
