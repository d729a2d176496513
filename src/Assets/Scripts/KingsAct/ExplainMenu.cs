/*
 * Moves explanation sprites and an illustration in and out. onStart records where the left and
 * right sprites start. FadeInText slides a sprite to x 0 and sizes it to its rect, and the text
 * fade-outs slide it back to the recorded start, so onStart must run first. FadeInImg replaces the
 * container's content and slides it to x 300. ImgOut slides it to x 910 and clears it once the
 * tween ends. All tweens last 0.3 s and ignore time scale, so they also run while the game is
 * paused.
 */
using UnityEngine;
using System.Collections;

public class ExplainMenu : URMenuBase  
{
	public UI2DSprite left;
	public UI2DSprite right;
	public Transform imgContainer;
	
	private Vector3 leftStartPos;
	private Vector3 rightStartPos;

	public override void onStart ()
	{
		base.onStart ();

		leftStartPos = left.cachedTransform.localPosition;
		rightStartPos = right.cachedTransform.localPosition;
	}

	public void LeftFadeIn(Sprite sprite)
	{
		FadeInText(left,sprite);
	}

	public void RightFadeIn(Sprite sprite)
	{
		FadeInText(right,sprite);
	}

	public void FadeInImg(GameObject prefab)
	{
		imgContainer.DestroyAllChildren();

		var go = prefab.Clone();
		go.setParent(imgContainer,1);

		// Tile maps in the fresh clone are built and the render queue refreshed before the
		// container slides in.
		var tileMaps = go.GetComponentsInChildren<tk2dTileMap>();
		foreach(var t in tileMaps)
		{
			t.ForceBuild();
		}
		imgContainer.GetComponent<SpriteRenderQ>().updateRenderQ();
		Vector3 targetPos = new Vector3(300,imgContainer.localPosition.y,-1);
		TweenPosition.Begin(imgContainer.gameObject,0.3f,targetPos).ignoreTimeScale = true;
	}

	IEnumerator ImgOut()
	{
		float xPosition = 910;
		var startPos = imgContainer.localPosition;
		var targetPos = new Vector3(xPosition,startPos.y,0);
		var tween = TweenPosition.Begin(imgContainer.gameObject,0.3f,targetPos);
		tween.ignoreTimeScale = true;
		// Children are destroyed only after the slide-out finishes, so the image stays visible
		// while it leaves.
		yield return new WaitForAnimation(tween);
		imgContainer.DestroyAllChildren();
	}

	public void FadeOutImg()
	{
		StartCoroutine(ImgOut());
	}

	public void LeftTextFadeOut()
	{
		var tween = TweenPosition.Begin(left.cachedGameObject,0.3f,leftStartPos);
		tween.ignoreTimeScale = true;
	}

	public void RightTextFadeOut()
	{
		var tween = TweenPosition.Begin(right.cachedGameObject,0.3f,rightStartPos);
		tween.ignoreTimeScale = true;
	}

	void FadeInText(UI2DSprite label,Sprite sprite)
	{
		Vector3 pos = label.cachedTransform.localPosition;
		label.sprite2D = sprite;
		label.width = (int)sprite.rect.width;
		label.height = (int)sprite.rect.height;
		Vector3 targetPos = new Vector3(0,pos.y,0);
		TweenPosition.Begin(label.cachedGameObject,0.3f,targetPos).ignoreTimeScale = true;
	}
	
}
