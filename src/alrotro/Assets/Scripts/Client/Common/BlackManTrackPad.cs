/*
 * Shows an arrow marker at the screen edge while the tracked transform is off screen to the left
 * or right, and hides it by scaling to zero while it is on screen. Each LateUpdate projects the
 * target to screen space and picks a side once per off-screen stretch.
 */
using UnityEngine;

//大黑牛教官追踪脚本
public class BlackManTrackPad : SparkBehaviour {
    [HideInInspector]
    public Transform blackMan;
    float screenWidth;
    float screenHeight;   
    /// <summary>
    /// Index 0 is the left-edge anchor and index 1 the right-edge anchor.
    /// </summary>
    public Transform[] holder;
    public Transform m_Arrow;
    private Transform m_pos;
    private bool isChange = true;
	void Start () {
        screenWidth = Screen.width;
        screenHeight = Screen.height;
	}
	
	void LateUpdate () {
        if (blackMan == null)
        {
            return;
        }
            m_pos = Player.Instance.transform;
            Vector3 p = Camera.main.WorldToScreenPoint(blackMan.position);
            // Only x is tested, so a target above or below the screen still counts as visible.
            bool guide = p.x < 0 || p.x > screenWidth;

            if (!guide)
            {
                this.gameObject.transform.localScale = Vector3.zero;
                isChange = true;
            }
            else
            {
                // isChange is true only after the target was last seen on screen, so reparenting
                // and arrow rotation happen on the first off-screen frame only.
                if (isChange)
                {
                    this.gameObject.transform.localScale = Vector3.one;
                    if (p.x < 0)
                    {
                        SparkExtensions.setParent(this.gameObject, holder[0], 1f);
                        m_Arrow.eulerAngles = new Vector3(0, 0, 0);
                        isChange = true;
                    }
                    else if (p.x > screenWidth)
                    {
                        SparkExtensions.setParent(this.gameObject, holder[1], 1f);
                        m_Arrow.eulerAngles = new Vector3(0, 0, 180f);
                        isChange = false;
                    }
                    isChange = false;
                }
            }
	}
}
