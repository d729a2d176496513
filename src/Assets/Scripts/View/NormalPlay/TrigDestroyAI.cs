/*
 * When the player enters, destroys every listed AI still present and, if the battle menu is open,
 * removes that AI's pad and progress entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrigDestroyAI : MonoBehaviour {

	public List<Hero> AIs;

	void OnTriggerEnter2D(Collider2D other)
	{
        Hero hero = other.GetComponent<Hero>();
        if (hero == null)
        {
            return;
        }
		if(hero is Player)
		{

            BattleMenuLogic menu = SparkSingleton<UIManager>.Instance.getMenu<BattleMenuLogic>();
            for(int i=0;i<AIs.Count;i++)
            {
                Hero h = AIs[i];
                // Unity's bool check skips entries that are already destroyed, so a second entry
                // by the player does nothing to them.
                if (h)
                {

                    Camera cameraSmall = h.GetComponentInChildren<Camera>();
                    if (cameraSmall != null && cameraSmall.name == "SmallCamera")
                    {
                        // Detaches every child of the SmallCamera's grandparent before Destroy, so
                        // that when that grandparent lies inside the AI's hierarchy, the camera's
                        // branch is not destroyed along with it.
                        cameraSmall.transform.parent.parent.DetachChildren();
                    }
                    Destroy(AIs[i].cachedGameObject);


                    if (menu != null) {
                        menu.RemoveHeroPadAndProg(AIs[i]);
                    }
                }

            }
            
		}
	}
}
