/*
 * Drives a treasure draw panel with a single-draw button and a ten-draw button. Both buttons share
 * one click handler that checks the diamond balance, or for the single draw also a held item
 * 10033, before asking the server for a box. A successful result is applied to UserData and shown
 * in a trophies menu, and the single-draw button's labels are refreshed from the new item list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using RalbeTia.Models;
using System.Linq;

public class TreasureGetLogic : MonoBehaviour {

    /// <summary>
    /// These are diamond thresholds: OnceNum gates the single draw and TenthNum the ten draw.
    /// </summary>
    public const int OnceNum = 50;
    public const int TenthNum = 450;

    public GameObject Once;
	public GameObject Tenth;

	void Start () {
        ChargeToBuy(UserData.Instance.Items);
		UIEventListener.Get(Once.gameObject).onClick = onBtnClicked;
		UIEventListener.Get(Tenth.gameObject).onClick = onBtnClicked;
	}

	void onBtnClicked(GameObject btn){
		switch (btn.name) {
		case "Once":
            if (UserData.Instance.diamond >= OnceNum)
            {
                StartCoroutine(SoulBuy(false));
            }
            else
            {
                // With fewer than 50 diamonds a single draw still goes ahead if item 10033 is held
                // with a count above zero; the ten draw has no such path.
                if (UserData.Instance.Items.Select(x => x.itemId).Contains(10033) && UserData.Instance.Items.SingleOrDefault(x => x.itemId == 10033).count > 0)
                {
                    StartCoroutine(SoulBuy(false));
                }
                else
                {
                    SparkSingleton<UIManager>.Instance.PopFloatingBar("钻石不足");
                }
            }
			break;
		case "Tenth":  
            if (UserData.Instance.diamond >= TenthNum)
            {
                StartCoroutine(SoulBuy(true));
            }
            else
            {
                SparkSingleton<UIManager>.Instance.PopFloatingBar("钻石不足");
            }
			break;
		default:
			break;
		}
	}

    IEnumerator SoulBuy(bool IsContinuous)
	{
        // IsContinuous is true only for the ten draw; a failed result changes nothing.
        yield return StartCoroutine(SparkSingleton<URRestClient>.Instance.GetTreasureBox(IsContinuous, checkResult =>
        {
            if (checkResult.Success)
            {
                // Example: a single draw whose rewards hold 10033 with quantity -1 takes this
                // branch, since its absolute value is 1; all rewards are applied, then 10033 is
                // dropped from the list shown. Otherwise the 10001 entry is removed first, so it
                // is neither applied nor shown.
                if (checkResult.Rewards.Select(s => s.id).Contains(10033)
                    && Mathf.Abs(checkResult.Rewards.SingleOrDefault(x => x.id == 10033).quantity) > 0&&!IsContinuous)
                {
                    UserDataExt.processSpecialItems(UserData.Instance, checkResult.Rewards, checkResult.Equips);
                    BagItem item = checkResult.Rewards.SingleOrDefault(s => s.id == 10033);
                    checkResult.Rewards.Remove(item);
                }
                else
                {
                    BagItem item = checkResult.Rewards.SingleOrDefault(s => s.id == 10001);
                    checkResult.Rewards.Remove(item);
                    UserDataExt.processSpecialItems(UserData.Instance, checkResult.Rewards, checkResult.Equips);
                }

                foreach (var items in checkResult.Rewards)
                {
                    UserDataExt.processUpperbarItems(UserData.Instance, checkResult.Gold, checkResult.Diamond, checkResult.Energy, checkResult.Stamia);
                }
                TrophiesMenuLogic menu = SparkSingleton<UIManager>.Instance.popMenu<TrophiesMenuLogic>("PveTrophiesMenu", true);
                menu.toSelectLevel = false;
                menu.setTrophies(checkResult.Rewards, checkResult.Equips);
                // The labels are refreshed after the rewards are applied, so a used or gained item
                // 10033 changes what the single-draw button shows.
                ChargeToBuy(UserData.Instance.Items);
                
            }
        }));
	}

    void ChargeToBuy(List<ItemData> item)
    {
        // A missing item 10033 and one with count 0 both show txt and txt2; a count above zero
        // hides those and writes the count into txt4, so a count of 3 shows as "3".
        if (item.Select(x => x.itemId).Contains(10033))
        {
            if (item.SingleOrDefault(x => x.itemId == 10033).count > 0)
            {
                Once.FindChild("txt4").gameObject.GetComponent<UILabel>().text = item.SingleOrDefault(x => x.itemId == 10033).count.ToString();
                Once.FindChild("txt").gameObject.SetActive(false);
                Once.FindChild("txt2").gameObject.SetActive(false);
                Once.FindChild("txt3").gameObject.SetActive(true);
                Once.FindChild("txt4").gameObject.SetActive(true);
                Once.FindChild("txt5").gameObject.SetActive(true);
            }
            else
            {
                Once.FindChild("txt").gameObject.SetActive(true);
                Once.FindChild("txt2").gameObject.SetActive(true);
                Once.FindChild("txt3").gameObject.SetActive(false);
                Once.FindChild("txt4").gameObject.SetActive(false);
                Once.FindChild("txt5").gameObject.SetActive(false);
            }
        }
        else
        {
            Once.FindChild("txt").gameObject.SetActive(true);
            Once.FindChild("txt2").gameObject.SetActive(true);
            Once.FindChild("txt3").gameObject.SetActive(false);
            Once.FindChild("txt4").gameObject.SetActive(false);
            Once.FindChild("txt5").gameObject.SetActive(false);
        }
    }
}
