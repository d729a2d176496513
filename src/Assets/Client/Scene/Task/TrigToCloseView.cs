/*
 * Preloads the named menu at Start, then on its first trigger pops that menu and closes it again
 * after playTime seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TrigToCloseView : TrigFunBase
{
    public string PopMenuName;

    MenuBase menu;
    public float playTime = 1;


    void Start()
    {
        SparkSingleton<PreLoadManager>.Instance.PreLoadOneRes("Client/UI720/" + PopMenuName);
    }

    public override void DoTrigFun() 
    {
        if (isExecuted)
        {
            return;
        }
		base.DoTrigFun();
        // The popped menu is kept in a field so the coroutine can close that same instance later.
        menu = SparkSingleton<UIManager>.Instance.popMenu<MenuBase>(PopMenuName, true);
        StartCoroutine(remove());
    }

    IEnumerator remove()
    {
        yield return StartCoroutine(this.WaitForRealSeconds(playTime));
        menu.unpopMe();
    }
}
