/*
 * Drives a centering scroll of portrait sprites. On first use it finds the UICenterOnChild and
 * UIGrid among its children, moves the centered child one step left or right, and reports the
 * centered child's sprite name or grid index. Start hooks the centering callbacks, so onStart
 * fires when a child begins centering and onFinished when centering ends. Both delegates must be
 * assigned before any scroll happens.
 */
using UnityEngine;
using System;
using RalbeTia.GameConfig;
using RalbeTia.Models;
using TableConfig;

public class PortraitScrollView : SparkBehaviour {

    private UICenterOnChild	     center;
    private UIGrid               grid;
	
	public EventDelegate onFinished;
	public EventDelegate onStart;

	UICenterOnChild CenterMB{
		get
		{
			if (center == null)
			{
				center = GetComponentInChildren<UICenterOnChild>();
			}
			return center;
		}
	}
	UIGrid GridMB{
		get
		{
			if (grid == null)
			{
				grid = GetComponentInChildren<UIGrid>();
			}
			return grid;
		}
	}
	
	
    public String SelectedName{
        get{
            // This reads the center field directly, so it depends on CenterMB having been read
            // first, as Start does.
            return center.centeredObject.GetComponent<UI2DSprite>().sprite2D.name;
        }
    }
    public int SelectedIndex{
        get{
            return GridMB.GetIndex(center.centeredObject.transform);
        }
    }

    void Start() {
		CenterMB.onFinished += onCenterFinished;
        CenterMB.onCenter += onStartScroll;
    }

    public void scrollLeft() {
        scroll(-1);
    }

    public void scrollRight() {
        scroll(1);
    }

    void scroll(int offset) {
        var currentIndex = GridMB.GetIndex(center.centeredObject.transform);
        var targetIndex = currentIndex + offset;
        // The target is clamped to the grid's ends. For example, at index 0 scrollLeft gives -1,
        // which clamps to 0, so no move happens.
        targetIndex = (int)Mathf.Clamp(targetIndex, 0, grid.GetChildList().Count - 1);

        if (targetIndex != currentIndex) {
            centerOn(targetIndex);
        }
    }

    public void centerOn(int index) {
        CenterMB.CenterOn(GridMB.GetChild(index));
    }

	void onCenterFinished(){
		onFinished.Execute();
	}

	void onStartScroll(GameObject obj) {
		onStart.Execute ();
	}


    public void hideLock(int index) {
        GridMB.GetChild(index).Find("Lock").gameObject.SetActive(false);
    }
}
