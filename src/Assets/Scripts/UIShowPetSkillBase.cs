/*
 * Base behaviour for pet skill buttons: it tracks a five-second cooldown, drives a radial mask and
 * an "effect" child to show readiness, and spawns skill effect prefabs onto targets. Start puts
 * the button in the ready state, BtnClick starts the CoolDown coroutine that counts tick down, and
 * CanClick reads that same tick so subclasses can gate their clicks. The child lookups and the pet
 * view lookup are cached on first access.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RalbeTia.GameConfig;
using RalbeTia.Models;

public class UIShowPetSkillBase : SparkBehaviour
{
    UnityEngine.Transform _petGo;

    protected UnityEngine.Transform PetGo
    {
        get
        {
            if (_petGo == null)
                _petGo = GetComponentInParent<PetMenuLogic>().petViewHolder.GetChild(0); // the pet view the menu shows
            return _petGo;
        }
    }

    UnityEngine.Transform _effectGo;

    protected UnityEngine.Transform EffectGO
    {
        get
        {
            if (_effectGo == null)
            {
                _effectGo = cachedTransform.Find("effect");
            }
            return _effectGo;
        }
    }

    UI2DSprite _mask;

    protected UI2DSprite MaskGo
    {

        get
        {
            if (_mask == null)
            {
                Transform mask = cachedTransform.Find("mask");
                // Null when there is no "mask" child, so Start and CoolDown both check for null
                // before touching fillAmount.
                _mask = mask != null ? mask.GetComponent<UI2DSprite>() : null;
            }
            return _mask;
        }
    }

    private int tick;

    void Start()
    {
        if (MaskGo != null)
        {
            MaskGo.fillAmount = 0;
        }

        if (EffectGO != null)
        {
            EffectGO.gameObject.SetActive(true);
        }
    }

    public virtual void BtnClick()
    {
        StartCoroutine(CoolDown());
    }

    protected bool CanClick
    {
        get
        {
            return (tick <= 0);
        }
    }

    IEnumerator CoolDown()
    {
        // 50 steps of 0.1 seconds give about five seconds; fillAmount is tick * 2 / 100, so tick
        // 49 shows 0.98, tick 25 shows 0.5 and tick 0 clears the mask, which is also when the
        // effect child turns back on.
        tick = 50;
        while (tick > 0)
        {
            tick--;

            yield return new WaitForSeconds(0.1f);

            if (MaskGo != null)
            {
                MaskGo.fillAmount = (tick * 2f / 100f);
            }
            if (tick == 0)
            {
                if (EffectGO != null)
                {
                    EffectGO.gameObject.SetActive(true);
                }
            }else
            {
                if (EffectGO != null)
                {
                    EffectGO.gameObject.SetActive(false);
                }
            }
        }
    }

    protected void ApplySkillPrefab(GameObject targetObj, string prefabPath, Vector3 localPos, float scaleSize = 1)
    {

        GameObject GameObject = Resources.Load<GameObject>(prefabPath).Clone();

        if (targetObj == null)
            return;

        // Effects go under the target's "skill" child when one exists, otherwise directly under
        // the target.
        if (targetObj.transform.FindChild("skill"))
        {
            GameObject.transform.SetParent(targetObj.transform.FindChild("skill").transform);
        }
        else {
            GameObject.transform.SetParent(targetObj.transform);
        }
        GameObject.transform.localPosition = localPos;
        GameObject.transform.localScale = new Vector3(scaleSize, scaleSize, scaleSize);
        GameObject.transform.localRotation = Quaternion.identity;
    }

    protected GameObject ApplySkillPrefab(GameObject targetObj, string prefabPath, Vector3 localPos, Vector3 eulerAngles, float scaleSize = 1)
    {
        GameObject GameObject = Resources.Load<GameObject>(prefabPath).Clone();

        // Unlike the other overload, the clone is returned even when targetObj is null, left
        // without a parent.
        if (targetObj == null)
            return GameObject;
        if (targetObj.transform.FindChild("skill"))
        {
            GameObject.transform.SetParent(targetObj.transform.FindChild("skill").transform);
        }
        else
        {
            GameObject.transform.SetParent(targetObj.transform);
        }

        GameObject.transform.localPosition = localPos;
        GameObject.transform.localScale = new Vector3(scaleSize, scaleSize, scaleSize);
        Quaternion q = Quaternion.identity;
        // Setting eulerAngles turns the given angles in degrees into the rotation used as the
        // local rotation.
        q.eulerAngles = eulerAngles;
        GameObject.transform.localRotation = q;

        return GameObject;
    }
}
