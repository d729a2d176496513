/*
 * Reveals one reward item after a delay. getValue stores the delay and starts setValue. setValue
 * waits, plays the "giftItem" animation, sets the item's sprite and quantity, and plays the reward
 * sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RalbeTia.Models;
using RalbeTia.GameConfig;
public class UIShowGift : URMenuBase
{
    public UI2DSprite img;
    public UILabel countLabel;
    private float getWaitTime;

    public void getValue(BagItem item, float getWaitTime)
    {
        this.getWaitTime = getWaitTime;
        StartCoroutine(setValue(item));
    }

    public IEnumerator setValue(BagItem item)
    {
        yield return new WaitForSeconds(getWaitTime);
        img.GetComponent<Animator>().Play("giftItem");
        bool isCoreProp = false;
        string itemName = null;
        var sprite = ItemConfig.Instance.GetItemSpriteAndName(item.id.ToString(), out isCoreProp, out itemName);
        // Hands the item to a UIShowItemInfo on the same object only when one exists; countLabel
        // is likewise optional.
        if (img.GetComponent<UIShowItemInfo>() != null)
        {
            img.GetComponent<UIShowItemInfo>().Item = item;
        }
        img.sprite2D = sprite;
        if (countLabel != null)
        {
            countLabel.gameObject.SetActive(true);
            countLabel.text = item.quantity.ToString();
        }
        SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.reward);
    }
}
