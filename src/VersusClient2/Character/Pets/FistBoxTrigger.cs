/*
 * Aims the fist at a hero entering the outer trigger and plays the Punch animation. Heroes already
 * in the hit list of the child FistPunch are skipped, and this component shares that same list
 * object. The object is scheduled for network destruction after 15 seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class FistBoxTrigger : SparkBehaviour
{
    Transform fistTrans;

    List<Hero> hittedHeroes;


    // Use this for initialization
    void Start()
    {
        fistTrans = cachedTransform.FindChild("FistContainer");
        hittedHeroes = GetComponentInChildren<FistPunch>().hittedHeroes; ;
        this.Invoke("DestroyNetworkObject", 15);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        Hero hero = other.GetComponent<Hero>();
        if (hero != null && (!hittedHeroes.Contains(hero)))
        {
            Vector3 facePos = hero.cachedTransform.position - this.cachedTransform.position;
            // Turns the offset 90 degrees, e.g. (1,0) becomes (0,1), so LookRotation's up axis
            // points there and the fist's right axis faces the hero.
            facePos.Set(-facePos.y, facePos.x, 0);

            fistTrans.rotation = Quaternion.LookRotation(Vector3.forward, facePos);
            Animator animator = GetComponentInChildren<Animator>();
            animator.SetTrigger("Punch");
        }
    }
}
