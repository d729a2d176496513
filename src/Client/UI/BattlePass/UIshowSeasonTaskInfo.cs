/*
 * Fills one season-task row from values its caller passes in: the row number, an optional player
 * portrait, and the task text and reward, laid out according to a task state code.
 */
using System;
using URPlatformPublic;
using UnityEngine;
using URProtoData;
using URProtoDataSerializer;
using RalbeTia.Models;

public class UIshowSeasonTaskInfo : SparkBehaviour
{
	public Action callBackUpdateValue;

	public GameObject GetRewardBtn;
	public GameObject portraitObject;
	public UI2DSprite portraitImg;
	public UILabel taskDescription;
	public UILabel hasFinishState;
	public UI2DSprite rewardIcon;
	public UILabel rewardCount;
	public GameObject hasFinishCheck;

	public GameObject unLock;

	public UILabel taskIndex;
	public GameObject mySelf;
	public bool isMySelf;

	public void setValue(int index,
						string portrait,
						int _taskState,
						string _taskDescription,
						string _hasFinish,
						Sprite _rewardIcon,
						int _rewardCount)
	{
		taskIndex.text = index.ToString();
		
		// A null portrait leaves the portrait objects as they were. The mySelf marker is only ever
		// switched on here, and only when isMySelf was set before the call.
		if (portrait != null)
		{
			if (isMySelf)
			{
				mySelf.SetActive(true);
			}
			portraitObject.SetActive(true);
			portraitImg.sprite2D = PreLoadManager.Instance.GetPlayerFaceIcon(portrait.ToString());
		}

		// State 0 also shows hasFinishCheck, and state 1 fills the same fields without it. Any
		// other value shows the unLock overlay and hides the description and progress labels,
		// keeping only the reward.
		if (_taskState == 0)
		{
			// 领取
			hasFinishCheck.SetActive(true);
			taskDescription.text = _taskDescription;
			hasFinishState.text = _hasFinish;
			rewardIcon.sprite2D = _rewardIcon;
			rewardCount.text = _rewardCount.ToString();
		}
		else if (_taskState == 1)
		{
			taskDescription.text = _taskDescription;
			hasFinishState.text = _hasFinish;
			rewardIcon.sprite2D = _rewardIcon;
			rewardCount.text = _rewardCount.ToString();
		}
		else
		{
			unLock.SetActive(true);
			taskDescription.gameObject.SetActive(false);
			hasFinishState.gameObject.SetActive(false);
			rewardIcon.sprite2D = _rewardIcon;
			rewardCount.text = _rewardCount.ToString();
		}
	}
}
