/*
 * Shows a reward popup that reveals its items one at a time. setTrophies builds an entry for each
 * BagItem through InitTrophies, which places each entry in one of two grids. The DelayShowTrophies
 * coroutine then switches the entries on in order. The _isPlayingAnimation and _canExit flags are
 * shared between that coroutine and OnClick, so a confirm tap during the reveal skips it and a
 * later tap closes the menu. Once the menu is closed, IsEventFinished reports true to whatever is
 * waiting on this popup.
 */
using System.Collections;
using System.Collections.Generic;
using RalbeTia.GameConfig;
using RalbeTia.Models;
using UnityEngine;

public class OpenBoxLogic : URMenuBase, IWaitEvent
{
    public GameObject Congratulation;
    public GameObject Container;
    public UIGrid TrophyGrid;
    public UIGrid TrophyGrid2;
    public GameObject[] ItemBg;
    public GameObject Tips;
    public GameObject TrophyPref;

    [HideInInspector]
    public bool toSelectLevel = true;
    /// <summary>
    /// Holds every entry made by InitTrophies; OnClick uses it to show all entries at once when the
    /// reveal is skipped.
    /// </summary>
    List<GameObject> _trophies = new List<GameObject>();
    private LevelCompleteResult result;

    private int PVELevel;

    private bool _isPlayingAnimation = false;

    private MiskResautOpenBox _miskResautOpenBos;

    private bool _canExit = false;

    bool closed = false;

    

    /// <summary>
    /// Adds the settings panel under this menu and hides the upper bar; OnClick shows the bar again
    /// when the menu closes.
    /// </summary>
    public override void onStart()
    {
        GameObject go = Resources.Load<GameObject>("Client/UI720/SetPanel").Clone();
        go.setParent(transform);
        UpperBarLogic.Instance.hideMe(true);
        base.onStart();
    }

    public void setTrophies(List<BagItem> trophies, int modeType)
    {
        List<GameObject> trophiesList = new List<GameObject>();
        if (Congratulation)
        {
            trophiesList.Add(Congratulation);
        }
        if (trophies != null)
        {
            // With two or more items the grids move into two rows, at y 98 and -100, and the
            // second background replaces the first.
            if (trophies.Count > 1)
            {
                TrophyGrid.transform.localPosition = new Vector3(TrophyGrid.transform.localPosition.x, 98f);
                TrophyGrid2.transform.localPosition = new Vector3(TrophyGrid2.transform.localPosition.x, -100f);
                ItemBg[0].SetActive(false);
                ItemBg[1].SetActive(true);
            }
            for (int i = 0; i < trophies.Count; i++)
            {
                GameObject go = InitTrophies(trophies.Count, trophies[i], null, modeType);
                trophiesList.Add(go);
            }
        }

        Container.SetActive(true);
        // The coroutine turns the entries on in list order, with Congratulation first.
        StartCoroutine(DelayShowTrophies(trophiesList));
    }

    private GameObject InitTrophies(int count, BagItem item, EquipData equip, int modeType)
    {
        GameObject go = TrophyPref.Clone();
        go.GetComponent<UIShowItemInfo>().itemID = item.id;
        go.GetComponent<UIButton>().tweenTarget = go;
        UI2DSprite img = go.FindChild("img").GetComponent<UI2DSprite>();
        if (img.GetComponent<UIShowItemInfo>() != null)
        {
            img.GetComponent<UIShowItemInfo>().Item = item;
        }
       
        // Clears any icon left on the cloned prefab before the new icon prefab is parented under
        // it.
        img.cachedTransform.DestroyAllChildren();
        img.sprite2D = null;

       

        GameObject icon = null;
        bool hasSpark = false;

        EquipData temp = equip;
        try
        {
            // With no item, the name and icon come from the equip's config entry and the count
            // shows 1.
            if (item == null)
            {
                int itemId = EquipConfig.Instance.get(equip.equip).itemId;
                icon = ItemConfig.Instance.GetItemIconPrefab(itemId.ToString());
                go.FindChild("txt").GetComponent<UILabel>().text = "1";
                go.FindChild("name").GetComponent<UILabel>().text = ItemConfig.Instance.GetItemData(itemId).name.ToString();
            }
            else
            {
                icon = ItemConfig.Instance.GetItemIconPrefab(item.id.ToString());
                hasSpark = ItemConfig.Instance.determinIsCoreItem(item.id.ToString());
                go.FindChild("txt").GetComponent<UILabel>().text = item.quantity.ToString();
                go.FindChild("name").GetComponent<UILabel>().text = ItemConfig.Instance.GetItemData(item.id).name.ToString();
            }

            icon.setParent(img.cachedTransform);

            // The spark effect is kept only for items that ItemConfig marks as core.
            if (!hasSpark)
            {
                go.FindChild("spark").SetActive(false);
            }
        }
        catch (System.Exception e)
        {
            if (item != null)
            {
                Spark.SparkLog.LogError(e.Message + "," + item.id);
            }
        }

        // For 2 to 10 items, entries fill TrophyGrid until it holds more than four children and
        // then go to TrophyGrid2, so an empty first grid takes 7 items as 5 and 2. A single item,
        // or more than 10, is placed under the grids' parent instead of in a grid.
        if (count > 1 && count <= 10)
        {
            if (TrophyGrid.transform.childCount > 4)
            {
                go.setParent(TrophyGrid2.transform);
                go.GetComponent<UIShowItemInfo>().parent = TrophyGrid2.gameObject;
                TrophyGrid2.repositionNow = true;
            }
            else
            {
                go.setParent(TrophyGrid.transform);
                go.GetComponent<UIShowItemInfo>().parent = TrophyGrid.gameObject;
                TrophyGrid.repositionNow = true;
            }
        }
        else
        {
            go.setParent(TrophyGrid.transform.parent);
        }
        _trophies.Add(go);
        return go;
    }

    /// <summary>
    /// Waits 1.8 s, then turns each entry on 0.25 s apart; with Congratulation and three items, the
    /// tips and the reward sound come after 2.8 s. It stops early once OnClick has cleared
    /// _isPlayingAnimation, because the skip has already shown everything.
    /// </summary>
    private IEnumerator DelayShowTrophies(List<GameObject> trophiesList)
    {
        _isPlayingAnimation = true;
        _canExit = false;
        yield return new WaitForSeconds(1.8f);
        Container.SetActive(true);
        foreach (GameObject obj in trophiesList)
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
        _canExit = true;
    }

    public override void OnClick(GameObject btn)
    {
        base.OnClick(btn);

        // Only the confirm button, or an object whose name starts with mask, reacts.
        if (btn.name == "btnConfirm" || btn.name.StartsWith("mask"))
        {
            // Skipping shows every entry, the tips and the sound at once. Exit is allowed only
            // after EnableClick's one-second delay, so a quick double tap does not close the menu.
            if (_isPlayingAnimation)
            {
                _isPlayingAnimation = false;
                foreach (GameObject go in _trophies)
                {
                    go.SetActive(true);
                }
                Tips.SetActive(true);
                SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.reward);
                StartCoroutine(EnableClick());
            }
            else
            {
                // Taps before the reveal ends or before that delay elapses are ignored.
                if (!_canExit)
                {
                    return;
                }
                if (_miskResautOpenBos != null)
                {
                    _miskResautOpenBos.unpopMe();
                }

                unpopMe();
                UpperBarLogic.Instance.hideMe(false);

                closed = true;
            }
        }
    }

    public bool IsEventFinished(object evt)
    {
        return closed;
    }
    
    IEnumerator EnableClick()
    {
        yield return new WaitForSeconds(1f);
        _canExit = true;
    }
}
