/*
 * Leaves a trail of frozen ground patches under the moving skill object, on clients only. Each
 * physics step it casts a 20-unit line down onto the Ground layer and spawns a random patch when
 * the hit point has moved more than 1 unit sideways since the last spawn. Patches more than 6
 * units below are placed 6 units under the object instead. The owner comes from the view ID read
 * in OnNetworkInst and is passed to each patch.
 */
using Spark;
using UnityEngine;

public class DragonSkill2 : SparkBehaviour, INetworkInstantiatedCallback
{
	private const float FROZEN_DIS = 20f;

	private const float MAX_FROZEN_DIS = 6f;

	public Hero skillOwner;

	public GameObject[] frozenGround;

	private int layerMask;

	private Vector2 rayStart;

	private Vector2 rayEnd;

	private Vector2 lastGroundPos;

	/// <summary>
	/// Reused buffer so the linecast does not allocate each step; only the first hit is read.
	/// </summary>
	private RaycastHit2D[] raycastHits = new RaycastHit2D[3];

	private void Start()
	{
		layerMask = LayerMask.GetMask("Ground");
	}

	private void FixedUpdate()
	{
		if (SparkNetwork.isServer)
		{
			return;
		}
		Vector3 position = cachedTransform.position;
		rayStart.Set(position.x, position.y);
		// The 20 here and the 6 below match FROZEN_DIS and MAX_FROZEN_DIS.
		rayEnd.Set(position.x, position.y - 20f);
		int num = Physics2D.LinecastNonAlloc(rayStart, rayEnd, raycastHits, layerMask);
		if (num <= 0)
		{
			return;
		}
		RaycastHit2D raycastHit2D = raycastHits[0];
		// lastGroundPos starts at zero, so the first hit spawns a patch unless its x lies within 1
		// unit of 0.
		if (Mathf.Abs(raycastHit2D.point.x - lastGroundPos.x) > 1f)
		{
			Vector2 pos;
			if (position.y - raycastHit2D.point.y > 6f)
			{
				pos = (Vector2)position - Vector2.up * 6f;
			}
			else
			{
				pos = raycastHit2D.point;
			}
			SpawnFrozenGround(pos);
			lastGroundPos = raycastHit2D.point;
		}
	}

	private void SpawnFrozenGround(Vector2 pos)
	{
		int num = Random.Range(0, frozenGround.Length);
		GameObject gameObject = frozenGround[num].Clone(pos, Quaternion.identity);
		FrozenGround component = gameObject.GetComponent<FrozenGround>();
		component.owner = skillOwner;
	}

	public void OnNetworkInst(uLink.BitStream ps)
	{
		uLink.NetworkViewID viewID = ps.Read<uLink.NetworkViewID>();
		skillOwner = this.GetComponentByViewID<Hero>(viewID);
	}
}
