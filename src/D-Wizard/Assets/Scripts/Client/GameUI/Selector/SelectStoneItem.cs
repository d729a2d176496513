/*
 * Shows a hero or pet icon for a config id together with the owned count of its fragment item.
 * InitItem looks the id up in the hero config first and then in the pet config, picks a star level
 * for the icon, and writes the count as "x" followed by a number, which soulCount parses back.
 */
using System.Linq;

using UnityEngine;

using RalbeTia;
using RalbeTia.Models;

/// 依据英雄或宠物配置获取美术路径进行显示。
public class SelectStoneItem : SparkBehaviour
{
    public UI2DSprite imgCenter;

    public UILabel txtCount;

    public Transform stonePic;

    public Transform stonePic2;

    public Transform TogglePic;

    /// 灵魂数
    public int soulCount
    {
        get
        {
            // Reads the number back by skipping the leading "x"; empty text gives 0.
            if (string.IsNullOrEmpty(txtCount.text)) return 0;
            string temp = txtCount.text.Substring(1);
            return int.Parse(temp);
        }
    }

    public int mItemID
    {
        get
        {
            return _ItemID;
        }
        set
        {
            _ItemID = value;
        }
    }

    private int _ItemID;

    /// <summary>
    /// 初始化道具
    /// </summary>
    /// <param name="CfgID"></param>
    public void InitItem(int CfgID, int soulCount = -1)
    {
        int itemID = 0;
        // Hero config is checked first; an id found in neither config leaves the icon and pictures
        // unchanged and uses fragment item 0.
        if (HeroConfigData.Instance.ContainsKey(CfgID.ToString()))
        {
            var config = HeroConfigData.Instance.GetOneHeroSpecData(CfgID);
            itemID = config.fragment;
            var hero = UserData.Instance.Heroes.SingleOrDefault(s => s.configID == CfgID);
            int star = 1;
            // An owned, unlocked hero uses its current star; otherwise the config's base star
            // chooses the icon.
            if (hero == null || !hero.unlocked)
            {
                star = HeroConfigData.Instance.GetOneHeroSpecData(CfgID).star;
            }
            else
            {
                star = hero.star;
            }
            string viewName = HeroConfigData.Instance.GetHeroViewName(CfgID, star);
            imgCenter.sprite2D = PreLoadManager.Instance.GetHeroSmallIcon(viewName);
            stonePic.gameObject.SetActive(true);
            stonePic2.gameObject.SetActive(false);
        }
        else if (PetConfigData.Instance.ContainsKey(CfgID.ToString()))
        {
            var config = PetConfigData.Instance.GetOnePetSpecData(CfgID);
            itemID = config.fragment;
            var pet = UserData.Instance.Pets.SingleOrDefault(s => s.configId == CfgID);
            int star = 1;
            if (pet == null || !pet.unlocked)
            {
                star = PetConfigData.Instance.GetOnePetSpecData(CfgID).star;
            }
            else
            {
                star = pet.star;
            }
            string viewName = PetConfigData.Instance.GetPetViewName(CfgID, star);
            imgCenter.sprite2D = PreLoadManager.Instance.GetPetIcon(viewName);
            stonePic.gameObject.SetActive(false);
            stonePic2.gameObject.SetActive(true);
        }
        // -1 means the owned fragment count is looked up, shown blank when none is held; any other
        // value is shown directly, with 0 also shown blank.
        if (soulCount == -1)
        {
            var ItemData = UserData.Instance.Items.SingleOrDefault(t => t.itemId == itemID);
            txtCount.text = ItemData == null ? string.Empty : "x" + ItemData.count;
        }
        else
        {
            txtCount.text = soulCount == 0 ? string.Empty : "x" + soulCount;
        }
        mItemID = itemID;
    }
}
