/*
 * A PickupProp whose fixed prop is drawn at random at start from a map of prop ids to child names,
 * with subclasses overriding onStart to supply another map. After the draw, every child of view
 * whose name differs from the chosen entry is destroyed, leaving only the matching model. With no
 * view assigned, the prop is still drawn but no children are removed.
 */
using UnityEngine;
using System.Collections.Generic;
public class PickupPropAOE : PickupProp {

	
	protected Dictionary<PropBaseId, string> randomProp = null;
	
	public Transform view;

    // Use this for initialization
    void Start()
    {
        onStart();

        List<PropBaseId> lstPropBase = new List<PropBaseId>(randomProp.Keys);

        // Must run after onStart, which fills randomProp; the chosen id then drives the PickupProp
        // pickup logic.
        propBaseId = lstPropBase.PickRandom();

        string tempKeyName = randomProp[propBaseId];

		if (view == null)
			return;
		
        List<GameObject> toRemoveObj = new List<GameObject>();

        for (int i = 0; i < view.childCount; i++)
        {
            var tempObj = view.GetChild(i);
            if (tempObj.name != tempKeyName)
            {
                toRemoveObj.Add(tempObj.gameObject);
            }
        }

		for(int i = 0; i < toRemoveObj.Count; i++)
		{
            Destroy(toRemoveObj[i]);
		}

    }
	
	protected virtual void onStart()
	{
		randomProp = new Dictionary<PropBaseId, string>();
		randomProp.Add(PropBaseId.Magnet, "magnet");
		randomProp.Add(PropBaseId.Robot, "robot");
        randomProp.Add(PropBaseId.Morph, "morph");
        randomProp.Add(PropBaseId.Octopus, "trap");
	}
}
