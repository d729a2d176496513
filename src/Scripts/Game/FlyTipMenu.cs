/*
 * On start, parents the tip content to the right holder when ControlMode is 0, otherwise to the
 * left holder.
 */
using UnityEngine;

public class FlyTipMenu : URMenuBase
{	
	public Transform mLeftHolder;
	public Transform mRightHolder;

	public GameObject mContent;

	public override void onStart()
	{
		base.onStart ();
		if(RalbeTia.GameConfig.UserConfig.Instance.ControlMode == 0)
		{
			SparkExtensions.setParent(mContent, mRightHolder);
		}
		else
		{
			SparkExtensions.setParent(mContent, mLeftHolder);
		}
	}
}
