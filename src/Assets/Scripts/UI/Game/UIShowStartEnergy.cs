/*
 * Plays the intro before a run for either the runner or the black man. It picks the matching
 * animation, holder and mask, fills the mask over the given duration, plays disappear, and
 * destroys its own GameObject 0.3 seconds later. An instance shows once, because showMask ends by
 * destroying it.
 */
using UnityEngine;
using System.Collections;

public class UIShowStartEnergy : SparkBehaviour
{
    public Animator m_anim;
    public GameObject m_runnerHolder;
    public GameObject m_blackHolder;
    public GameObject m_spawnIndex1;
    public GameObject m_spawnIndex2;
    public GameObject m_spawnIndex3;
    public UI2DSprite m_runnerMask;
    public UI2DSprite m_BlackMask;
   
    public void ShowRuner(int spawnIndex, float duration)
    {        
        m_anim.Play("startRunner");
        m_runnerHolder.SetActive(true);
        m_blackHolder.SetActive(false);
        m_runnerMask.enabled = true;
        m_BlackMask.enabled = false;
        // spawnIndex 3, 4 and 5 light the first, second and third marker; any other value lights
        // none.
        m_spawnIndex1.SetActive(spawnIndex == 3);
        m_spawnIndex2.SetActive(spawnIndex == 4);
        m_spawnIndex3.SetActive(spawnIndex == 5);
        StartCoroutine(showMask(m_runnerMask, duration));
    }

    public void ShowBlackMan(float duration)
    {
        if (m_anim != null)
        {
            m_anim.Play("startBlackMan");
        }

        if (m_runnerHolder != null)
        {
            m_runnerHolder.SetActive(false);
        }

        if (m_blackHolder != null)
        {
            m_blackHolder.SetActive(true);
        }

        if (m_runnerMask != null)
        {
            m_runnerMask.enabled = false;
        }

        if (m_BlackMask != null)
        {
            m_BlackMask.enabled = true;
        }

        StartCoroutine(showMask(m_BlackMask, duration));
    }

    IEnumerator showMask(UI2DSprite mask, float time)
    {
        float t = 0f;
        // The fill grows by deltaTime/time each frame, e.g. about 0.008 per frame at 60 fps with
        // time 2, and can go past 1 on the last frame. With time 0 the loop is skipped and the
        // mask stays empty.
        mask.fillAmount = 0f;
        while (t < time)
        {
            t += Time.deltaTime;
            mask.fillAmount = t / time;
            yield return null;
        }

        if (m_anim != null)
        {
            m_anim.Play("disappear");
        }

        yield return new WaitForSeconds(0.3f);
        // Destroys the whole panel after the disappear animation has had 0.3 seconds.
        Destroy(cachedGameObject);
    }
}
