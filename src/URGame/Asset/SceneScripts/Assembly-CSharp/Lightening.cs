/*
 * When instantiated over the network, resolves the target Hero from the view ID in the initial
 * data. At Start it calls hitByLightening and schedules DestroyNetworkObject for one second later.
 */
using UnityEngine;

public class Lightening :  SparkBehaviour {

    public Hero target = null;

    public Lightening()
    { }
	void Start () 
    {
        // target must be assigned by this point, because it is dereferenced here.
        target.hitByLightening();
        Invoke("DestroyNetworkObject", 1f);
	}

    void uLink_OnNetworkInstantiate(uLink.NetworkMessageInfo info)
    {
        target = this.GetComponentByViewID<Hero>(info.networkView.initialData.Read<uLink.NetworkViewID>());
    }

}
