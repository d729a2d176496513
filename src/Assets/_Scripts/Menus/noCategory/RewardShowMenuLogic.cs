/*
 * Shows one reward item in a popup. setValue fills the icon, quantity and name from the item
 * config, plays the reward sound and starts a timer that unlocks clicks once the popup's scale
 * tween has had time to finish. Clicking "mask" sets the finished flag and removes the menu one
 * frame later. IsEventFinished returns that flag, so a waiter can block until the player dismisses
 * the popup.
 */
using UnityEngine;
using System.Collections;

public class RewardShowMenuLogic : URMenuBase ,IWaitEvent{
	public UI2DSprite img;
	public UILabel label;
	public GameObject imgLightening;
	public UILabel ItemName;
	RalbeTia.Models.BagItem item;
	bool finished=false;
	bool isBtnEnable=false;
	public int newlist;
	/// <summary>
	/// Must be called before clicks can work, because only the coroutine started here sets
	/// isBtnEnable.
	/// </summary>
	public void setValue(RalbeTia.Models.BagItem item)
	{
        this.item = item;
		
		int id = item.id;
        bool special = false;
        string name;
        var sprite = RalbeTia.GameConfig.ItemConfig.Instance.GetItemSpriteAndName(item.id.ToString(), out special, out name);

		// UIShowItemInfo is optional; the item is handed to it only when the component exists on
		// the image.
		if(img.GetComponent<UIShowItemInfo>()!=null)
		{
			img.GetComponent<UIShowItemInfo>().Item=item;
		}
		img.sprite2D = sprite;
		img.MakePixelPerfect();
		img.MarkAsChanged();
        // Only the not-special case changes the lightening effect; for a special item it keeps
        // whatever active state it already had.
        if (!special) { imgLightening.SetActive(false); }
		label.text = "X" + item.quantity ;
		
		ItemName.text = name;
		StartCoroutine(enableBtn());
		newlist=item.id;
		SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.reward);
	}
	IEnumerator enableBtn()
	{
		// Needs a TweenScale on the same GameObject; its duration is the delay before clicks
		// count.
		yield return new WaitForSeconds(GetComponent<TweenScale>().duration);
		isBtnEnable=true;
	}
	public override void OnClick(GameObject btn){
		if(!base.OnClickEnable){return;}
		if(!isBtnEnable){return;}
		
		base.OnClick(btn);
        switch (btn.name)
        {
            case "mask":
				finished=true;
				unpopMe();
                break;
        }
	}
	public bool IsEventFinished(object evt)
	{
		return finished;
	}
	
	public override void unpopMe()
	{
		StartCoroutine(delayedUnpop());
	}
	
	System.Collections.IEnumerator delayedUnpop()
	{
		// Waiting one frame lets the current click handling return before the menu is removed and
		// destroyed.
		yield return null;
		
		SparkSingleton<UIManager>.Instance.removeAndDestroy(this);
	}
}
