/*
 * Lets a path waypoint override CamStartPatrol's patrol speed.
 */
using UnityEngine;

public class CamPathProperty : MonoBehaviour {
    public int PatrolSpeed = 3;
    public CamPathProperty() { }
}
