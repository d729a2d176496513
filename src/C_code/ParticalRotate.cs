/*
 * After waiting waitTime seconds, rotates each target about its local z axis by its matching speed
 * value every frame, indefinitely. speed[i] is in degrees per frame, so the turn rate depends on
 * frame rate: 2 at 60 fps is 120 degrees per second. speed needs at least as many entries as
 * target.
 */
using UnityEngine;
using System.Collections;

public class ParticalRotate : MonoBehaviour {
    public GameObject[] target;
    public float[] speed;
    public float waitTime;
    void Start()
    {
        StartCoroutine(RunEvent());
    }

    IEnumerator RunEvent()
    {
        // Waits until Rotate finishes, which never happens because Rotate loops forever.
        yield return StartCoroutine(Rotate());
    }
    IEnumerator Rotate()
    {
        yield return new WaitForSeconds(waitTime);
        while (true)
        {
            for (int i = 0; i < target.Length; ++i)
            {
                target[i].transform.Rotate(0, 0, speed[i]);
            }
            yield return 0;
        }
    }
}
