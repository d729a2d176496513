/*
 * Shows a red dot when any configured guide id has its condition met. The check runs each time the
 * object is enabled, after delayTime, and on every guide-condition change notification.
 */
using UnityEngine;
using System.Collections;
using Spark;

public class RedIconGuide : MonoBehaviour {
    public GuideManager.GuideId[] guideIds;
    public UI2DSprite guideIcon;
    public float delayTime;

    // Use this for initialization
    void Start()
    {
        SparkNotification.Instance.AddListener(this, GuideManager.EVT_CONDTION_CHANGE);
    }

    void OnEnable()
    {
        // Without a GuideManager instance, the enable-time check is skipped and the sprite stays
        // as it was.
        if (SparkSingleton<GuideManager>.Instance == null)
        {
            return;
        }

        SparkSingleton<UIManager>.Instance.StartCoroutine(DelayShowIcon());
    }

    IEnumerator DelayShowIcon()
    {
        if (delayTime > 0)
        {
            yield return new WaitForSeconds(delayTime);
        }

        ShowIcon();
    }

    void ShowIcon()
    {
        // Stops at the first met id. An empty guideIds array hides the dot.
        for (int i = 0; i < guideIds.Length; i++)
        {
            if (SparkSingleton<GuideManager>.Instance.IsGuideMeet(guideIds[i]))
            {
                guideIcon.enabled = true;
                return;
            }
        }

        guideIcon.enabled = false;
    }

    public void OnCondtionChange(SparkEvent e)
    {
        ShowIcon();
    }
}
