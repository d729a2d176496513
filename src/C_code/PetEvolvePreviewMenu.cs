/*
 * Previews the evolution of the pet whose config id is in CurrentPetId and performs it on request.
 * onStart looks up the evolution entry; a null entry means the pet is fully evolved, so it shows a
 * message and stops. Otherwise it shows the next form's model, old and new duration, the gained
 * skill, and the diamond cost and required level. btnEvo checks level and diamonds again, calls
 * the server, and on success updates the local pet and currencies, closes the menu and raises
 * onEvoSuccess.
 */
using UnityEngine;
using System.Collections;
using RalbeTia.GameConfig;
using RalbeTia.Models;
using System;

public class PetEvolvePreviewMenu : URMenuBase {

    public Transform mPetContainer;
    public UILabel mPetName,mDurationOld,mDurationNew;
    public UI2DSprite mSkillIcon;
    public UILabel mSkillDes;
    public UILabel mEvoCost,mEvoLevel;

    /// <summary>
    /// Must be set before onStart runs, because the entire preview is built from it.
    /// </summary>
    public int CurrentPetId{
        get;
        set;
    }
    /// <summary>
    /// Raised after a successful evolution, once this menu has closed.
    /// </summary>
    public Action onEvoSuccess;

    public override void onStart()
    {
        OnePetEvoData evoPetData =  PetEvo.Instance.GetOnePetEvoData(CurrentPetId);

        if (evoPetData == null)
        {
            //已进化到顶级了
            URExtensions.PopCommonMenu(SparkSingleton<UIManager>.Instance, "已进化到顶级了", null);
            return;
        }

        ShowPetView(evoPetData.next);
        ShowPetInfo(CurrentPetId,evoPetData.next);
        ShowNewSkill(CurrentPetId,evoPetData.next);

        InitEvoBtn(evoPetData);
    }

    /// <summary>
    /// 展示进化后的宠物模型
    /// </summary>
    /// <param name="petId"></param>
    private void ShowPetView(int petId)
    {
        OnePetSpecData specPetData =  PetConfigData.Instance.GetOnePetSpecData(petId);
        string viewUrl = specPetData.GetPetView(specPetData.star);
        // The view name is resolved under Client/Pet in Resources. If nothing loads there, no
        // model is shown and the render-queue update is skipped.
        viewUrl = "Client/Pet/"+viewUrl;
        GameObject m_petModelRes = Resources.Load<GameObject>(viewUrl);
        if (m_petModelRes != null)
        {
            m_petModelRes.Clone().setParent(mPetContainer);
            mPetContainer.SetAllChildLayer("Character");
            StartCoroutine(updateRenderQ());
        }
    }

    IEnumerator updateRenderQ()
    {
        // Waits one frame before refreshing the container's render queue, after the cloned model
        // has been parented and its layer set.
        yield return 0;
        mPetContainer.GetComponent<SpriteRenderQ>().updateRenderQ();
    }


    /// <summary>
    /// 展示进化后属性
    /// </summary>
    /// <param name="currentPetId"></param>
    /// <param name="nextPetId"></param>
    private void ShowPetInfo(int currentPetId, int nextPetId)
    {
        OnePetSpecData specPetData =  PetConfigData.Instance.GetOnePetSpecData(nextPetId);
        
        // Both durations use the pet's current star, so any difference comes only from the two pet
        // configs. For example, 4.5 and 6 seconds display as "4.5秒" and "6.0秒".
        int curStar = UserData.Instance.GetPetDataByCfgId(currentPetId).star;

        this.mPetName.text = specPetData.name;

        this.mDurationOld.text = (this.GetPetDuration(currentPetId,curStar)).ToString("#.0")+"秒";

        this.mDurationNew.text = (this.GetPetDuration(nextPetId, curStar)).ToString("#.0") + "秒";
    }

