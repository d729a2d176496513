using UnityEngine;

/// <summary>
/// Attach this script to important skill's parent,
/// and set the priority to a proper value (should be greater than 10).
/// </summary>
public class MiniCamRequester : SparkBehaviour
{

    public float sensorRadius = 20;
    public int priority = 20;

	// Use this for initialization
	void Start () {
        // Adds a child trigger circle of sensorRadius at this object's centre; changing
        // sensorRadius after Start has no effect.
        GameObject go = new GameObject();
        CircleCollider2D col =  go.AddComponent<CircleCollider2D>();
        col.radius = sensorRadius;
        col.isTrigger = true;
        go.transform.parent = cachedGameObject.transform;
        go.transform.localPosition = Vector3.zero;
	}
}
