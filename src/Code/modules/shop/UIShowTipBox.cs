/*
 * Extends the tip base so that, once started, two tip objects take turns being visible, swapping
 * every three seconds for as long as the coroutine runs.
 */
using UnityEngine;
using System.Collections;

public class UIShowTipBox : UIShowTip
{
    public GameObject tip1;
    public GameObject tip2;

    protected override void onStart()
    {
        tip1.SetActive(true);
        tip2.SetActive(false);
        StartCoroutine(SwitchTip());
    }

    IEnumerator SwitchTip()
    {
        while (true)
        {
            yield return new WaitForSeconds(3);
            // Only tip1 is checked, so tip2 is always set to the opposite state, even if something
            // else had changed it in between.
            if (tip1.activeSelf)
            {
                tip1.SetActive(false);
                tip2.SetActive(true);
            }
            else
            {
                tip1.SetActive(true);
                tip2.SetActive(false);
            }
        }
    }
}