    private float GetPetDuration(int petId,int star)
    {
        float duration = PetConfigData.Instance.GetOnePetSpecData(petId).GetDuration(star);
        return duration;
    }

    /// <summary>
    /// 展示进化后的新技能
    /// </summary>
    /// <param name="currentPetId"></param>
    /// <param name="nextPetId"></param>
    private void ShowNewSkill(int currentPetId,int nextPetId)
    {
        var curSkillIds = PetConfigData.Instance.GetOnePetSpecData(currentPetId).skillId;
        var newSkillIds = PetConfigData.Instance.GetOnePetSpecData(nextPetId).skillId;
        // If several skills are new, the last one found is shown. If none is new (-1), the icon
        // and description keep their previous values.
        int newSkillId = -1;
        for (int i = 0; i < newSkillIds.Count; i++)
        {
            if(isNewSkill(newSkillIds[i], curSkillIds))
            {
                newSkillId = newSkillIds[i];
            }
        }
        
        if(newSkillId != -1)
        {
            OneSkillSpecData skillData = SkillConfigData.Instance.GetOneSkillSpecData(newSkillId);
            this.mSkillIcon.sprite2D = SparkSingleton<PreLoadManager>.Instance.GetPetSkillIcon(skillData.ani);
            this.mSkillDes.text = skillData.description;
        }
    }

    private bool isNewSkill(int skillId, System.Collections.Generic.List<int> oldId)
    {
        for (int i = 0; i < oldId.Count; i++)
        {
            if (oldId[i] == skillId) { return false; }
        }
        return true;
    }


    private void InitEvoBtn(OnePetEvoData evoData)
    {
        // cost[1] is the diamond amount; doPetEvo compares the same element against UserData
        // diamond.
        this.mEvoCost.text = evoData.cost[1].ToString();
        this.mEvoLevel.text = "需要等级" + evoData.level.ToString()+"级";
    }
    
    private void doPetEvo()
    {
        // The entry is looked up again instead of reusing onStart's data, so a fully evolved pet
        // is still caught here.
        OnePetEvoData evoData = PetEvo.Instance.GetOnePetEvoData(CurrentPetId);
        if (evoData == null)
        {
            URExtensions.PopCommonMenu(SparkSingleton<UIManager>.Instance, "已进化到顶级了", null);
            return;
        }

        PetData petDate = UserData.Instance.GetPetDataByCfgId(CurrentPetId);

        if(petDate.level < evoData.level)
        {
            //需要等级xx级才可以进化哦
            URExtensions.PopCommonMenu(SparkSingleton<UIManager>.Instance, "需要等级"+evoData.level+"级才可以进化哦", null);
            return;
        }

        if(UserData.Instance.diamond < evoData.cost[1])
        {
            //钻石不足
            URExtensions.PopCommonMenu(SparkSingleton<UIManager>.Instance, "钻石不足", null);
            return;
        }

        StartCoroutine(SparkSingleton<URRestClient>.Instance.evolvePet(petDate.configId, (result) =>
        {
            if (result.Success)
            {
                // Updates the cached PetData in place to the server's new config id, then applies
                // the returned currency totals to the upper bar.
                petDate.configId = result.NewConfigId;
                UserData.Instance.processUpperbarItems(result.Gold, result.Diamond, result.Energy, result.Stamia);
                SparkSingleton<NewFunctionManager>.Instance.ActiveNewPet(result.NewConfigId);

                unpopMe();
                if (onEvoSuccess != null)
                {
                    onEvoSuccess();
                }
            }
            else
            {
                URExtensions.PopCommonMenu(SparkSingleton<UIManager>.Instance, result.Message, null);  
            }
        }));
    }

    #region override virtualMethod
    public override void OnClick(GameObject btn)
    {
        base.OnClick(btn);

        switch(btn.name)
        {
            case "btnEvo":
                doPetEvo();
                break;
            case "btnClose":
                this.unpopMe();
                break;
            default:
                break;
        }
    }
    #endregion
}
