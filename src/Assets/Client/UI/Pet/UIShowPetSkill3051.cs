/*
 * Pet skill button for a Lion2 pet that starts its AppearSurprise routine, plays "skill", and
 * spawns lion2skill at the pet's local origin.
 */
using UnityEngine;

public class UIShowPetSkill3051 : UIShowPetSkillBase
{

    public override void BtnClick()
    {
        if (!CanClick)
        {
            return;
        }
        base.BtnClick();
        Lion2 script = PetGo.GetComponent<Lion2>();
        script.StartCoroutine(script.AppearSurprise());
        Animator anim = PetGo.GetComponentInChildren<Animator>();
        anim.Play("skill");
        string prefabPath = "Client/Pet/skill/lion2skill";
        if (PetGo.gameObject)
        {
            ApplySkillPrefab(PetGo.gameObject, prefabPath, Vector3.zero, 1);
        }
    }
}
