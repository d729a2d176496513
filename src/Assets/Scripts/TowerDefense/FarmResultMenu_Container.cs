/*
 * Holds one result row's count, exp and gold labels, item grid and scroll view, which
 * FarmResultMenulogic fills.
 */
using UnityEngine;

public class FarmResultMenu_Container : MonoBehaviour 
{
	public UILabel txtCount;
	public UILabel txtExp;
	public UILabel txtGold;
	public UIGrid grid;
	public UIScrollView scroll;
}
