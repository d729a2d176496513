/*
 * When the target hero enters, sets its pet duration to mountTime, fills its energy to maxEnergy
 * and calls tryMount.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class TrigStartMount : MonoBehaviour
{
    public Hero target;
    public float mountTime = 10f;
    public void OnTriggerEnter2D(Collider2D collision)
    {
        Hero hero = collision.GetComponent<Hero>();
        if (hero == this.target)
        {
            hero.GetComponent<HeroAttribute>().petDurationTime = mountTime;
            hero.Energy = hero.maxEnergy;
            hero.tryMount();
        }
    }
}
