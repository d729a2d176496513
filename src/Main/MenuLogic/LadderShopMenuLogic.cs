/*
 * Menu class deriving from URMenuBase, declaring only an empty constructor.
 */
using UnityEngine;

public class LadderShopMenuLogic : URMenuBase {
	public LadderShopMenuLogic ()
	{
	}
}
