/*
 * Shows a short-lived text bar, and starting a new one destroys any previous bar held in me. After
 * 0.5 s the move and fade tweens play, and 1.5 s later the bar is destroyed and me is cleared.
 */
using UnityEngine;
using System.Collections;

public class FloatingBarMenu : URMenuBase
{
	public UILabel contentLabel;
	public System.Action onOKClicked;

	public TweenAlpha destroyBar;
	public TweenPosition moveBar;

	public static FloatingBarMenu me = null;



	public void setText(string text)
	{
		contentLabel.text = text;
	}

	public override void onStart ()
	{
		base.onStart ();

		if (me != null)
		{
			Destroy(me.gameObject);
		}

		me = this;

		StartCoroutine(destroyMe());
	}



	IEnumerator destroyMe()
	{
		destroyBar.duration = 1;
		destroyBar.delay = 0.2f;

		yield return new WaitForSeconds(0.5f);
		moveBar.PlayForward();
		destroyBar.PlayForward();

		yield return new WaitForSeconds(1.5f);
		DestroyObject();
		me = null;
	}
}
