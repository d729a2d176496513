/*
 * Short-lived popup that closes itself two seconds after start, or sooner when the mask is
 * clicked. It reports through IsEventFinished whether it has closed, so code that waits on it as
 * an IWaitEvent can move on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RalbeTia.Models;
using lulo;
using URProtoData;
using DragonNest;

public class GiftBoxMenuLogic : URMenuBase, IWaitEvent
{
	public GameObject Item;
	public GameObject giftGrid;
	private float waitTime = 0;
	
	public List<BagItem> newlist;
	private int recount;
	
	public  GameObject congratulation;
	
	public GameObject Box;

	private bool closed;

	private bool canClick;

		
	public override void onStart ()
	{
		base.onStart ();
        StartCoroutine(destroyBox());
    
	}
	
	public bool IsEventFinished(object evt)
	{
		return closed;
	}
	
	private void nextMenu()
	{
		unpopMe ();
		// This is set after unpopMe, so IsEventFinished turns true only once the close has been
		// requested.
		closed = true;
	}
    private IEnumerator destroyBox()
    {
        
        yield return new WaitForSeconds(2);
        nextMenu();
        
    }
	
    #region URMenuBase
	public override void OnClick (GameObject btn)
	{
		switch (btn.name) {
        case "mask":
            nextMenu();
            break;
		}	
	}
    #endregion
}
