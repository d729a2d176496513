/*
 * Using the prop asks the server, by RPC, to spawn a lightning prefab 4.5 units above each
 * opposing hero in the battle, and the client drops the prop component right after sending. Each
 * instance is owned by the sender, grouped by battle id and given the target hero's view id as
 * instantiation data.
 */
using UnityEngine;
using System.Collections.Generic;

public class propLightening : PropBase
{
	string lighteningPrefab = "Client/Props/Lightening";

	public override void useProp ()
	{
		base.useProp ();
		
		networkView.RPC (uLink.NetworkFlags.NoTimestamp, "usePropServer", uLink.RPCMode.Server);
		Destroy (this);
	}

	[RPC]
	void usePropServer (uLink.NetworkMessageInfo info)
	{
		
		owner = GetComponent<Hero> ();
		BattleManager battle = owner.battleManager;
		List<Hero> heros = battle.Heros;
		heros = owner.RemoveFriends(heros);
		foreach (Hero hero in heros)
			if (hero != owner) {
				Vector3 heroPositions = hero.cachedTransform.position;
				heroPositions.y += 4.5f;
				uLink.Network.Instantiate (info.sender, lighteningPrefab, lighteningPrefab, lighteningPrefab,
                                           heroPositions, Quaternion.identity, (uLink.NetworkGroup)battle.id,
                                           hero.networkView.viewID);
			}
	}

	public override PropType propType {
		get {
			return PropType.BUTT;
		}
	}
}
