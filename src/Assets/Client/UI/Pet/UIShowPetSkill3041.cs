/*
 * Pet skill button that spawns the mecha2skill prefab on the pet at local (3.5, 1.5, 0).
 */
using UnityEngine;

public class UIShowPetSkill3041 : UIShowPetSkillBase
{
    float scaleSize = 1f;
    Vector3 localPosition = new Vector3(3.5f, 1.5f, 0);
    public override void BtnClick()
    {
        if (!CanClick)
        {
            return;
        }
        base.BtnClick();
        string prefabPath = "Client/Pet/skill/mecha2skill";
        Animator anim = PetGo.GetComponentInChildren<Animator>();
        if (PetGo.gameObject)
        {
            // Passed to the base helper with 1 as the last argument.
            ApplySkillPrefab(PetGo.gameObject, prefabPath, localPosition, scaleSize);
        }
    }
    
}
