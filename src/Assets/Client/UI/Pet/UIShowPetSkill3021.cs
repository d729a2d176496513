/*
 * Pet skill button that spawns the magicbroomSkill prefab on the pet at local (2.5, 1, 0) and
 * removes it after 2 seconds.
 */
using UnityEngine;
using System.Collections;

public class UIShowPetSkill3021 : UIShowPetSkillBase {

    float scaleSize = 30f;
    Vector3 localPos = new Vector3(2.5f, 1f, 0f);
  
    public override void BtnClick()
    {
        if (!CanClick)
        {
            return;
        }
        base.BtnClick();
        
        string prefabPath = "Client/Pet/skill/magicbroomSkill";
        if (PetGo.gameObject)
        {
            // Passed to the base helper with 30 as the last argument.
            ApplySkillPrefab(PetGo.gameObject, prefabPath, localPos, scaleSize);
            StartCoroutine(ShowEnd(PetGo.gameObject, "magicbroomSkill"));
        }
    }

    /// <summary>
    /// Destroys the first child matching the name with the "(Clone)" suffix, or without it if no
    /// suffixed child exists.
    /// </summary>
    IEnumerator ShowEnd(GameObject obj, string skillName)
    {
        yield return new WaitForSeconds(2f);
        if (obj.transform.FindChild(skillName + "(Clone)"))
        {
            Destroy(obj.transform.FindChild(skillName + "(Clone)").gameObject);
        }
        else if (obj.transform.FindChild(skillName))
        {
            Destroy(obj.transform.FindChild(skillName).gameObject);
        }
    }
}
