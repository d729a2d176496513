/*
 * Counts black-man PVP rounds where the player was the black man and caught at least param heroes.
 * The threshold param comes from InitParam.
 */
using UnityEngine;

public class BlackTask4 : DailyTaskBase
{

	public override void InitParam (int param)
	{
		base.InitParam (param);
		this.param = param;
	}
	/// <summary>
	/// This stays 0 until InitParam runs, so any non-negative catch count passes the check.
	/// </summary>
	int param = 0;
	public void Start() 
		{ 
				  SparkNotification.Instance.AddListener(this, RMDEMO_Client.EVENT_PVP_BLACKMAN);
		
	}
	
	public void onPVPBlackMan(SparkEvent e) 
				{
						PVPBattleResult result = SparkSingleton<ClientBattleManager>.Instance.GetBattleResultById((int)RalbeTia.Models.UserData.Instance.id);
						if(result.accountInfo.isBalckMan)
						{
								if(result.catchedHeroCount >= param)
								{
										increaseStatusValue();
                                        RalbeTia.Models.UserData.Instance.rankTask.val = status.val;
								}
						}
	}
}
