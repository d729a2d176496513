/*
 * The first Player to enter activates the guide numbered GuideID, cast to GuideManagerEx.GuideId.
 * TrigAnim plays AnimName only when activation returns true and an animator is set.
 */
using Spark;
using UnityEngine;

public class TrigPopGuideDialog : MonoBehaviour
{
    private Hero colliderHero;
    public int GuideID;
    public Animator TrigAnim;
    public string AnimName;

    void OnTriggerEnter2D(Collider2D other)
	{
        var hero = other.GetComponent<Player>();
        if (hero == null)
        {
            return;
        }

        if (colliderHero == null)
        {
            colliderHero = hero;

            if (SparkSingleton<GuideManagerEx>.Instance.ActiveGuide((GuideManagerEx.GuideId)GuideID) && TrigAnim != null)
            {
                TrigAnim.Play(AnimName);
            }
        }
    }
    
}
