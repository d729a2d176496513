/*
 * Shows a pre-battle tip, a prefab named after a TipsType that is loaded from Resources under
 * Client/UI720/Tips and placed in mTipsHolder. InitTip also sets whether the confirm button is
 * shown and pauses the tween of a CamStartPatrol, if one exists. Confirming hides the tip, closes
 * the menu, resumes the tween and runs the stored callback. InitRandomTip picks any one of the ten
 * types, with no button and no callback.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using URProtoData;
using URProto;
using URRapidJson;

public class TipMenuBeforeBattle : MenuBase
{
    public enum TipsType
    {
		ActiveLine = 1, // 摇摆水草
		PetBox         =4, // 宠物箱子
		RobotBox       = 5, // 机械箱
		ShyPlant       = 6, // 含羞草
        Treasure		= 7, // 地图机物体
		Slider			= 8, // 滑梯
		Bubble			= 9, // 吹泡泡
		FallStone		= 10, // 落石
		JellyFish		= 11, // 水母
		Spore			= 12, // 孢子
    }
    public Transform mTipsHolder;
    public GameObject mBtnConfirm;
    private GameObject tip;
    private Action onClick;
    /// <summary>
    /// Every TipsType member has an entry, so the lookup in SpawnTip succeeds for all ten values.
    /// </summary>
    Dictionary<TipsType, string> DicPrefab = new Dictionary<TipsType, string>()
    {
        { TipsType.ActiveLine,"ActiveLine"},
        { TipsType.Bubble,"Bubble"},
        { TipsType.FallStone,"FallStone"},
        { TipsType.JellyFish,"JellyFish"},
        { TipsType.PetBox,"PetBox"},
        { TipsType.RobotBox,"RobotBox"},
        { TipsType.ShyPlant,"ShyPlant"},
        { TipsType.Slider,"Slider"},
        { TipsType.Spore,"Spore"},
        { TipsType.Treasure,"Treasure"}
    };

    private CamStartPatrol camStart;
    public IEnumerator InitRandomTip()
    {
        List<TipsType> prefabs = new List<TipsType>(DicPrefab.Keys);
        // Range with int bounds excludes the upper bound, so index runs from 0 to Count - 1.
        int index = UnityEngine.Random.Range(0, prefabs.Count);
        yield return StartCoroutine(InitTip(prefabs[index], false, null));
    }

    public IEnumerator InitTip(TipsType type, bool enableBtn, Action onClick)
    {
        this.onClick = onClick;
        // Waiting for SpawnTip ensures tip exists before the confirm button can be enabled.
        yield return StartCoroutine(SpawnTip(type));
        mBtnConfirm.SetActive(enableBtn);
        camStart = GameObject.FindObjectOfType<CamStartPatrol>();
        if (camStart != null)
        {
            camStart.EnableTween(false);
        }
    }
    IEnumerator SpawnTip(TipsType type)
    {
        // Delays one frame before loading and placing the prefab.
        yield return null;
        string prefab = "Client/UI720/Tips/" + DicPrefab[type];
        tip = ((GameObject)Resources.Load(prefab)).Clone();
        tip.setParent(mTipsHolder, 1f);
    }

    public override void OnClick(GameObject btn)
    {
        base.OnClick(btn);
        switch (btn.name)
        {
            // Matches the confirm button by its GameObject name; tip is set only once InitTip or
            // InitRandomTip has run.
            case "btnConfirm":
                tip.SetActive(false);
                unpopMe();
                if (camStart != null)
                {
                    camStart.EnableTween(true);
                }
                if(onClick != null)
                {
                    onClick();
                }
                break;
        }
    }
}
