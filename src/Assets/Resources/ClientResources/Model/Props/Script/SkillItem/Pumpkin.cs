/*
 * Pumpkin that breaks after five seconds: it hides its body child, shows its break child and
 * destroys itself half a second later. isDestroy lets startDestroy run this only once.
 */
using UnityEngine;
using System.Collections;

public class Pumpkin : SparkBehaviour
{
	bool isDestroy = false;
	
	float duration = 5.0f;
	// Use this for initialization
	void Start ()
	{
		Invoke("startDestroy",duration);
	
	}
	
	public void startDestroy()
	{
		if(!isDestroy)
		{
			isDestroy = true;
			StartCoroutine(DestroyPumpkin());
		}
	}
	
	IEnumerator DestroyPumpkin()
	{
		cachedGameObject.FindChild("body").SetActive(false);
		
		cachedGameObject.FindChild("break").SetActive(true);
		
		yield return new WaitForSeconds(0.5f);
		
		Destroy(cachedGameObject);
	}
}
