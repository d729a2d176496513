/*
 * Announces a newly unlocked feature, prop, pet or hero. InitMenu picks the title, icon and button
 * label from the FunType and BtnType, fills in the texts, and popUp then enables the scale tween
 * after half a second. Any click closes the menu and sets isFinish so IsEventFinished reports
 * completion. The review button also goes back from level select when that menu exists.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class NewFunctionMenu : MenuBase,IWaitEvent
{
    public enum FunType
    { 
        newFun,
        newProp,
        newPet,
        doubleProp,
        newTail,
        newHero,
    }

    public enum BtnType
    { 
        confirm,
        review
    }

    public UI2DSprite mFunIcon;
    public UI2DSprite mPropIcon;
    public UI2DSprite mPetIcon;
    public UI2DSprite mHeroIcon;
    public UI2DSprite mDoublePropIcon;

    public UILabel mName;
    public UILabel mDes;

    public GameObject mFunTitle;
    public GameObject mPropTitle;
    public GameObject mPetTitle;
    public GameObject mHeroTitle;
    public GameObject mTailTitle;
    
    public GameObject mTxtConfirm;
    public GameObject mTxtReview;

    public TweenScale mHolder;

    /// <summary>
    /// Both values are stored by InitMenu; BtnClicked reads btntype to choose the close path.
    /// </summary>
    BtnType btntype;
    FunType funType;

    bool isFinish = false;

    public void InitMenu(FunType funType,Sprite icon, string name, string des, BtnType type)
    {
        this.funType = funType;
        SetTitle(funType);
        SetIcon(funType,icon);
        SetBtn(type);
        mName.text = name;
        mDes.text = des;
        btntype = type;
        StartCoroutine(popUp());
    }

    /// <summary>
    /// Enabling the TweenScale starts the pop-in, which begins 0.5 s after InitMenu.
    /// </summary>
    IEnumerator popUp()
    {
        yield return new WaitForSeconds(0.5f);
       
        mHolder.enabled = true;
    }

    /// <summary>
    /// Hides both labels, then shows the one that matches type.
    /// </summary>
    void SetBtn(BtnType type)
    {
        mTxtConfirm.SetActive(false);
        mTxtReview.SetActive(false);
        if (type == BtnType.confirm)
        {
            mTxtConfirm.SetActive(true);
        }

        if (type == BtnType.review)
        {
            mTxtReview.SetActive(true);
        }
    }

    /// <summary>
    /// newFun and doubleProp share the feature title, while newProp, newPet and newHero each turn
    /// on their own title.
    /// </summary>
    void SetTitle(FunType funType)
    {
        mFunTitle.SetActive(false);
        mPropTitle.SetActive(false);
        mPetTitle.SetActive(false);
        mHeroTitle.SetActive(false);

        if (funType == FunType.newFun || funType == FunType.doubleProp)
        {
            mFunTitle.SetActive(true);
        }

        if (funType == FunType.newProp)
        {
            mPropTitle.SetActive(true);
        }

        if (funType == FunType.newPet)
        {
            mPetTitle.SetActive(true);
        }

        if (funType == FunType.newHero)
        {
            mHeroTitle.SetActive(true);
        }
    }

    /// <summary>
    /// The passed icon is used for hero, prop, tail and pet. newFun and doubleProp keep their fixed
    /// sprites and ignore it, and newTail uses the prop icon slot.
    /// </summary>
    void SetIcon(FunType funType,Sprite icon)
    {
        mFunIcon.cachedGameObject.SetActive(false);
        mPropIcon.cachedGameObject.SetActive(false);
        mPetIcon.cachedGameObject.SetActive(false);
        mDoublePropIcon.cachedGameObject.SetActive(false);
        mHeroIcon.cachedGameObject.SetActive(false);

        if (funType == FunType.newFun)
        {

            mFunIcon.cachedGameObject.SetActive(true);
        }

        if (funType == FunType.newHero)
        {
            mHeroIcon.cachedGameObject.SetActive(true);
            mHeroIcon.sprite2D = icon;
        }

        if (funType == FunType.newProp || funType == FunType.newTail)
        {
            mPropIcon.cachedGameObject.SetActive(true);
            mPropIcon.sprite2D = icon;
        }

        if (funType == FunType.newPet)
        {
            mPetIcon.cachedGameObject.SetActive(true);
            mPetIcon.sprite2D = icon;
        }

        if (funType == FunType.doubleProp)
        {
            mDoublePropIcon.cachedGameObject.SetActive(true);
        }
    }

    public override void OnClick(GameObject btn)
    {
        base.OnClick(btn);
        BtnClicked();
    }

    /// <summary>
    /// With review, after the menu closes, the upper bar's doBack runs only if a SelectLevelMenu is
    /// open.
    /// </summary>
    void BtnClicked()
    {
        if (btntype == BtnType.review)
        {
            unpopMe();
            SelectLevelMenu umenu = SparkSingleton<UIManager>.Instance.getMenu< SelectLevelMenu>();
            if (umenu != null)
            {
                UpperBarLogic.Instance.doBack();
            }
        }
        else
        {
            unpopMe();
        }

        isFinish = true;
    }

    public bool IsEventFinished(object evt)
    {
        return isFinish;
    }
}
