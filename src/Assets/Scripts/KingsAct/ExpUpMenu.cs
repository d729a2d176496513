/*
 * Shows account experience gained within the current level. InitMenu fills the bar with progress
 * already made toward the next level and, after 0.5 s, animates it to include the new experience.
 * Confirming queues a scene reload in the upper bar, opens level selection and closes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ExpUpMenu : URMenuBase 
{	
	public UIShowLevelBuff mCurrentLevel;
	public UILabel mTxtLevel;		
	public MenuSliderBarControl mExpSlider;

	public void InitMenu(int level, int oldExp, int newExp)
	{
		int nextLevel = level+1;
		mTxtLevel.text = nextLevel.ToString();
		// Progress is measured from the level's threshold and clamped at 0. E.g. GetExp 100,
		// oldExp 130, newExp 170 and GetLevelUpExp 200 start the bar at 30/200 = 0.15 and animate
		// it to 70/200 = 0.35. A large gain can push the target past 1.
		int preLevelUpExp = oldExp - RalbeTia.GameConfig.AccountLevelConfig.Instance.GetExp(level);
		preLevelUpExp = preLevelUpExp < 0 ? 0 : preLevelUpExp;
		int nowLevelUpExp = RalbeTia.GameConfig.AccountLevelConfig.Instance.GetLevelUpExp(level+1);
		mExpSlider._slider.value = (float)preLevelUpExp / nowLevelUpExp;
		mExpSlider.notifiyObj.GetComponent<UILabel>().text = preLevelUpExp.ToString() + "/" + nowLevelUpExp.ToString();
		mCurrentLevel.ShowItem(level,false,SparkSingleton<AccountBuffManager>.Instance.GetCurrentStageBuff(level));
		int perGainExp = newExp - oldExp;
		float toValue = ((float)(preLevelUpExp+perGainExp) / nowLevelUpExp);
		StartCoroutine(LerpSlider(toValue,nowLevelUpExp));
	}

	IEnumerator LerpSlider(float toValue,int baseValue)
	{
		yield return new WaitForSeconds(0.5f);
		yield return mExpSlider.StartCoroutine(mExpSlider.LerpValue(toValue,baseValue,MenuSliderBarControl.NotifyTextType.ValueByBase,1));
	} 

	public override void OnClick(GameObject btn)
	{	
		base.OnClick(btn);
		switch(btn.name)
		{
		case "btnConfirm":	
			SparkSingleton<UIManager>.Instance.popMenu<UpperBarLogic>("UpperBar",true).addBackLog("ReloadUIScene");
			SparkSingleton<UIManager>.Instance.popMenu("LevelSelectMenu",true);
			unpopMe();
			break;
		}
	}
}
