/*
 * Keeps a set of guide mask sprites arranged around a target widget. Each frame it checks whether
 * the target has moved or resized, and only then does it convert the target's world position into
 * this object's local space. It then places the left, right, top and bottom masks and the outline
 * rect around the target, with a 5-unit margin.
 */
using UnityEngine;

public class GuideMaskWidgetFollower : MonoBehaviour {
	
	public UIWidget target;
	public Vector3 targetPos;  
	public Vector2 targetSize;
	
	public UI2DSprite maskLeft;
	public UI2DSprite maskRight;
	public UI2DSprite maskTop;
	public UI2DSprite maskBottom;
	public UI2DSprite maskRect;
	public UI2DSprite maskHole;
	
	void Update ()
	{
		if(target != null)
		{
			if(target.cachedTransform.position != targetPos  || target.localSize != targetSize)
			{
				targetPos = target.cachedTransform.position;
				targetSize = target.localSize;
				
				Vector3 targetLocalPos = transform.InverseTransformPoint(targetPos);
				// The width is cast to int before halving. A width of 101.6 gives 101/2 = 50, plus
				// the 5 margin makes 55, so the top, bottom and rect sprites get width 110.
				int halfW = (int)targetSize.x/2 + 5;
				int halfH = (int)targetSize.y/2 + 5;
				maskLeft.cachedTransform.localPosition = new Vector3(targetLocalPos.x - halfW, maskLeft.cachedTransform.position.y, targetLocalPos.z);
				
				maskRight.cachedTransform.localPosition = new Vector3(targetLocalPos.x + halfW, maskRight.cachedTransform.position.y, targetLocalPos.z);
				
				maskTop.width = (int) halfW *2;
				maskTop.cachedTransform.localPosition = new Vector3(targetLocalPos.x - halfW, targetLocalPos.y + halfH, targetLocalPos.z);
				
				maskBottom.width = (int) halfW *2;
				maskBottom.cachedTransform.localPosition = new Vector3(targetLocalPos.x - halfW, targetLocalPos.y - halfH, targetLocalPos.z);
				
				maskRect.cachedTransform.localPosition = targetLocalPos;
				maskRect.width = (int) halfW *2;
				maskRect.height = (int) halfH *2;
				
				
				
			}
			
		}
	}
}
