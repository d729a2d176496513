using UnityEngine;

public class UserInfo : SparkSingleton<UserInfo> {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
