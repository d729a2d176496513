/*
 * Fades two arrow sprites in or out by comparing the world positions of the first and last items
 * against reference transforms, so an arrow shows while content lies beyond that side. Start hides
 * both arrows, then runs CheckPoint once and again on every onMomentumMove of the UIScrollView on
 * the same object.
 */
using UnityEngine;

public class CheckScrollArrow : MonoBehaviour {

	public Transform leftArrow;
	public Transform rightArrow;
	private float centerPoint;
	public Transform firstItem;
	public Transform lastItem;
	public Transform leftPoint;
	public Transform rightPoint;
	private UIScrollView uiScrollView;
		
	public Movement movement;
	
	public enum Movement
	{
		None,
		Horizontal,
		Vertical,
	}

	void Start () {
		
		if (leftArrow != null) {
			leftArrow.GetComponent<UI2DSprite>().alpha = 0f;
		}
		if (rightArrow != null) {
			rightArrow.GetComponent<UI2DSprite>().alpha = 0f;
		}
		
		uiScrollView = GetComponent<UIScrollView>();
		
		uiScrollView.onMomentumMove  += CheckPoint;
		
		CheckPoint();
		
	}
		
	public delegate void OnDragNotification();
	
	public void CheckPoint () {
			
		// None skips every check, so the arrows keep whatever alpha they last had.
		if(movement == Movement.None) return;
		
		if(movement == Movement.Horizontal)
		{
			if (firstItem != null) {
				// Horizontal compares against the arrows' own x, so the right arrow shows once the
				// last item is at or past it.
				if (firstItem.transform.position.x <= leftArrow.transform.position.x) {
					leftArrow.GetComponent<UI2DSprite>().alpha = 1f;
				}
				else {
					leftArrow.GetComponent<UI2DSprite>().alpha = 0f;
				}
			}
			if (lastItem != null) {
				if (lastItem.transform.position.x >= rightArrow.transform.position.x) {
					rightArrow.GetComponent<UI2DSprite>().alpha = 1f;
				}
				else {
					rightArrow.GetComponent<UI2DSprite>().alpha = 0f;
				}
			}
		}
		else if(movement == Movement.Vertical)
		{
			if (firstItem != null) {
				// Vertical compares against leftPoint and rightPoint instead: leftArrow shows when
				// the first item is at or above leftPoint.
				if (firstItem.transform.position.y >= leftPoint.transform.position.y) {
					leftArrow.GetComponent<UI2DSprite>().alpha = 1f;
				}
				else {
					leftArrow.GetComponent<UI2DSprite>().alpha = 0f;
				}
			}
			if (lastItem != null) {
				if (lastItem.transform.position.y <= rightPoint.transform.position.y) {
					rightArrow.GetComponent<UI2DSprite>().alpha = 1f;
				}
				else {
					rightArrow.GetComponent<UI2DSprite>().alpha = 0f;
				}
			}
		}
		
		
	}
}
