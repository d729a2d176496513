/*
 * Pet skill button that plays "skill" and throws a banana prefab from the pet. The banana is
 * pushed up and to the left, then removed 2 seconds later.
 */
using UnityEngine;
using System.Collections;

public class UIShowPetSkill3001 : UIShowPetSkillBase
{
    private float power = 100;
    public override void BtnClick()
    {
        if (!CanClick)
        {
            return;
        }
        base.BtnClick();
        Animator anim = PetGo.GetComponentInChildren<Animator>();
        anim.Play("skill");
        string prefabPath = "Client/Pet/skill/banana";
        if (PetGo.gameObject)
        {
            StartCoroutine(ApplySkillPrefab(PetGo.gameObject, prefabPath));
        }
            
    }

    /// <summary>
    /// After a 0.4 second delay, any existing child named "banana" is hidden. Then a new copy gets
    /// a force of (-1, 1, 0) × 100 = (-100, 100, 0), is parented to the pet, and is placed at local
    /// (1, 2, 0).
    /// </summary>
    IEnumerator ApplySkillPrefab(GameObject targetObj, string prefabPath)
    {
        yield return new WaitForSeconds(0.4f);
        if (targetObj.FindChild("banana"))
        {
            targetObj.FindChild("banana").SetActive(false);
        }
        GameObject banana = Resources.Load<GameObject>(prefabPath).Clone();
        banana.GetComponent<Rigidbody2D>().AddForce(new Vector3(-1, 1, 0) * power);
        banana.setParent(targetObj.transform);
        banana.transform.localPosition = new Vector3(1, 2, 0);
        StartCoroutine(ShowEnd(banana));
    }
    /// <summary>
    /// Destroys the spawned banana 2 seconds after it appears.
    /// </summary>
    IEnumerator ShowEnd(GameObject obj)
    {
        yield return new WaitForSeconds(2f);
        Destroy(obj);
    }
}
