/*
 * Pet skill button that spawns the Dragon2Skill prefab on the pet, plays the skill animation, and
 * after 2.5 seconds removes the prefab and returns to "run".
 */
using UnityEngine;
using System.Collections;

public class UIShowPetSkill3011 : UIShowPetSkillBase
{
    float spawnTime = 2.5f;
    Vector3 localPos = new Vector3(1.5f, 1f, 0f);
    Vector3 rotation = new Vector3(0,0,45);
    public override void BtnClick()
    {
        if (!CanClick)
        { 
            return; 
        }
        base.BtnClick();
        
        string prefabPath = "Client/Pet/skill/Dragon2Skill";
        if (PetGo.gameObject)
        {
            // The spawn goes through the base helper with local position (1.5, 1, 0), a 45 degree
            // z rotation and a final argument of 1.
            ApplySkillPrefab(PetGo.gameObject, prefabPath, localPos, rotation, 1);
            StartCoroutine(ShowEnd(PetGo.gameObject, "Dragon2Skill"));
        }
    }

    /// <summary>
    /// Holds useSkill true for the whole 2.5 seconds. It then destroys the first child named either
    /// "Dragon2Skill(Clone)" or "Dragon2Skill", so cleanup works whichever name the spawned copy
    /// ended up with.
    /// </summary>
    IEnumerator ShowEnd(GameObject obj,string skillName)
    {
        Animator anim = PetGo.GetComponentInChildren<Animator>();
        anim.SetBool("useSkill", true);
        anim.Play("skill");
        yield return new WaitForSeconds(spawnTime);
        if (obj.transform.FindChild(skillName + "(Clone)"))
        {
            Destroy(obj.transform.FindChild(skillName + "(Clone)").gameObject);
        }
        else if (obj.transform.FindChild(skillName))
         {
             Destroy(obj.transform.FindChild(skillName).gameObject);
        }
        anim.Play("run");
        anim.SetBool("useSkill", false);
    }

}
