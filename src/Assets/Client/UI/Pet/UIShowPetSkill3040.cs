/*
 * Pet skill button that spawns a missileMecha prop on the pet and removes it 2 seconds later.
 */
using UnityEngine;
using System.Collections;

public class UIShowPetSkill3040 : UIShowPetSkillBase {

    float scaleSize = 2f;
    Vector3 localPosition = new Vector3(-1,1,0);
    Vector3 rotation = new Vector3(0, 0, 30f);
    public override void BtnClick()
    {
        if (!CanClick)
        {
            return;
        }
        base.BtnClick();
        string prefabPath = "Client/Props/missileMecha";
        Animator anim = PetGo.GetComponentInChildren<Animator>();
        if (PetGo.gameObject)
        {
            // The base helper gets local position (-1, 1, 0), a 30 degree z rotation and 2 as the
            // last argument.
            GameObject obj = ApplySkillPrefab(PetGo.gameObject, prefabPath, localPosition, rotation, scaleSize);
            StartCoroutine(ShowEnd(PetGo.gameObject, "missileMecha"));
        }
            
    }

    /// <summary>
    /// Destroys the first child named "missileMecha(Clone)", or "missileMecha" if no suffixed child
    /// is found, after 2 seconds.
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
