using UnityEngine;

public class BrightMarkCircle : MonoBehaviour
{
	public float rotSpeed = 300.0f;

	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{

		// rotSpeed is degrees per second about Z; 300 gives about 0.83 turns per second at any
		// frame rate.
		transform.localRotation *= Quaternion.Euler(new Vector3(0, 0, rotSpeed) * Time.deltaTime);
	}
}
