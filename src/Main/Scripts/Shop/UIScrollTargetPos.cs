/*
 * Springs a scroll view so that a given line index comes into view. ScrollerTargetPos finds the
 * scroll view and grid if unset. It counts lines (items, or items / maxPerLine rounded down) and
 * picks the cell size along the movement axis. The offset is zero near the start, clamped near the
 * end and index times cell size in between. Direction then springs the view to Target's local
 * position shifted by that offset.
 */
using UnityEngine;
using Spark;

public class UIScrollTargetPos : SparkBehaviour
{
    public GameObject Target;
    public int MaxDisCount;
    private UIScrollView sv;
    private int hasObjectCount;
    private float tempDirectionValue;
    public UIGrid uigrid;

    public void ScrollerTargetPos(int _index)
    {
        if (sv == null)
        {
            sv = cachedTransform.GetComponent<UIScrollView>();
        }
        if (uigrid == null)
        {
            uigrid = cachedTransform.GetChild(0).GetComponent<UIGrid>();
        }

        hasObjectCount = uigrid.GetChildList().Count;
        int maxCount = 0;
        
        if (uigrid.maxPerLine == 0)
        {
            maxCount = hasObjectCount;
        }
        else
        {
             maxCount = hasObjectCount/uigrid.maxPerLine;
        }
          
        if (sv.movement == UIScrollView.Movement.Horizontal)
        {
            tempDirectionValue = uigrid.cellWidth;
        }
        else if (sv.movement == UIScrollView.Movement.Vertical)
        {
            tempDirectionValue = uigrid.cellHeight;
        }
        else
        {
            // For other movement types the cell size keeps its previous value, which starts at 0,
            // and Direction does nothing.
            Debug.LogError("请检查uiscrollview的拖动方向是否正确");
        }

        // Example with 10 lines, MaxDisCount 4 and cell 100: index 2 gives offset 0, index 7 (at
        // least 6) gives 600, and index 5 gives 500.
        if (_index <= MaxDisCount - 1)
        {
            int tempVlaueIndex = 0;
            Direction(tempVlaueIndex);
        }
        else if (_index >= maxCount - MaxDisCount)
        {
            // The cell size is truncated to an integer before multiplying.
            int tempVlaueIndex = (maxCount - MaxDisCount)*(int)tempDirectionValue;
            Direction(tempVlaueIndex);
        }
        else if(_index > MaxDisCount-1 && _index < maxCount - MaxDisCount)
        {
            int tempVlaueIndex = _index * (int)tempDirectionValue;
            Direction(tempVlaueIndex);
        }
    }

    void Direction( int index)
    {
        if (sv.movement == UIScrollView.Movement.Horizontal)
        {
            // The passed value is a position offset. For horizontal movement it is subtracted from
            // x; for vertical movement it is added to y.
            Vector3 moveto = new Vector3(Target.transform.localPosition.x - index, Target.transform.localPosition.y, Target.transform.localPosition.z);
            // Springs with strength 20.
            SpringPanel.Begin(sv.gameObject, moveto, 20);
        }
        else if (sv.movement == UIScrollView.Movement.Vertical)
        {
            Vector3 moveto = new Vector3(Target.transform.localPosition.x, Target.transform.localPosition.y + index, Target.transform.localPosition.z);
            SpringPanel.Begin(sv.gameObject, moveto, 20);
        }
    }
}
