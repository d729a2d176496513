/*
 * Pops up a floating buff notice that follows the player's shield holder, as either a text label
 * or two sprites with a caption. Two notifications drive it: a text event carries a string and an
 * icon event carries an int icon type. Each new notice first clears the previous notice's
 * coroutine, tweens and offsets, then starts a coroutine that waits 1.5 s, moves the shown element
 * up 40 units over 1.5 s and starts its fades. Start must run before any event, because it caches
 * the resting positions and child widgets that the reset restores.
 */
using System.Collections;
using UnityEngine;

public class BuffEffectPad : WidgetFollowTarget
{
    public UILabel des;
    public GameObject imgHolder;
    UI2DSprite img1;
    UI2DSprite img2;
    UILabel imgtext;
    Vector3 initPosText;
    Vector3 initPosIcon;
    /// <summary>
    /// Event values are compared as ints. EnergyUp and EnergyDown have no case below, so for them
    /// the sprites and caption keep their earlier contents.
    /// </summary>
    public enum BuffEffectIcon
    {
        AttackUp = 0,
        AttackDown,
        DefenseUp,
        DefenseDown,
        SpeedUp,
        SpeedDown,
        EnergyUp,
        EnergyDown,      
    }
    public override void Start()
    {
        base.Start();
        // These resting positions are captured before any tween runs, so each notice restarts from
        // the same spot rather than 40 units higher.
        initPosText = des.cachedTransform.localPosition;
        initPosIcon = imgHolder.transform.localPosition;
        img1 = imgHolder.transform.Find("img1").GetComponent<UI2DSprite>();
        img2 = imgHolder.transform.Find("img2").GetComponent<UI2DSprite>();
        imgtext = imgHolder.transform.Find("text").GetComponent<UILabel>();

        SparkNotification.Instance.AddListener(this, EvtType.OnBuffEffectAddText);
        SparkNotification.Instance.AddListener(this, EvtType.OnBuffEffectAddIcon);
    }

    public void OnBuffEffectAddIcon(SparkEvent e)
    {
        // The argument must be a boxed int, or the cast throws.
        int type = (int)e.arg;
        des.cachedGameObject.SetActive(false);
        imgHolder.SetActive(true);
        Target = Player.Instance.currentView.ShieldHolder;
        switch (type)
        {
            case (int)BuffEffectIcon.AttackUp:
                img1.sprite2D = SparkSingleton<PreLoadManager>.Instance.GetBuffEffect("attackUp");
                img2.sprite2D = SparkSingleton<PreLoadManager>.Instance.GetBuffEffect("up");
                imgtext.text = "+攻击力";
                break;
            case (int)BuffEffectIcon.AttackDown:
                img1.sprite2D = SparkSingleton<PreLoadManager>.Instance.GetBuffEffect("attackDown");
                img2.sprite2D = SparkSingleton<PreLoadManager>.Instance.GetBuffEffect("down");
                imgtext.text = "-攻击力";
                break;
            case (int)BuffEffectIcon.DefenseUp:
                img1.sprite2D = SparkSingleton<PreLoadManager>.Instance.GetBuffEffect("defenseUp");
                img2.sprite2D = SparkSingleton<PreLoadManager>.Instance.GetBuffEffect("up");
                imgtext.text = "+防御力";
                break;
            case (int)BuffEffectIcon.DefenseDown:
                img1.sprite2D = SparkSingleton<PreLoadManager>.Instance.GetBuffEffect("defenseDown");
                img2.sprite2D = SparkSingleton<PreLoadManager>.Instance.GetBuffEffect("down");
                imgtext.text = "-防御力";
                break;
            case (int)BuffEffectIcon.SpeedUp:
                img1.sprite2D = SparkSingleton<PreLoadManager>.Instance.GetBuffEffect("speedUp");
                img2.sprite2D = SparkSingleton<PreLoadManager>.Instance.GetBuffEffect("up");
                imgtext.text = "+移动速度";
                break;
            case (int)BuffEffectIcon.SpeedDown:
                img1.sprite2D = SparkSingleton<PreLoadManager>.Instance.GetBuffEffect("speedDown");
                img2.sprite2D = SparkSingleton<PreLoadManager>.Instance.GetBuffEffect("down");
                imgtext.text = "-移动速度";
                break;
        }

        // The reset must come before the new coroutine is started, or the previous coroutine could
        // still fire and tween over the new notice.
        ResetDisPlay();
        display = Display(imgHolder.transform);
        StartCoroutine(display);
    }
    /// <summary>
    /// Holds the running coroutine so the reset can stop it when another notice arrives within the
    /// 1.5 s delay.
    /// </summary>
    System.Collections.IEnumerator display;
    public void OnBuffEffectAddText(SparkEvent e)
    {
        // The argument must be a string, or the cast throws.
        string value = (string)e.arg;
        des.cachedGameObject.SetActive(true);
        imgHolder.SetActive(false);
        Target = Player.Instance.currentView.ShieldHolder;
        SetValue(value);
    }
    void SetValue(string value)
    {
        des.text = value;
        ResetDisPlay();

        display = Display(des.cachedTransform);
        StartCoroutine(display);

    }
    void ResetDisPlay()
    {
        if (display != null)
        {
            StopCoroutine(display);
        }
        // TweenPosition.Begin adds this component, so it is destroyed here to drop an unfinished
        // rise before positions are restored.
        TweenPosition tp = des.GetComponent<TweenPosition>();
        if (tp != null)
        {
            Destroy(tp);
        }

        tp = imgHolder.GetComponent<TweenPosition>();
        if (tp != null)
        {
            Destroy(tp);
        }

        // Passing true includes inactive children, so the fades under the hidden element are
        // rewound as well.
        TweenAlpha[] temArr = GetComponentsInChildren<TweenAlpha>(true);
        for (int i = 0; i < temArr.Length; i++)
        {
            temArr[i].ResetToBeginning();
        }
        des.cachedTransform.localPosition = initPosText;
        des.alpha = 1;

        imgHolder.transform.localPosition = initPosIcon;
        img1.alpha = 1;
        img2.alpha = 1;
        imgtext.alpha = 1;
    }

    IEnumerator Display(Transform holder)
    {
        yield return new WaitForSeconds(1.5f);
        // The target is taken from the position the reset just restored: a resting y of 0 tweens
        // to y of 40.
        TweenPosition.Begin(holder.gameObject, 1.5f, holder.localPosition + Vector3.up * 40);
        TweenAlpha[] alphas = holder.GetComponentsInChildren<TweenAlpha>(true);
        for (int i = 0; i < alphas.Length; i++)
        {
            // The fades are enabled only here, so the element fades out while it rises, after the
            // delay.
            alphas[i].enabled = true;
        }
    }

}
