/*
 * Shows one player's card on the match screen: it flips the card from back to front with a scale
 * tween, then fills avatar, level, name, hero model, pet icon and four equipment slots from a
 * MatchHeroData. ShowHero stores whether the card is the local player's and starts the showHero
 * coroutine, which waits for each tween before going on.
 */
using UnityEngine;
using RalbeTia.Models;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// 匹配界面 英雄展示数据结构
/// </summary>
public class MatchHeroData
{
    public Sprite userIcon;             //玩家头像
    public string userName;             //玩家名称
    public int userLv;
    public int buffCount;
    public string heroView;
    public string petView;
    /// <summary>
    /// In each slot array, element 0 nonzero means the slot is filled, and elements 1 to 7 become
    /// the EquipData fields in order, so a filled slot needs at least eight elements.
    /// </summary>
    public ushort[] equip1;
    public ushort[] equip2;
    public ushort[] equip3;
    public ushort[] equip4;
}

public class UIShowMatchHero : SparkBehaviour {
    //正反转
    public GameObject mFrontView;
    public GameObject mBehindView;

    public UI2DSprite mUserIcon;
    public UILabel mUserLv;
    public UILabel mUserName;
    public UI2DSprite mBuffIcon;
    public UILabel mBuffCount;
    public Transform mHeroHolder;
    public UI2DSprite mPetIcon;
    public EquipMenuItemLogic[] m_ShowEquip;
    /// <summary>
    /// Set by ShowHero before the coroutine starts; it picks the local user's avatar over a random
    /// face.
    /// </summary>
    bool isMine;
    public void ShowHero(MatchHeroData data,bool _isMine=false)
    {
        isMine = _isMine;
        StartCoroutine(showHero(data));
    }

    IEnumerator showHero(MatchHeroData data)
    {
        // The first call flips the card: the back shrinks to zero width over half a second, then
        // the front is shown starting at zero width; later calls skip this since the front is
        // already active.
        if (mFrontView.activeSelf == false)
        {
            yield return new WaitForAnimation(
                TweenScale.Begin(mBehindView, 0.5f, new Vector3(0, 1, 1)));
            mFrontView.SetActive(true);
            mBehindView.SetActive(false);
            mFrontView.transform.localScale = new Vector3(0, 1, 1);
        }
        if (isMine)
        {
            mUserIcon.sprite2D = RalbeTia.GameConfig.UserConfig.Instance.GetUserImg();
        }
        else
        {
            // Random.Range with ints excludes the upper bound, so face keys 0 to 8 are used.
            mUserIcon.sprite2D = SparkSingleton<PreLoadManager>.Instance.GetPlayerFaceIcon(UnityEngine.Random.Range(0, 9).ToString());
        }

        mUserLv.text = "Lv." + data.userLv;
        mUserName.text = data.userName;
        // Old hero models are removed before the new one is added.
        mHeroHolder.DestroyAllChildren();
        // The prefab name gets the suffix Front and is loaded from the FrontView folder under
        // Resources.
        data.heroView += "Front";
        GameObject heroView = Resources.Load<GameObject>("Client/Character/FrontView/" + data.heroView).Clone();
        heroView.setParent(mHeroHolder);
        // All children go to the Character layer, and a SpineWidget on the holder, if present, is
        // refreshed after the model is added.
        mHeroHolder.SetAllChildLayer("Character");
        SpineWidget pre = mHeroHolder.GetComponent<SpineWidget>();
        if (pre != null)
        {
            pre.UpdateWidget();
        }
        // Particle components in the model, inactive ones included, are disabled so the preview
        // plays no particles.
        var com = heroView.GetComponentsInChildren<ParticlePlayground.PlaygroundParticlesC>(true);
        for (int i = 0; i < com.Length; i++)
        {
            com[i].enabled = false;
        }
        Sprite petImg = SparkSingleton<PreLoadManager>.Instance.GetPetIcon(data.petView);
        mPetIcon.sprite2D = petImg;

        EquipData equipData1 = null;
        EquipData equipData2 = null;
        EquipData equipData3 = null;
        EquipData equipData4 = null;
        // An empty slot leaves its EquipData null, and null is passed to Init.
        if (data.equip1[0] != 0)
        {
            equipData1 = new EquipData()
            {
                equip = data.equip1[1],
                enchant = (byte)data.equip1[2],
                attr1 = data.equip1[3],
                enchantAttr1 = (byte)data.equip1[4],
                attr2 = data.equip1[5],
                enchantAttr2 = (byte)data.equip1[6],
                evoCount = (byte)data.equip1[7]
            };
        }
        if (data.equip2[0] != 0)
        {
            equipData2 = new EquipData()
            {
                equip = data.equip2[1],
                enchant = (byte)data.equip2[2],
                attr1 = data.equip2[3],
                enchantAttr1 = (byte)data.equip2[4],
                attr2 = data.equip2[5],
                enchantAttr2 = (byte)data.equip2[6],
                evoCount = (byte)data.equip2[7]
            };
        }
        if (data.equip3[0] != 0)
        {
            equipData3 = new EquipData()
            {
                equip = data.equip3[1],
                enchant = (byte)data.equip3[2],
                attr1 = data.equip3[3],
                enchantAttr1 = (byte)data.equip3[4],
                attr2 = data.equip3[5],
                enchantAttr2 = (byte)data.equip3[6],
                evoCount = (byte)data.equip3[7]
            };
        }
        if (data.equip4[0] != 0)
        {
            equipData4 = new EquipData()
            {
                equip = data.equip4[1],
                enchant = (byte)data.equip4[2],
                attr1 = data.equip4[3],
                enchantAttr1 = (byte)data.equip4[4],
                attr2 = data.equip4[5],
                enchantAttr2 = (byte)data.equip4[6],
                evoCount = (byte)data.equip4[7]
            };
        }

        m_ShowEquip[0].Init(equipData1);
        m_ShowEquip[1].Init(equipData2);
        m_ShowEquip[2].Init(equipData3);
        m_ShowEquip[3].Init(equipData4);
        // Grows the front back to full size only when it starts at zero width, which is the flip
        // case; otherwise the card refreshes in place.
        if (mFrontView.transform.localScale.x == 0)
        {
            yield return new WaitForAnimation(
                TweenScale.Begin(mFrontView, 0.5f, Vector3.one));
        }
    }
}
