/*
 * Pet skill button that plays "attack" and briefly shows an attack effect in front of the pet.
 */
using UnityEngine;
using System.Collections;

public class UIShowPetSkill3002 : UIShowPetSkillBase
{

    public override void BtnClick()
    {
        if (!CanClick)
        {
            return;
        }
        base.BtnClick();
        Animator anim = PetGo.GetComponentInChildren<Animator>();
        anim.Play("attack");
        StartCoroutine(ShowEffect());
    }

    /// <summary>
    /// The effect is spawned 0.2 seconds in at the pet's world position plus (2, 1). It is not
    /// parented to the pet, and it is destroyed 2 seconds later.
    /// </summary>
    IEnumerator ShowEffect()
    {
        yield return new WaitForSeconds(0.2f);
        GameObject effect = ((GameObject)Resources.Load("Client/Pet/effect/attackEffect")).Clone(PetGo.transform.position + new Vector3(2, 1), Quaternion.identity);
        yield return new WaitForSeconds(2f);
        Destroy(effect);
    }
}
