/*
 * Draws one equipment tile from an EquipData. Init reads the equip and item configs to set the
 * star rows, enchant text, quality frame, icon, new tag and owning hero's name. It then picks the
 * ke2 hint sprite by checking the player's inventory, first for evolution materials and then for
 * upgrade experience. Clicks arrive through a UIEventListener registered in Start, which hides the
 * new tag and hands the tile to ButtonClickAction. SetTxtNumAni and SetK2Ani let callers start the
 * alpha tweens that Init disables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using RalbeTia.GameConfig;
using RalbeTia.Models;

public class EquipmentItemLogic : MonoBehaviour
{
    public GameObject imageNew;
    public GameObject stars;
    public UILabel txtNum;
    public UI2DSprite qualitySprite;
    public GameObject select;
    public UI2DSprite icon;
    public GameObject mask;
    public UILabel txtName;
    public Sprite canUpgrade;
    public Sprite canEvo;
    public GameObject grayStar;

    public Action<EquipmentItemLogic> ButtonClickAction;

    public EquipData itemEquipData;


    // Use this for initialization
    void Start()
    {
        UIEventListener.Get(gameObject).onClick += OnItemClick;
    }

    public void Init(EquipData equipData, List<string> unSeeItemIdList = null)
    {
        itemEquipData = equipData;

        OneEquipConfig oneEquipConfig = EquipConfig.Instance.get(equipData.equip);
        OneItem One = ItemConfig.Instance.GetItemData(oneEquipConfig.itemId);
        ShowStars(oneEquipConfig.star, oneEquipConfig);

        int enchant = EquipConfig.Instance.GetEquipCurrentEnchant(equipData, equipData.enchant);
        if (enchant > 0)
        {
            txtNum.text = "+" + enchant;
        }
        else
        {
            txtNum.text = string.Empty;
        }
        qualitySprite.sprite2D = SparkSingleton<PreLoadManager>.Instance.GetItemBoardIcon(oneEquipConfig.quality.ToString());
        select.SetActive(false);
        icon.sprite2D = SparkSingleton<PreLoadManager>.Instance.GetEquipIcon(One.ani);
        ShowNewTag(unSeeItemIdList, oneEquipConfig.itemId);
        // A hero value of 0 is treated as unequipped, which hides the owner mask and name;
        // otherwise the owner's name comes from the hero spec config.
        if (equipData.hero == 0)
        {
            mask.SetActive(false);
            txtName.gameObject.SetActive(false);
        }
        else
        {
            HeroData equipHero = UserData.Instance.GetEquipHero(equipData);
            mask.SetActive(true);
            txtName.gameObject.SetActive(true);
            OneHeroSpecData onedata = HeroConfigData.Instance.GetOneHeroSpecData(equipHero.configID);
            txtName.text = onedata.name;
        }
        //不管怎样，先停止动画，后面看情况打开
        txtNum.GetComponent<AlphaPingPongOnce>().enabled = false;
        transform.FindChild("ke2").GetComponent<AlphaPingPongOnce>().enabled = false;
        txtNum.alpha = 1;
        // ke2 starts fully transparent with its tween disabled; below, only txtNum's tween is
        // re-enabled, and ke2's tween is started only through SetK2Ani.
        transform.FindChild("ke2").GetComponent<UI2DSprite>().alpha = 0;
        // Evolution is checked before upgrading, so a tile that qualifies for both shows canEvo.
        if (isEnoughMaterial(equipData))
        {
            transform.FindChild("ke2").GetComponent<UI2DSprite>().sprite2D = canEvo;
            txtNum.GetComponent<AlphaPingPongOnce>().enabled = true;
        }
        else if (CanUpgrade(equipData))
        {
            transform.FindChild("ke2").GetComponent<UI2DSprite>().sprite2D = canUpgrade;
            txtNum.GetComponent<AlphaPingPongOnce>().enabled = true;
        }
        else
        {
            transform.FindChild("ke2").GetComponent<UI2DSprite>().sprite2D = null;
        }
    }

    private void ShowStars(int starCount, OneEquipConfig _oneEquipConfig)
    {
        // Lights the slots ImgStar0 to ImgStar4 up to starCount, then shows gray slots up to the
        // highest star in the same series. A 3-star equip in a series that tops out at 5 shows
        // three lit stars over five gray ones.
        for (int i = 0; i < 5; i++)
        {
            if (i < starCount)
            {
                stars.FindChild("ImgStar" + i).gameObject.SetActive(true);
            }
            else
            {
                stars.FindChild("ImgStar" + i).gameObject.SetActive(false);
            }
        }

        //找到同系列中最高的星级
        int maxStar = (from e in EquipConfig.Instance where e.Value.series == _oneEquipConfig.series select e.Value.star).Max();
        for (int i = 0; i < 5; i++)
        {
            if (i < maxStar)
            {
                grayStar.FindChild("ImgStar" + i).gameObject.SetActive(true);
            }
            else
            {
                grayStar.FindChild("ImgStar" + i).gameObject.SetActive(false);
            }
        }
    }

    private void ShowNewTag(List<string> unSeeItemIdList, int ItemId)
    {
        // A null or empty list marks the tile as new; otherwise the tag is hidden only when the
        // item id, compared as a string, is in the list.
        if (unSeeItemIdList == null || unSeeItemIdList.Count == 0)
        {
            imageNew.gameObject.SetActive(true);
        }
        //判断是否是新的装备
        else if (!unSeeItemIdList.Contains(ItemId.ToString()))
        {
            imageNew.gameObject.SetActive(true);
        }
        else
        {
            imageNew.gameObject.SetActive(false);
        }
    }

    private bool CanUpgrade(EquipData equipdata)
    {
        OneEquipConfig oneEquip = EquipConfig.Instance.get(equipdata.equip);

        // No upgrade is possible once enchant reaches the equip's maximum.
        if (equipdata.enchant >= EquipConfig.Instance.GetMaxEnchant(equipdata.equip))
        {
            return false;
        }

        // expL is the experience still missing for the next enchant level; a threshold of 500 with
        // 120 exp already held leaves 380.
        long expL = EquipUpConfig.Instance.Get(oneEquip.quality, equipdata.enchant + 1) - equipdata.exp; //还需要exp

        //将材料中属于升级材料的一一判断
        IEnumerable<ItemData> items = from item in UserData.Instance.Items where EquipUpConfig.ExpMaterail.Contains(item.itemId) select item;
        int count = 0;
        // Adds each material's exp value times the amount held, returning true as soon as the
        // total covers expL. With 380 needed, 3 items worth 100 and 2 worth 50 reach 400. With no
        // such materials it returns false even when expL is already 0 or less.
        foreach (var item in items)
        {
            count += EquipUpConfig.ExpMaterialDic[item.itemId] * item.count;
            if (count >= expL)
            {
                return true;
            }
        }

        return false;
    }

    private bool isEnoughMaterial(EquipData equipdata)
    {
        // evo[0] holds ids and evo[1] the required amounts at matching indexes; a null result
        // means the equip cannot evolve.
        List<List<int>> evo = EquipEvoConfig.Instance.GetEvoMat(equipdata.equip);

        if (evo == null)
            return false;

        // The first two entries are inventory items. A third entry, when present, is an equip
        // config id counted among the player's equipment; entries after the third are not checked.
        int count = evo[0].Count > 2 ? 2 : evo[0].Count;
        for (int i = 0; i < count; i++)
        {
            // SingleOrDefault throws if the inventory holds more than one stack with the same
            // itemId.
            ItemData has = UserData.Instance.Items.SingleOrDefault(x => x.itemId == evo[0][i]);
            if (has == null || has.count < evo[1][i])
                return false;
        }

        if (evo[0].Count > 2)
        {
            List<EquipData> has = UserData.Instance.Equips.Where(x => x.equip == evo[0][2]).ToList();
            if (has == null || has.Count < evo[1][2])
                return false;
        }
        return true;
    }

    private void OnItemClick(GameObject obj)
    {
        // Hides the new tag for this tile only until the next Init recomputes it.
        imageNew.gameObject.SetActive(false);
        if (ButtonClickAction != null)
        {
            ButtonClickAction(this);
        }
    }

    public void SetTxtNumAni()
    {
        AlphaPingPongOnce ttt = txtNum.GetComponent<AlphaPingPongOnce>();
        ttt.PlayForward();
    }

    public void SetK2Ani()
    {
        AlphaPingPongOnce ttt = transform.FindChild("ke2").GetComponent<AlphaPingPongOnce>();
        ttt.PlayForward();
    }
}
