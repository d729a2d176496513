/*
 * Shows or hides the left and right arrows of a centered scroll view according to which grid child
 * UICenterOnChild has just centered. The grid and the centering component are looked up under
 * ScrollView on first use and then cached. Start subscribes to onCenter, so the arrows are updated
 * each time a centering finishes.
 */
using UnityEngine;
public class CheckCenterScrollArrow: SparkBehaviour {
	
	public GameObject ArrowLeft;
	public GameObject ArrowRight;
	
	public UIScrollView ScrollView;
	
	private UIGrid grid;
	
	private UIGrid mGrid{
		get {
			if(grid==null){
				grid=ScrollView.GetComponentInChildren<UIGrid>();
			}
			return grid;
		}
	}
	private UICenterOnChild centerChild;
	private UICenterOnChild mCenterChild{
		get {
			if(centerChild==null){
				centerChild=ScrollView.GetComponentInChildren<UICenterOnChild>();;
			}
			return centerChild;
		}
	}

	void Start() {
		mCenterChild.onCenter+=OnCenterFinish;
	}
	
	void OnCenterFinish(GameObject centerGo)
	{
		var count = mGrid.GetChildList().Count;
		
		var itemFirst = mGrid.GetChild(0).gameObject;
		var itemLast = mGrid.GetChild(count-1).gameObject;
		
		if(count ==1)
		{
			ArrowLeft.SetActive(false);
			ArrowRight.SetActive(false);
		}
		else if(centerGo == itemFirst)
		{
			ArrowLeft.SetActive(false);
			ArrowRight.SetActive(true);
		}
		else if(centerGo == itemLast)
		{
			ArrowLeft.SetActive(true);
			ArrowRight.SetActive(false);
		}
		else
		{
			ArrowLeft.SetActive(true);
			ArrowRight.SetActive(true);
		}
	}
}
