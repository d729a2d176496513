/*
 * Keeps the object active through its first frame, then deactivates it.
 */
using UnityEngine;
using System.Collections;

public class StartInactive : MonoBehaviour {

	// Use this for initialization
	public IEnumerator Start () 
	{
		yield return new WaitForEndOfFrame();
		gameObject.SetActive(false);
	}
}
