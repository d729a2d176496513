/*
 * Lays out a flat list of items across a UIGrid whose children are groups of GroupNum slots, and
 * pages through those groups with a PortraitScrollView. InitItemList must run first. It fills
 * slots through UpdateOneItem, destroys surplus groups and hides the empty slots of the last
 * group, then attaches the scroll view and wires every button. Item index i maps to group i /
 * GroupNum and slot i % GroupNum, so with GroupNum 4, item 9 sits in group 2, slot 1. selectIndex
 * tracks the selected item so ItemSelected can clear it before marking another.
 */
using UnityEngine;
using System.Collections.Generic;
using Spark;

public class UIGroupScrollView : SparkBehaviour
{
    /// <summary>
    /// Number of slots per group; all index arithmetic below divides by it and takes remainders by
    /// it.
    /// </summary>
    public int GroupNum = 4;
    private PortraitScrollView portraitScrollView;
    public UIGrid  grid;
    public  EventDelegate onFinished;
    public  EventDelegate onStart;
    public delegate void OnItemClick(int itemIndex);
    public OnItemClick onItemClick;
    [HideInInspector]
    public int clickedIndex;
    private int selectIndex;
    public void InitItemList(List<scrollItemData> items)
    {
        for (int i = 0; i < items.Count; i++)
        {
            UpdateOneItem(items[i] , i);
        }
        DeleteUnUseGroupItem(items.Count);
        HideUnInitItem(items.Count);
        Start();
    }

    void DeleteUnUseGroupItem(int itemCount)
    {
        // Ceiling of itemCount / GroupNum: 8 items with GroupNum 4 give 2 groups and 9 items give
        // 3. 0 items still gives 1, because -1 / 4 rounds toward zero.
        int maxGroupCount = (itemCount - 1) / GroupNum + 1;
        List<Transform> childs = new List<Transform>();
        for (int i = maxGroupCount; i < grid.GetChildList().Count; i++)
        {
            childs.Add(grid.GetChild(i));
        }
 
        for (int i = 0; i < childs.Count; i++)
        {
            Destroy(childs[i].gameObject);
        }
        // Makes the grid re-lay out its remaining groups.
        grid.repositionNow = true;
    }

    void HideUnInitItem(int itemCount)
    {
        int lastItemIndex = itemCount - 1;
        Transform lastGroup = grid.GetChild(lastItemIndex / GroupNum);
        // Slot of the last item inside its group; every slot after it is hidden. With 6 items and
        // GroupNum 4 the last group is 1 and the last slot is 1, so slots 2 and 3 go inactive.
        int lastIndex = lastItemIndex % GroupNum;
        for (int i = lastIndex + 1; i < GroupNum; i++)
        {
            lastGroup.GetChild(i).gameObject.SetActive(false);
        }
    }

    void Start()
    {        
        portraitScrollView = GetComponent<PortraitScrollView>();
        // The component is added only on the first call, so later InitItemList calls neither add a
        // second scroll view nor register the button listeners again.
        if (portraitScrollView == null)
        {
            portraitScrollView = cachedGameObject.AddComponent<PortraitScrollView>();
            portraitScrollView.onStart = onStart;
            portraitScrollView.onFinished = onFinished;
            InitItemBtn();
        }
    }

    private void InitItemBtn()
    {
        UIButton[] btns = grid.GetComponentsInChildren<UIButton>();
        foreach (var btn in btns)
        {
            UIEventListener listener = UIEventListener.Get(btn.gameObject);
            listener.onClick = OnClick;
        }
    }

    private void OnClick(GameObject btn)
    {
        // The clicked button is looked up among the children of the group the scroll view
        // currently centers. If it is not a direct child, index stays -1.
        Transform group = grid.GetChild(portraitScrollView.SelectedIndex);
        int index = -1;
        for (int i = 0; i < group.childCount; i++)
        {
            if (group.GetChild(i).gameObject.Equals(btn))
            {
                index = i;
                break;
            }
        }
        // Converts group and slot back to a flat index, e.g. group 2, slot 1 with GroupNum 4 gives
        // 9.
        clickedIndex = portraitScrollView.SelectedIndex * GroupNum + index;
        if (onItemClick != null)
        {
            onItemClick(clickedIndex);
        }
    }

    public void ItemSelected(int itemIndex)
    {
        // Redraws the previously selected item as unselected, keeping its unlock state and passing
        // no sprite. The same data object is then reused to mark the new item.
        var item = grid.GetChild(selectIndex / GroupNum).GetChild(selectIndex % GroupNum).GetComponent<ScrollItem>();
        scrollItemData data = new scrollItemData(null, item.IsItemUnlock, false);
        UpdateOneItem(data, selectIndex);


        var newItem = grid.GetChild(itemIndex / GroupNum).GetChild(itemIndex % GroupNum).GetComponent<ScrollItem>();
        data.unlock = newItem.IsItemUnlock;
        data.selected = true;
        UpdateOneItem(data, itemIndex);
        selectIndex = itemIndex;
    }

    public void UpdateOneItem(scrollItemData itemData, int itemIndex)
    {
        var item = grid.GetChild(itemIndex / GroupNum).GetChild(itemIndex % GroupNum).GetComponent<ScrollItem>();
        if (item == null)
        {
            SparkLog.Log("no script named ScrollItem on grid child!");
            return;
        }

        item.InitItem(itemData.sprite, itemData.unlock, itemData.selected);
        // Keeps selectIndex on the last item drawn as selected, so a selected entry passed to
        // InitItemList is what ItemSelected clears next.
        if (itemData.selected)
            selectIndex = itemIndex;
    }

    public void ScrollToItem(int itemIndex)
    {
        clickedIndex = itemIndex;
        int groupIndex = itemIndex / GroupNum;
        int childIndex = itemIndex % GroupNum;
        // Needs portraitScrollView from Start; the group is centered before the item's own click
        // handling runs.
        portraitScrollView.centerOn(groupIndex);
        var item = grid.GetChild(groupIndex).GetChild(childIndex).GetComponent<ScrollItem>();
        if (item == null)
        {
            SparkLog.Log("no script named ScrollItem on grid child!");
            return;
        }

        item.ItemClicked();
    }

    #region 给嵌套的按钮调用用的

    public void scrollLeft()
    {
        portraitScrollView.scrollLeft();
    }
    
    public void scrollRight()
    {
        portraitScrollView.scrollRight();
    }

    public void onStartScroll()
    {
        onStart.Execute();
    }

    public void onFinishScroll()
    {
        onFinished.Execute();
    }

    #endregion

    public class scrollItemData
    {
        public Sprite sprite;
        public bool unlock;
        public bool selected;
        public scrollItemData(Sprite _sprite, bool _unlock, bool _selected)
        {
            sprite = _sprite;
            unlock = _unlock;   
            selected = _selected;
        }
    }
}
