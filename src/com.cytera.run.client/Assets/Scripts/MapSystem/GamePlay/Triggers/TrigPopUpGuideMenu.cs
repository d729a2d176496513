/*
 * The first Player to enter opens GuideMenu with guideType as its button type. If a GuideMenuLogic
 * is already showing, nothing changes, but the trigger is still used up.
 */
using Spark;
using UnityEngine;

public class TrigPopUpGuideMenu : MonoBehaviour
{
    private Hero colliderHero;
    public GuideType guideType;

	void OnTriggerEnter2D(Collider2D other)
	{
		var hero = other.GetComponent<Hero>();
		if (hero == null)
		{
			return;
		}
		
		if (hero is Player && colliderHero == null)
		{
			colliderHero = hero;

            if ((SparkSingleton<UIManager>.Instance.getMenu<GuideMenuLogic>() == null))
            {
                var guideMenu = SparkSingleton<UIManager>.Instance.popMenu<GuideMenuLogic>("GuideMenu", true);
                guideMenu.guideBtnType = guideType;
            }
        }
	}
    
}
