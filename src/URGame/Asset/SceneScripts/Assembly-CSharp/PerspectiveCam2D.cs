/*
 * At Start, makes the attached camera sort transparent objects along its view direction rather
 * than by distance from its position.
 */
using UnityEngine;

public class PerspectiveCam2D : MonoBehaviour {

	void Start () {
        GetComponent<Camera>().transparencySortMode = TransparencySortMode.Orthographic;
	}

}
