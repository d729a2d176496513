/*
 * At Start, copies sortingLayerName to the renderer on the attached particle system's GameObject.
 */
using UnityEngine;

public class SetParticleSortingLayer : MonoBehaviour {

    public string sortingLayerName = null;

	void Start () {
        GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = sortingLayerName;
	}

}
