/*
 * Hides a chosen sub-object, found by targetPath, in each grid child while that child lies outside
 * the first maxDisCount cells of the scroll view. Start hooks the parent UIScrollView so a
 * per-frame check runs from drag start until the view stops moving. delaySet first waits until the
 * grid has children. It then caches one target per child, null where the path is missing, so
 * targetList indices match grid child indices.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spark;

public class UIScrollViewToHideItem : SparkBehaviour
{
    /// <summary>
    /// Divisor of the cell size: items may reach half a cell past each edge before hiding.
    /// </summary>
    private const int hidePer = 2;
    public int maxDisCount;
    public GameObject target;
    public string targetPath;
    private UIScrollView sv;
    private UIGrid grid;
    private int allChildCount;
    private List<GameObject> targetList = new List<GameObject>();

    void Start()
    {
        sv = GetComponentInParent<UIScrollView>();
        grid = transform.GetComponent<UIGrid>();
        sv.onDragStarted += StartCheck;
        sv.onStoppedMoving += EndCheck;
        StartCoroutine(delaySet());
    }


    private IEnumerator delaySet()
    {
        allChildCount = grid.transform.childCount;
        // Waits frame by frame until children exist; the count is fixed at the first nonzero
        // value.
        while (allChildCount == 0)
        {
            allChildCount = grid.transform.childCount;
            yield return null;
        }
        for (int i = 0; i < allChildCount; i++)
        {
            if (grid.GetChild(i).FindChild(targetPath) == null)
            {
                targetList.Add(null);
            }
            else
            {
                targetList.Add(grid.GetChild(i).FindChild(targetPath).gameObject);
            }
        }
        startRunOnce();
    }

    void startRunOnce()
    {
        for (int i = 0; i < allChildCount; i++ )
        {
            // Initial pass for single-line grids only: every target at index maxDisCount or beyond
            // starts hidden.
            if (grid.maxPerLine == 0 && i >= maxDisCount && targetList[i] != null)
            {
                targetList[i].SetActive(false);
            }
        }
    }

    void StartCheck()
    {
        // Started by name so EndCheck can stop it with StopCoroutine by name.
        StartCoroutine("CheckItNeedHide");
    }

    void EndCheck()
    {
        StopCoroutine("CheckItNeedHide");
    }

    IEnumerator CheckItNeedHide()
    {
        bool isHorizontal = sv.movement == UIScrollView.Movement.Horizontal ? true : false;
        // Custom and unrestricted movement have no single axis, so the check ends at once.
        if (sv.movement == UIScrollView.Movement.Custom || sv.movement == UIScrollView.Movement.Unrestricted)
        {
            yield break;
        }
        float distance = isHorizontal ? grid.cellWidth : grid.cellHeight;
        while (true)
        {
            for (int i = 0; i < targetList.Count; i++)
            {
                float _itemPos = isHorizontal ? grid.GetChild(i).transform.localPosition.x : grid.GetChild(i).transform.localPosition.y;
                float val = isHorizontal ? sv.transform.localPosition.x : sv.transform.localPosition.y;
                if (grid.maxPerLine == 0)
                {
                    if (isHorizontal)
                    {
                        if (targetList[i] != null)
                        {
                            // A target shows while its item's position plus the scroll offset lies
                            // in (-cell/2, maxDisCount*cell - cell/2). With cellWidth 100 and
                            // maxDisCount 3 that is (-50, 250).
                            targetList[i].SetActive((_itemPos + val) > -(distance / hidePer) && (_itemPos + val) < ((maxDisCount * distance) - (distance / hidePer)));
                        }
                    }
                    else
                    {
                        if (targetList[i] != null)
                        {
                            // Vertical positions run downward, so the window is
                            // (-(maxDisCount*cell + cell/2), cell/2). For cellHeight 100 and
                            // maxDisCount 3 that is (-350, 50).
                            targetList[i].SetActive((_itemPos + val) < (distance / hidePer) && (_itemPos + val) > -((maxDisCount * distance) + (distance / hidePer)));
                        }
                    }
                }
                else
                {
                    // Multi-line grids are handled only for vertical scrolling.
                    if (isHorizontal)
                        continue;
                    if (targetList[i] != null)
                    {
                        // Visible rows are maxDisCount / maxPerLine with integer division.
                        // maxDisCount 6, maxPerLine 3 and cellHeight 100 give the window (-200,
                        // 0).
                        targetList[i].SetActive((_itemPos + val) < 0 && (_itemPos + val) > -((maxDisCount /grid.maxPerLine)  * distance));
                    }
                }
            }
            yield return null;
        }
    }
}
