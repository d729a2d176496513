/*
 * Variant of PickupPropAOE that draws from the missile, Octopus (child named trap) and speed
 * props.
 */
using UnityEngine;
using System.Collections.Generic;

public class PickupPropBack : PickupPropAOE
{
    protected override void onStart()
    {
		randomProp = new Dictionary<PropBaseId, string>();
		randomProp.Add(PropBaseId.Missile, "missile");
        randomProp.Add(PropBaseId.Octopus, "trap");
        randomProp.Add(PropBaseId.Speed, "speed");
    }
}
