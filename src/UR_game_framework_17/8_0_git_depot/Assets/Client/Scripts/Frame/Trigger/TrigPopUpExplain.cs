/*
 * A trigger that shows an explanation sprite on the ExplainMenu, opening the menu if needed, when
 * the player first enters. Text is faded out on exit. fadeInPos chooses the left or right side for
 * both steps.
 */
using UnityEngine;

public class TrigPopUpExplain : MonoBehaviour
{

	public Sprite PopUpSprite;

	public enum FadeInPos
	{
		Left,
		Right
	}

	public FadeInPos fadeInPos;

	/// <summary>
	/// Set on the first entry and never cleared, so later entries show nothing while exits still
	/// fade out.
	/// </summary>
	private Player TrigHero;



	// Use this for initialization
	void Start ()
	{
	
	}

	void OnTriggerEnter2D(Collider2D other) {
		Player player = other.GetComponent<Player>();
		if (null == player || null != TrigHero)
						return;

		TrigHero = player;


		ExplainMenu menu;
		// Reuses an open ExplainMenu, and opens one only when none is shown.
		menu = SparkSingleton<UIManager>.Instance.getMenu<ExplainMenu>();
		if(null == menu)
		{
			menu = SparkSingleton<UIManager>.Instance.popMenu<ExplainMenu>("ExplainMenu");
		}
		
		if (fadeInPos == FadeInPos.Left) 
		{	
			menu.LeftFadeIn(PopUpSprite);
		}

		if (fadeInPos == FadeInPos.Right) 
		{	
			menu.RightFadeIn(PopUpSprite);
		}
	}
		
	void OnTriggerExit2D(Collider2D other) {
		Player player = other.GetComponent<Player>();
		if (null == player || null == TrigHero) 
						return ;


		ExplainMenu menu;

		menu = SparkSingleton<UIManager>.Instance.getMenu<ExplainMenu>();
		// The exit path only fetches the menu and does not open one.
		if (fadeInPos == FadeInPos.Left) 
				{		
						menu.LeftTextFadeOut();
				}
		
				if (fadeInPos == FadeInPos.Right) 
				{		
						menu.RightTextFadeOut();
				}
	}
}
