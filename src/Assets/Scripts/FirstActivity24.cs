/*
 * Button for the 24-hour offer; its static isAllow and timeFirst are shared with First24hourMenu.
 * It shows the same countdown and deactivates itself when isAllow is false, including when it is
 * enabled.
 */
using System;
using UnityEngine;

public class FirstActivity24 : MonoBehaviour 
{
	public static bool isAllow;
	public static DateTime timeFirst;
	public UILabel timeCountOnBtn;

	public TimeSpan timeSpan;

	void OnEnable()
	{
		if(isAllow == false)
		{
			gameObject.SetActive(false);
		}
	}

	void Update()
	{
		if(isAllow)
		{
			timeSpan = timeFirst.AddDays(1) - ClientTime.Now;
			timeCountOnBtn.text = timeSpan.ToString().Substring(0,8);
			if(timeSpan.Hours < 0 || timeSpan.Minutes < 0 || timeSpan.Seconds < 0)
			{
				isAllow = false;
			}
		}
		else if(gameObject.activeSelf)
		{
			gameObject.SetActive(false);
		}

	}
}
