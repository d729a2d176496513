/*
 * Variant of PickupPropAOE that draws from the missile, robot, magnet and speed props, each
 * matched to a child of view with that name.
 */
using UnityEngine;
using System.Collections.Generic;
public class PickupPropFront : PickupPropAOE
{
    protected override void onStart()
    {
        randomProp = new Dictionary<PropBaseId, string>();
        randomProp.Add(PropBaseId.Missile, "missile");
        randomProp.Add(PropBaseId.Robot, "robot");
        randomProp.Add(PropBaseId.Magnet, "magnet");
        randomProp.Add(PropBaseId.Speed, "speed");
    }
}
