/*
 * Lights an activity red dot on each enable when the activity manager reports a due daily sign-in
 * or a pending popup, and hides it otherwise. Two private helpers compare dates by local calendar
 * day.
 */
using UnityEngine;
using RalbeTia.Models;
using RalbeTia.GameConfig;
using Spark;

public class RedHotActBox : MonoBehaviour {
	public UI2DSprite guideIcon;
	public System.DateTime unixTimeZero = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).ToUniversalTime();
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnEnable(){
		ShowRedIcon();
	}

	void ShowRedIcon(){

		bool isNeedSignIn = ActivityManager.Instance.IsNeedDailySign;
		bool isNeedShowPopup = ActivityManager.isNeeedPopup;

		if (isNeedSignIn || isNeedShowPopup)
		{
			guideIcon.enabled = true;
		}
		else
		{
			guideIcon.enabled = false;
		}
	}

	/// <summary>
	/// Returns false only when lastTime has the same year, month and day as the local current date.
	/// Any other date, earlier or later, counts as needing a sign-in.
	/// </summary>
	bool JudgeNeedSignIn(System.DateTime lastTime){
		bool ret = true;
		if(lastTime.Year == System.DateTime.Now.Year){
			if(lastTime.Month == System.DateTime.Now.Month){
				if(lastTime.Day == System.DateTime.Now.Day){
					ret = false;
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// Compares calendar days, not elapsed hours. registerTime is unix seconds converted to local
	/// time, and both dates are cut to midnight. Example: registered on day 1 at 23:00 and now day
	/// 8 at 00:10 gives 7 days, so true; on day 7 it gives 6, so false.
	/// </summary>
	bool JudgeLoginRewardFinish(){
		bool ret = false;
		System.DateTime unixTimeZero = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).ToUniversalTime();
		System.DateTime registerDate = unixTimeZero.AddSeconds(UserData.Instance.registerTime).ToLocalTime();
		System.DateTime targetReisterDate = new System.DateTime(registerDate.Year, registerDate.Month, registerDate.Day);
		System.DateTime targetCurrentDate = new System.DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day);
		int diffdays = targetCurrentDate.Subtract(targetReisterDate).Days;
		if(diffdays <= 6){
			ret = false;
		}else{
			ret = true;
		}
		return ret;
	}



}
