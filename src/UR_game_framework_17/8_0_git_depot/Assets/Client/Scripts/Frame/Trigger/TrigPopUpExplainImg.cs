/*
 * A trigger that fades a prefab image into the ExplainMenu, opening the menu if needed, on the
 * player's first entry. It fades the image out on exit. TrigHero latches that first entry and is
 * never cleared.
 */
using UnityEngine;

public class TrigPopUpExplainImg : MonoBehaviour
{


	public GameObject prefab;

	private Player TrigHero;

	void OnTriggerEnter2D(Collider2D other) {
		Player player = other.GetComponent<Player>();
		if (null == player || null != TrigHero)
						return;

		TrigHero = player;


		ExplainMenu menu;
		menu = SparkSingleton<UIManager>.Instance.getMenu<ExplainMenu>();
		if(null == menu)
		{
			menu = SparkSingleton<UIManager>.Instance.popMenu<ExplainMenu>("ExplainMenu");
		}

		menu.FadeInImg(prefab);
	}

	void OnTriggerExit2D(Collider2D other) {
		Player player = other.GetComponent<Player>();
		if (null == player || null == TrigHero) 
						return ;


		ExplainMenu menu;

		menu = SparkSingleton<UIManager>.Instance.getMenu<ExplainMenu>();

		menu.FadeOutImg();
	}
	
}
