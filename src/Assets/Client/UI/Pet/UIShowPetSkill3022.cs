/*
 * Pet skill button that shoots a stream of BroomBubble prefabs out of the pet to the left.
 */
using UnityEngine;
using System.Collections;

public class UIShowPetSkill3022 : UIShowPetSkillBase {
    
    float spawnTime = 0.7f;
    float repeatCount = 5f;
    float scaleSize = 1f;
    Vector3 localPos = new Vector3(-2.4f, 0.9f, 0f);
    float forcePower = 30f;
    public override void BtnClick()
    {
        if (!CanClick)
        {
            return;
        }
        base.BtnClick();
        
        string prefabPath = "Client/Pet/BroomBubble";
        if (PetGo.gameObject)
        {
            StartCoroutine(SpawnAStar(prefabPath, PetGo.gameObject));
        }
    }

    /// <summary>
    /// The float count 5 compared against int i gives spawns at i = 0 to 4, which is five bubbles,
    /// 0.7 seconds apart, so the last appears 2.8 seconds in. Each bubble is parented to the pet at
    /// local (-2.4, 0.9, 0) and pushed with (-30, 0).
    /// </summary>
    IEnumerator SpawnAStar(string prefabPath, GameObject targetObj)
    {
        for (int i = 0; i < repeatCount; i++)
        {
            GameObject star = Resources.Load<GameObject>(prefabPath).Clone(targetObj.transform.position, Quaternion.identity);
            star.setParent(targetObj.transform, scaleSize);
            star.transform.localPosition = localPos;
            star.GetComponent<Rigidbody2D>().AddForce(new Vector2(-1 * forcePower, 0));
            yield return new WaitForSeconds(spawnTime);
        }
    }
}
