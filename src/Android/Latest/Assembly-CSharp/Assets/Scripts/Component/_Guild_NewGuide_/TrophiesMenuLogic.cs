using System.Collections;
using System.Collections.Generic;
using RalbeTia.GameConfig;
using RalbeTia.Models;
using UnityEngine;

// The reward pop-up (menu "PveTrophiesMenu"): the rewards show one after another, then btnConfirm closes it.
// Callers wait for it with EventWaiter.Wait; it is finished once closed. OpenBoxLogic is the lottery box's copy of it.
public class TrophiesMenuLogic : URMenuBase, IWaitEvent
{
    public GameObject BG;
    public GameObject BG2;
    public UIGrid TrophyGrid;
    // one reward: children "txt" (quantity) and "name"
    public GameObject TrophyPref;
    public GameObject Tips;

    // Left on in the level-select flow (PVE results, star boxes); the callers outside it set it off.
    [HideInInspector]
    public bool toSelectLevel = true;

    List<GameObject> _trophies = new List<GameObject>();
    private bool _isPlayingAnimation = false;
    bool closed = false;

    public void setTrophies(List<BagItem> trophies, List<EquipData> equips = null, int modeType = 0)
    {
        StartCoroutine(setTrophies(trophies, equips, modeType, equips != null && equips.Count > 0, 0));
    }

    // The champion's reward: rank and haveEquip choose the chest art, which is not drawn here.
    public IEnumerator setTrophies(List<BagItem> trophies, List<EquipData> equips, int modeType, bool haveEquip, int rank)
    {
        if (trophies != null)
        {
            foreach (BagItem item in trophies)
            {
                InitTrophy(item.id, item.quantity);
            }
        }
        if (equips != null)
        {
            foreach (EquipData equip in equips)
            {
                InitTrophy(EquipConfig.Instance.get(equip.equip).itemId, 1);
            }
        }
        TrophyGrid.repositionNow = true;
        yield return StartCoroutine(DelayShowTrophies());
    }

    // The rewards of a hard level.
    public void setTrophiesHard(LevelCompleteResult result, int level)
    {
        setTrophies(result.Rewards, result.Equips, 1);
    }

    public void ChangeBG2()
    {
        BG.SetActive(false);
        BG2.SetActive(true);
    }

    private void InitTrophy(int itemId, int quantity)
    {
        GameObject go = TrophyPref.Clone();
        go.name = itemId.ToString();
        go.setParent(TrophyGrid.transform);
        go.SetActive(false);
        go.FindChild("txt").GetComponent<UILabel>().text = quantity.ToString();
        go.FindChild("name").GetComponent<UILabel>().text = ItemConfig.Instance.GetItemData(itemId).name.ToString();
        _trophies.Add(go);
    }

    private IEnumerator DelayShowTrophies()
    {
        _isPlayingAnimation = true;
        foreach (GameObject obj in _trophies)
        {
            if (!_isPlayingAnimation)
            {
                yield break;
            }
            obj.SetActive(true);
            yield return new WaitForSeconds(0.25f);
        }
        _isPlayingAnimation = false;
        Tips.SetActive(true);
        SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.reward);
    }

    public override void OnClick(GameObject btn)
    {
        base.OnClick(btn);

        if (btn.name == "btnConfirm")
        {
            if (_isPlayingAnimation)
            {
                _isPlayingAnimation = false;
                foreach (GameObject go in _trophies)
                {
                    go.SetActive(true);
                }
                Tips.SetActive(true);
                SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.reward);
            }
            else
            {
                unpopMe();
                closed = true;
            }
        }
    }

    public bool IsEventFinished(object evt)
    {
        return closed;
    }
}
