/*
 * Victory screen that shows the finishing rank and time with the current hero's portrait and plays
 * the victory sound. A click closes it and asks ClientBattleManager for the finish menu.
 */
using UnityEngine;
using Spark;
using RalbeTia;
using RalbeTia.Models;

public class ClearingMenuLogic : URMenuBase {

	public UILabel lblRank;
	
	public UILabel lblTime;
	
	public UI2DSprite rolePortrait;
	
	private bool enableClick;
	
	public override void onStart() {
		base.onStart();
		
		// Clicks are ignored for the first two seconds, until EnableClick runs.
		base.Invoke("EnableClick", 2f);	

		string roleName = UserDataExt.GetCurrentHeroView(UserData.Instance);
		
		var icon= Resources.Load<Sprite>("Client/Images/UI/storyMenu/img"+roleName);
		
		rolePortrait.sprite2D = icon;
		
		rolePortrait.MakePixelPerfect();
		
		rolePortrait.MarkAsChanged();
		
		SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.victroy);
	}
	
	void EnableClick(){
		enableClick = true;
	}
	
	public override void OnClick (GameObject btn)
	{
		if (!enableClick) return;
		base.OnClick(btn);
		unpopImmediate();
		SparkSingleton<ClientBattleManager>.Instance.PopFinishMenu();
	}

	internal void setValue( int rank, float finishTime)
	{
		this.lblRank.text = rank.ToString();
		// Seconds become whole milliseconds, so 83.5 becomes 83500.
		this.lblTime.text = ConvertTimeToStringHMMs((int)(finishTime *1000));
	}
}
