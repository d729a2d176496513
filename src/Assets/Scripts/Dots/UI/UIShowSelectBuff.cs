/*
 * Keeps the buffs and the single start prop picked before a run in static fields shared by every
 * instance, and shows them as item icons in fixed slots where a click deselects the slot.
 * AddSelectBuff, RemoveSelectBuff and SetSelectProp change the selection and redraw the slots. A
 * click that deselects fires the static onBuffClick or onPropClick callback with the removed id
 * and bag flag. SelectedBuff and SelectProp report items taken from the bag as negative ids.
 * OnGameStart spends one of each bag item that was picked and resets the selection, and
 * ClearSelectData also drops the callbacks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RalbeTia.GameConfig;
using RalbeTia.Models;
using System;

//引导章显示已选择buff
public class UIShowSelectBuff : SparkBehaviour
{
    public List<UI2DSprite> mBuffSprite;
    public List<UIButton> mBuffBtn;
    public UI2DSprite mPropSprite;
    public UIButton mPropBtn;
    #region Data
    /// <summary>
    /// Static, so the selection outlives this component and is shared by all instances; order
    /// matters because slot i shows entry i.
    /// </summary>
    public static List<SelectBuff> selectBuff = new List<SelectBuff>();
    
    
    /// <summary>
    /// Id -1 means no prop is chosen; ShowSelectProp and SetSelectProp also treat id 0 as empty.
    /// </summary>
    static public SelectBuff startProp = new SelectBuff();

    static public System.Action<int, bool> onBuffClick;
    static public System.Action<int, bool> onPropClick;

    /// <summary>
    /// Returns the buff ids in slot order and negates those from the bag, e.g. {5 from bag, 7
    /// bought} gives {-5, 7}.
    /// </summary>
    static public int[] SelectedBuff
    {
        get
        {
            int[] buffs = new int[selectBuff.Count];
            for (int i = 0; i < selectBuff.Count; i++)
            {
                buffs[i] = selectBuff[i].id;
                if (selectBuff[i].isBag)
                {
                    buffs[i] = -buffs[i];
                }
            }
            return buffs;
        }
    }

    /// <summary>
    /// Uses the same sign rule as SelectedBuff; with no prop chosen and isBag false this returns
    /// -1.
    /// </summary>
    static public int SelectProp
    {
        get
        {
            if (startProp.isBag)
            {
                return -startProp.id;
            }
            else
            {
                return startProp.id;
            }
        }
    }
    #endregion

    public struct SelectBuff
    {
        public int id;
        public bool isBag;
    }

    public List<GameObject> effect = new List<GameObject>();
    void Start()
    {
        for (int i = 0; i < mBuffBtn.Count; i++)//buff图标按键点击,取消选择
        {
            // The slot index is found later from this button's position in mBuffBtn, so button i
            // must belong to sprite slot i.
            UIEventListener.Get(mBuffBtn[i].gameObject).onClick = OnBuffClick;
        }
        UIEventListener.Get(mPropBtn.gameObject).onClick = OnPropClick;
        ShowBuff();
        ShowSelectProp();
    }

    static public void ClearSelectData()
    {
        selectBuff.Clear();
        startProp.id = -1;
        startProp.isBag = false;
        onBuffClick = null;
        onPropClick = null;
    }

    static public void OnGameStart()
    {
        // AddItem with -1 takes one of each bag item out of the user's items. The selection is
        // then reset, but the callbacks are kept.
        for (int i = 0; i < selectBuff.Count; i++)
        {
            if (selectBuff[i].isBag)
            {
                UserDataExt.AddItem(UserData.Instance, selectBuff[i].id, -1);
            }
        }
        if (startProp.isBag)
        {
            UserDataExt.AddItem(UserData.Instance, startProp.id, -1);
        }
        selectBuff.Clear();
        startProp.id = -1;
        startProp.isBag = false;
    }
    //取消选中buff
    void OnBuffClick(GameObject btn)
    {
        // The clicked button's position in mBuffBtn is used as the index into selectBuff.
        int index = mBuffBtn.IndexOf(btn.GetComponent<UIButton>());

        if (index >= selectBuff.Count)
        {
            return;//当这个btn无显示时，就不响应点击,此处应该永远不会被调用
        }        

        //取消
        int id = selectBuff[index].id;
        bool isBag = selectBuff[index].isBag;
        // Removing an entry moves later entries down one slot, so ShowBuff redraws all slots
        // before the listener is told.
        selectBuff.RemoveAt(index);
        ShowBuff();
        if (onBuffClick != null)
        {
            onBuffClick(id, isBag);
        }        
    }
    
    //取消选中道具
    void OnPropClick(GameObject btn)
    {
        // A click on an empty slot does nothing. The id and bag flag are saved before the reset so
        // the callback still receives them.
        if (startProp.id != -1)
        {
            int id = startProp.id;
            bool isBag = startProp.isBag;
            startProp.id = -1;
            startProp.isBag = false;
            ShowSelectProp();
            if (onPropClick != null)
            {
                onPropClick(id, isBag);
            }            
        }
    }

    void ShowBuff()
    {
        // Each slot is rebuilt: old icon children are destroyed, and slots beyond the end of
        // selectBuff stay empty.
        for (int i = 0; i < mBuffSprite.Count; i++)
        {
            
            if (i >= selectBuff.Count)//如果该框内不当有已选择镶金，则显示为null
            {
                mBuffSprite[i].sprite2D = null; 
                mBuffSprite[i].cachedTransform.DestroyAllChildren();
                if (effect.Count > 0)
                {
                    effect[i].SetActive(false);
                }
            }
            else
            {
                mBuffSprite[i].sprite2D = null;
                mBuffSprite[i].cachedTransform.DestroyAllChildren();
                
                // A new icon prefab instance is placed under the slot and scaled down to 0.6.
                GameObject gb = ItemConfig.Instance.GetItemIconPrefab(selectBuff[i].id.ToString());
                gb.setParent(mBuffSprite[i].cachedTransform);
                gb.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
                // When effects are assigned, effect[i] flashes for 0.5 seconds through hideEffect.
                // The prop slot in ShowSelectProp uses effect[4].
                if (effect.Count > 0)
                {
                    effect[i].SetActive(true);
                    StartCoroutine(hideEffect(effect[i]));
                }
            }
        }
    }

    private System.Collections.IEnumerator hideEffect(GameObject effGo)
    {
        yield return new WaitForSeconds(.5f);
        effGo.SetActive(false);
    }

    void ShowSelectProp()
    {
        // Both -1 and 0 count as no prop here.
        if (startProp.id == -1 || startProp.id == 0)
        {

            mPropSprite.sprite2D = null;            
            mPropSprite.cachedTransform.DestroyAllChildren();
            if (effect.Count > 0)
            {
                effect[4].SetActive(false);
            }
        }
        else
        {
            mPropSprite.sprite2D = null;            
            mPropSprite.cachedTransform.DestroyAllChildren();
            
            GameObject gb = ItemConfig.Instance.GetItemIconPrefab(startProp.id.ToString());
            gb.setParent(mPropSprite.cachedTransform);
            gb.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
            if (effect.Count > 0)
            {
                effect[4].SetActive(true);
                StartCoroutine(hideEffect(effect[4]));
            }
        }
    }

    /// <summary>
    /// Matches on id only, so the same item cannot be added twice even with a different bag flag.
    /// </summary>
    private bool isExist(int buff)
    {
        for (int i = 0; i < selectBuff.Count; i++)
        {
            if (selectBuff[i].id == buff)
            {
                return true;                
            }
        }

        return false;
    }

    public void ShowSelectItem()
    {
        ShowBuff();
        ShowSelectProp();
    }

    public bool HasBuffSelect(int itemId)
    {
        for (int i = 0; i < selectBuff.Count; i++)
        {
            if (selectBuff[i].id == itemId)
            {
                return true;
            }
        }
        // True when itemId is a selected buff or the current prop.
        return startProp.id == itemId;
    }

    public bool isBagBuff(int itemId)
    {
        // A buff match is checked before the prop; an id that is not selected anywhere reports
        // false.
        for (int i = 0; i < selectBuff.Count; i++)
        {
            if (selectBuff[i].id == itemId)
            {
                return selectBuff[i].isBag;
            }
        }
        if (startProp.id == itemId)
        {
            return startProp.isBag;
        }
        return false;
    }

    public void AddSelectBuff(int buyBuff, bool isBag)
    {
        // A duplicate id is ignored without a redraw.
        if (isExist(buyBuff))
        {
            return;
        }

        SelectBuff buff = new SelectBuff { id = buyBuff, isBag = isBag };
        selectBuff.Add(buff);

        ShowBuff();
    }

    public void RemoveSelectBuff(int buff)
    {
        for (int i = 0; i < selectBuff.Count; i++)
        {
            if (selectBuff[i].id == buff)
            {
                selectBuff.RemoveAt(i);
            }
        }
        ShowBuff();
    }

    public void SetSelectProp(int id, bool isBag)
    {
        // When a real prop is already chosen and the new one comes from the other source (bag or
        // not bag), onPropClick fires for the old one as if it had been deselected. Replacing it
        // with a prop from the same source fires nothing.
        if (startProp.id != -1 && startProp.id != 0)
        {
            if (startProp.isBag != isBag)
            {
                if (onPropClick != null)
                {
                    onPropClick(startProp.id, startProp.isBag);
                }
            }
        }
        
        startProp.id = id;
        // Passing id -1 clears the prop and forces isBag to false, so SelectProp then reads -1.
        startProp.isBag = isBag && id != -1;
        ShowSelectProp();
    }
}
