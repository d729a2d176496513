/*
 * BuffEffectIconData carries what UIShowBuffEffectBar wants shown, and UIShowBuffEffectBarItem
 * plays it as one timed coroutine chosen by its type. Every branch ends by invoking the removal
 * callback, so the bar can shift its slots, and then destroying the item. Get-prop items drain a
 * mask over maskTime, and duration items count their text down over maskTime. Start-effect items
 * switch to the fly-time view and add maskTime to the countdown menu, while transfer items simply
 * stay for two seconds.
 */
using System;
using System.Collections;
using UnityEngine;

public class BuffEffectIconData
{
    public float maskTime;
    public Sprite equipImg;
    public string centerText;
    public Sprite centerImg;
    public Sprite propImg;
    /// <summary>
    /// Holds a ShowType value as an int; values outside the enum make SetValue log an error and
    /// show nothing.
    /// </summary>
    public int type;
}


public class UIShowBuffEffectBarItem : SparkBehaviour
{

    public enum ShowType
    {
        getProp = 1,
        durationProp = 2,
        startEffect = 3,
        transferProp = 4
    }

    public UI2DSprite m_EquipIcon; //装备的图片
    public UI2DSprite m_Mask; //装备的遮罩
    public UI2DSprite m_centerProp; //中心道具
    public UILabel m_centerText; //中心文字
    public UI2DSprite m_PropIcon;//道具的图片
    public GameObject m_flyTime; //飞行时间

    private Action<UIShowBuffEffectBarItem> OnItemRemove;

    void FlyTime()
    {
        m_flyTime.SetActive(true);
        m_EquipIcon.cachedGameObject.SetActive(false);
        m_centerProp.cachedGameObject.SetActive(false);
        m_centerText.cachedGameObject.SetActive(false);
        m_PropIcon.cachedGameObject.SetActive(false);
    }

    IEnumerator ShowGetProp(BuffEffectIconData data)
    {
        m_EquipIcon.sprite2D = data.equipImg;
        m_centerText.text = data.centerText;
        m_centerProp.cachedGameObject.SetActive(false);

        m_PropIcon.sprite2D = data.propImg;

        m_Mask.fillAmount = 1;
        yield return StartCoroutine(showMask(data.maskTime));

        if (OnItemRemove != null)
        {
            OnItemRemove(this);
        } 

        DestroyObject();
    }

    IEnumerator ShowDurationProp(BuffEffectIconData data)
    {
        m_EquipIcon.sprite2D = data.equipImg;
        m_centerText.text = data.centerText;
        m_centerProp.cachedGameObject.SetActive(false);

        m_PropIcon.sprite2D = data.propImg;

        m_Mask.fillAmount = 0;
        yield return StartCoroutine(showCenterText(data.maskTime));

        if (OnItemRemove != null)
        {
            OnItemRemove(this);
        } 

        DestroyObject();
    }

    IEnumerator ShowStartEffect(BuffEffectIconData data)
    {
        m_EquipIcon.sprite2D = data.equipImg;
        m_centerText.text = data.centerText;
        m_centerProp.cachedGameObject.SetActive(false);
        m_PropIcon.cachedGameObject.SetActive(false);
        m_Mask.fillAmount = 0;

        yield return new WaitForSeconds(2f);

        FlyTime();
        // The callback runs before the one-second wait, so the bar closes the gap while the
        // fly-time view is still visible. The time is added to the countdown menu only if that
        // menu is open.
        cachedTransform.GetChild(0).GetComponent<UI2DSprite>().enabled = false;

        if (OnItemRemove != null)
        {
            OnItemRemove(this);
        } 

        yield return new WaitForSeconds(1f);
        var countMenu = SparkSingleton<UIManager>.Instance.getMenu<CountDownMenu>();
        if (countMenu != null)
        {
            countMenu.AddTime(data.maskTime);
        }
        DestroyObject();
    }

    IEnumerator ShowTransferProp(BuffEffectIconData data)
    {
        m_EquipIcon.sprite2D = data.equipImg;
        m_centerText.cachedGameObject.SetActive(false);

        m_centerProp.sprite2D = data.centerImg;

        m_PropIcon.sprite2D = data.propImg;

        m_Mask.fillAmount = 0;

        yield return new WaitForSeconds(2f);

        if (OnItemRemove != null)
        {
            OnItemRemove(this);
        }

        DestroyObject();
    }

    /// <summary>
    /// 显示特效道具
    /// data.type  1. 获得道具型   2. 持续道具型，图标下显示剩余时间
    /// 3. 开始特效型，单次出现，中间显示文字即可 4. 转移道具型
    /// </summary>
    public void SetValue(BuffEffectIconData data, Action<UIShowBuffEffectBarItem> OnItemRemove)
    {
        // The callback is stored before any coroutine starts so that each coroutine can invoke it
        // when it finishes.
        this.OnItemRemove = OnItemRemove;
        switch ((ShowType)data.type)
        {
            case ShowType.getProp:
                {
                    StartCoroutine(ShowGetProp(data));
                }
                break;
            case ShowType.durationProp:
                {
                    StartCoroutine(ShowDurationProp(data));
                }
                break;
            case ShowType.startEffect:
                {
                    StartCoroutine(ShowStartEffect(data));
                }
                break;
            case ShowType.transferProp:
                {
                    StartCoroutine(ShowTransferProp(data));
                }
                break;
            default:
                Debug.LogError("[UIShowBuffEffectBarItem]:type err," + data.type);
                break;
        }

    }

    /// <summary>
    /// Subtracts 0.1 per 0.1-second wait and prints the remainder to one decimal. For example, 3
    /// seconds gives 2.9, 2.8 and so on until the value reaches zero or below, in about 30 steps.
    /// </summary>
    IEnumerator showCenterText(float time)
    {

        float countDown = time;
        while (countDown > 0)
        {
            countDown -= 0.1f;
            yield return new WaitForSeconds(0.1f);
            m_centerText.text = countDown.ToString("#0.0") + "秒";
        }
    }

    /// <summary>
    /// The per-frame step is fixed from the first frame's delta time. With a delta of 0.02 and a
    /// time of 5 the step is 0.004, so a full mask empties in about 250 frames.
    /// </summary>
    IEnumerator showMask(float time)
    {
        float count = Time.deltaTime / time;
        while (m_Mask.fillAmount > 0)
        {
            m_Mask.fillAmount -= count;
            yield return null;
        }
    }

}
