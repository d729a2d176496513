/*
 * Pet skill button for a Lion1 pet that starts its AppearSurprise routine and turns on a 3 second
 * speed-up in the Animator.
 */
using UnityEngine;
using System.Collections;

public class UIShowPetSkill3050 : UIShowPetSkillBase {

    public override void BtnClick()
    {
        if (!CanClick)
        {
            return;
        }
        base.BtnClick();
        
        Lion1 script = PetGo.GetComponent<Lion1>();
        // The coroutine runs on the Lion1 component itself, so it lives with the pet rather than
        // with this button.
        script.StartCoroutine(script.AppearSurprise());
        Animator anim = PetGo.GetComponentInChildren<Animator>();
        anim.SetBool("speedUp",true);
        anim.SetBool("onGround", true);
        StartCoroutine(ShowEnd(anim));
    }
    /// <summary>
    /// Clears only speedUp after 3 seconds; onGround stays true.
    /// </summary>
    IEnumerator ShowEnd(Animator anim)
    {
        yield return new WaitForSeconds(3f);
        anim.SetBool("speedUp",false);
    }
  
}
