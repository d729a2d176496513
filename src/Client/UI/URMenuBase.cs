/*
 * Base class for menus. It adds a fade-out on close, an optional anchored back button, and delayed
 * clicks while a click effect plays. unpopMe runs FadeOutUnpop through UIManager before the base
 * unpop does its work. Focus changes fade the menu in and out with a TweenAlpha created in
 * OnAwake.
 */
using System.Collections;
using System.Collections.Generic;
using RalbeTia.Models;
using UnityEngine;
using System.Linq;
using Spark;
using System;

public class URMenuBase : MenuBase
{
    public bool isNeedBackBtn = true;
    private string btnPath = "Client/UI720/btnReturn";

    protected bool isFadeOut = false;
    internal bool reloadUISceneWhenUnpop;

    protected override void OnAwake()
    {
        base.OnAwake();
        // Fades from opaque to transparent over 0.25 s. The tween stays disabled until
        // OnMenuFocusChange plays it.
        var tweenAlpha = NGUITools.AddMissingComponent<TweenAlpha>(cachedGameObject);
        tweenAlpha.enabled = false;
        tweenAlpha.from = 1;
        tweenAlpha.to = 0;
        tweenAlpha.duration = 0.25f;
        // isNeedBackBtn only takes effect if it is set before OnAwake runs.
        if (isNeedBackBtn)
        {
            GameObject btnReturn = Resources.Load<GameObject>(btnPath).Clone();
            btnReturn.setParent(this.transform);
            SetAnchor(btnReturn);
            UIEventListener.Get(btnReturn.FindChild("btnReturn")).onClick += OnClickReturnBtn;
            BackButton = btnReturn.FindChild("btnReturn").GetComponent<UIWidget>();
        }
    }

    /// <summary>
    /// Stays set while a click effect plays, so further clicks on effect buttons are ignored until
    /// HideEffect clears it.
    /// </summary>
    bool isEnter = false;
    protected override void DoButtonClick(GameObject btn)
    {
        // Clicks on any menu other than the current one are dropped.
        if (UIManager.Instance.CurrentMenu != this)
        {
            return;
        }

        var effect = btn.FindDescendant("effect_click");
        if (effect != null)            //存在按键特效
        {
            if (isEnter)
            {
                return;
            }
            isEnter = true;
            effect.SetActive(true);
            StartCoroutine(HideEffect(effect, btn));
        }
        else
        {
            base.DoButtonClick(btn);
        }
    }

    /// <summary>
    /// Shows the effect for 0.5 s, then runs the base click handler, then clears isEnter.
    /// </summary>
    IEnumerator HideEffect(GameObject effect,GameObject btn)
    {
        yield return new UnityEngine.WaitForSeconds(0.5f);
        effect.SetActive(false);
        base.DoButtonClick(btn);
        isEnter = false;
    }

    protected virtual void OnClickReturnBtn(GameObject btn)
    {
        AudioManager.Instance.PlaySound(AudioManager.SoundType.close);
        unpopMe();
    }

    public override void unpopMe()
    {
        isFadeOut = true;
        UIManager.Instance.StartSparkCoroutine(this.FadeOutUnpop);
    }

    protected IEnumerator FadeOutUnpop()
    {
        Animator animator = this.GetComponent<Animator>();
        if (animator != null)
        {
            // FadeOut only plays when the animator's layer-0 state is already named FadeOut.
            // Otherwise the menu unpops at once.
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("FadeOut"))
            {
                animator.Play("FadeOut");
                yield return null;
                yield return new WaitForAnimation(this.GetComponent<Animator>());
            }
        }

        base.unpopMe();
        if (reloadUISceneWhenUnpop)
        {
            UIManager.Instance.LoadMainMenuUI("MainMenu");
        }
    }

    /// <summary>
    /// Closes the menu without the fade and without the main-menu reload.
    /// </summary>
    protected void unpopImmediate()
    {
        base.unpopMe();
    }

    public void popCommonMenu(string text, Action OnClick = null)
    {
        CommonMenuLogic commonMenu = UIManager.Instance.popMenu<CommonMenuLogic>("CommonMenu", true);
        commonMenu.setText(text);
        commonMenu.onOKClicked = OnClick;
    }

    public void popFunctionNotAvaliableMenu()
    {
        popCommonMenu("功能尚未开放");
    }

    bool isCurrentFocus = false;

    public override void OnMenuFocusChange(bool _isCurrentFocus)
    {
        base.OnMenuFocusChange(_isCurrentFocus);
        isCurrentFocus = _isCurrentFocus;

        // Stacked menus keep their visibility. Otherwise, losing focus fades the menu to 0 and
        // gaining focus reverses the tween. When the tween finishes, setFinishEvent deactivates
        // the object or keeps it active according to the focus state.
        if (!isStacking)
        {
            TweenAlpha objTweener = GetComponent<TweenAlpha>();
            if (objTweener == null) return;
            objTweener.onFinished.Add(new EventDelegate(this, "setFinishEvent"));
            if (!isCurrentFocus)
            {
                objTweener.PlayForward();
            }
            else
            {
                objTweener.PlayReverse();
            }
        }
    }

    public void setFinishEvent()
    {
        gameObject.SetActive(isCurrentFocus);
    }

    GameObject Empty;

    private void SetAnchor(GameObject btnReturn)
    {
        UIWidget comp = btnReturn.GetComponent<UIWidget>();
        comp.updateAnchors = UIRect.AnchorUpdate.OnUpdate;
        comp.SetAnchor(this.gameObject);
        comp.leftAnchor.relative = comp.rightAnchor.relative = 0;
        comp.bottomAnchor.relative = comp.topAnchor.relative = 1;

        // Left and right are anchored to the parent's left edge, and top and bottom to its top
        // edge. This makes a 100 by 100 button spanning x 452 to 552, lying 307 to 407 below the
        // top.
        comp.leftAnchor.absolute = 452;
        comp.rightAnchor.absolute = 552;
        comp.bottomAnchor.absolute = -407;
        comp.topAnchor.absolute = -307;
    }
}
