/*
 * Menu class deriving from URMenuBase, declaring only an empty constructor.
 */
using UnityEngine;

public class LadderGroupRankingMenuLogic : URMenuBase {
	public LadderGroupRankingMenuLogic ()
	{
	}
}
