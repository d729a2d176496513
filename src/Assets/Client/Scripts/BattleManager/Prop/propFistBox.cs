/*
 * On use, the local client sends the owner's 2D position to the server and removes this prop
 * component. The server then network-instantiates the fist box prefab at that point, one unit
 * toward the camera on z, in the battle's network group and owned by the sender.
 */
using UnityEngine;

public class propFistBox : PropBase
{
	string fistBoxPrefab = "Client/Props/FistBox";

	public override void useProp ()
	{
		base.useProp ();
		Vector2 fistPostion = owner.cachedTransform.position;

		networkView.RPC (uLink.NetworkFlags.NoTimestamp, "usePropFistBox", uLink.RPCMode.Server, fistPostion);
		Destroy (this);
	}
	[RPC]
	void usePropFistBox (Vector2 fistPostion, uLink.NetworkMessageInfo info)
	{
		Spark.SparkLog.Log ("prop fist:postion=" + fistPostion);
		owner = GetComponent<Hero> ();
		BattleManager battle = owner.battleManager;
		Vector3 v = new Vector3(fistPostion.x,fistPostion.y,-1);
		uLink.Network.Instantiate (info.sender, fistBoxPrefab, fistBoxPrefab, fistBoxPrefab, v, 
			Quaternion.identity, (uLink.NetworkGroup)battle.id);
	}

	public override PropType propType {
		get {
			return PropType.BUTT;
		}
	}
}
