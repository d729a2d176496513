/*
 * Plays a spawn effect. The box animation shows, and five seconds later the fly effect appears and
 * its holder moves, over about one second, to half a unit above the target. Start schedules a
 * DestroyObject call for eight seconds later.
 */
using UnityEngine;
using System.Collections;
using Spark;

public class BlackManSpawnEffect : SparkBehaviour
{
    public Animator m_BoxAnim;
    public Transform m_flyEffect;
    public Transform m_fltEffectHolder;

    void Start()
    {
        Invoke("DestroyObject", 8);
    }

    public void Begin(Vector3 targetPos, bool isBlackMan)
    {
        StartCoroutine(begin(targetPos + 0.5f * Vector3.up));
        if(!isBlackMan)
        {
            // Only non-black-man spawns hand the holder to MiniCameraManager.
            MiniCameraManager.Instance.requestOnGo(m_fltEffectHolder.gameObject, 2, 6);
        }
    }

    IEnumerator begin(Vector3 targetPos)
    {
        Vector3 startPos = m_fltEffectHolder.position;
        // Keeps the holder's own z, so the move happens only in x and y.
        targetPos = new Vector3(targetPos.x, targetPos.y, startPos.z);
        m_BoxAnim.gameObject.SetActive(true);
        yield return new WaitForSeconds(5.0f);
        m_flyEffect.gameObject.SetActive(true);

        float t = 0;
        while (t < 1)
        {
            // t grows by frame time, so the move takes about one second. Lerp clamps t at 1, so
            // the last frame lands on the target.
            t += Time.deltaTime;

            m_fltEffectHolder.position = Vector3.Lerp(startPos, targetPos, t);
            yield return null;
        }
    }
}
