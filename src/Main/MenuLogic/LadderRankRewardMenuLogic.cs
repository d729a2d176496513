/*
 * Menu class with a title label, rank badge sprite and empty constructor.
 */
using UnityEngine;
public class LadderRankRewardMenuLogic :URMenuBase {

	public UILabel titleLabel;
	public UI2DSprite rankBadge;

	public LadderRankRewardMenuLogic ()
	{
	}
	
}
