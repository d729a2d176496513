/*
 * Pet skill button that plays the pet's "attack" animation after the base click handling.
 */
using UnityEngine;

public class UIShowPetSkill3000 : UIShowPetSkillBase
{

    public override void BtnClick()
    {
        // The early return stops both the base handler and the animation from running when
        // CanClick is false.
        if (!CanClick)
        { 
            return; 
        }
        base.BtnClick();
        Animator anim = PetGo.GetComponentInChildren<Animator>();
        anim.Play("attack");

    }
}
