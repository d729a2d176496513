/*
 * When the first AI enters the trigger, it applies the configured prop effect to the player.
 * Missile spawns a Missile1 prefab at that AI's position whose AutoTrackHero targets the player
 * and starts tracking, and Morph calls sheeped on the player with the MorphEffect1 effect. Octopus
 * and Robot do nothing. Any other value, including the default BUTT, is only logged.
 */
using UnityEngine;

public class TrigToHitPlayer : MonoBehaviour
{
    public PropBaseId propBaseId = PropBaseId.BUTT;
    private Hero colliderHero;

    void OnTriggerEnter2D(Collider2D other)
    {
        Hero tempHero = other.GetComponent<Hero>();
        if(tempHero==null)
        {
            return;
        }
        // colliderHero is set on the first hit, so later AIs entering do nothing.
        if(tempHero is AI && colliderHero == null)
        {
            colliderHero = tempHero;
            HitPlayer(tempHero, propBaseId);
        }
    }

    void HitPlayer(Hero Ai,PropBaseId propBaseId)
    {
        switch(propBaseId)
        {
            case PropBaseId.Missile:
                GameObject missile = Resources.Load<GameObject>("Client/Props/Missile1").Clone(Ai.cachedTransform.position, Quaternion.identity);
                AutoTrackHero autoTrackHero = missile.GetComponent<AutoTrackHero>();
                autoTrackHero.missileTarget = Player.Instance;
                autoTrackHero.StartCoroutine(autoTrackHero.startTrack(1f));
                break;
            case PropBaseId.Morph: 
                Player.Instance.sheeped(5f, "MorphEffect1", 0.5f, 20f, null);
                break;
            case PropBaseId.Octopus:
                break;
            case PropBaseId.Robot:
                break;
            default:
                Spark.SparkLog.Log("prop type err,type = " + propBaseId);
                break;
        }
    }
}
