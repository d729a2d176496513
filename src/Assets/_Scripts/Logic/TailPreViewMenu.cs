/*
 * Previews a tail item on a hero. The hero view prefab goes under one holder, and the tail prefab
 * goes under another. For the item id SHADOW_ID, a UIShowShadow that follows the moving background
 * is added instead of a tail. onStart makes the background tween loop by restarting it whenever it
 * finishes. Show must be called with the item and hero config ids to fill the menu.
 */
using RalbeTia.GameConfig;
using RalbeTia.Models;
using UnityEngine;
using URProtoData;

public class TailPreViewMenu : URMenuBase
{
    /// <summary>
    /// Tail item id that is shown as a shadow rather than as a loaded tail prefab.
    /// </summary>
    const int SHADOW_ID = 13100;


    public UI2DSprite mTailIcon;
    public UILabel mTailName;

    public Transform mHeroHolder;
    public Transform mTailHolder;

    public GameObject mHeroMoveHolder;
    public Transform mBgMoveHolder;
    TweenPosition bgTween;
    UIShowShadow showShadow;

    public override void onStart()
    {
        base.onStart();

        bgTween = mBgMoveHolder.GetComponent<TweenPosition>();
        bgTween.AddOnFinished(bgMoveFinish);
    }

    /// <summary>
    /// Restarts the background tween so it loops. If a shadow is present, it is moved by 963 units
    /// to the left so it stays in line with the background that has just reset.
    /// </summary>
    public void bgMoveFinish()
    {
        bgTween.ResetToBeginning();
        bgTween.PlayForward();
        if(showShadow!=null)
            showShadow.AdjustPos(963 * Vector3.left);
    }

    public override void OnClick(GameObject btn)
    {
        base.OnClick(btn);

        switch (btn.name)
        {
            case "btnClose":
                unpopMe();
                break;
        }
    }

    public void Show(int tailItemId,int heroCfgId)
    {
        var tailConfig = ItemConfig.Instance.GetItemData(tailItemId);
        mTailName.text = tailConfig.name;
        Sprite tailIcon = PreLoadManager.Instance.GetTailIcon(tailConfig.ani);
        mTailIcon.sprite2D = tailIcon;

        string viewName = HeroConfigData.Instance.GetHeroViewName(heroCfgId, 1);
        var heroObj = SparkExtensions.Clone(Resources.Load<GameObject>("Client/Character/View/" + viewName));
        heroObj.setParent(mHeroHolder, 1f);
        heroObj.transform.SetAllChildLayer("Character");
        // Recomputes the holder's render queue after the hero and its children are moved to the
        // "Character" layer.
        mHeroHolder.GetComponent<SpriteRenderQ>().updateRenderQ();

        if (tailItemId == SHADOW_ID)
        {
            showShadow = mHeroHolder.gameObject.AddComponent<UIShowShadow>();
            showShadow.SetShadow(heroObj, mBgMoveHolder);
        }
        else
        {
            var tailObj = SparkExtensions.Clone(Resources.Load<GameObject>("Client/Character/Dress/UI/" + tailConfig.ani));
            tailObj.setParent(mTailHolder, 1f);
        }
    }
}
