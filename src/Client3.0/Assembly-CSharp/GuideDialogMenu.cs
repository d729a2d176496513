/*
 * Runs one step of a tutorial overlay. InitMenu, run as a coroutine, waits for the target menus to
 * exist, frames a widget with a four-piece mask and an arrow, puts a finger on a named button,
 * shows a dialog at a numbered anchor, and sets the game time scale. Update keeps the finger and
 * its collider frame on that button while it moves. A click on the "collider" object sets
 * isFinish, which IsEventFinished reports to whatever waits on the step. isFinish, enableClick and
 * isErrorCheck are reset at the start of every InitMenu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spark;

public class GuideDialogMenu : URMenuBase,IWaitEvent
{

    /// <summary>
    /// Names the int values SetHole receives: 0 sizes the circular hole and 1 the rectangular one.
    /// </summary>
    public enum MaskType:int
    {
        Circle=0,
        Rect=1,
    }
    //window
    public UILabel mDialogText;
    public Transform mDialogContainer;
    public Transform mClickContinue;
    //mask
    public UI2DSprite mMaskUp;
    public UI2DSprite mMaskDown;
    public UI2DSprite mMaskLeft;
    public UI2DSprite mMaskRight;
    public UI2DSprite mMaskHole;
    public UI2DSprite mMaskCircleHole;
    /// <summary>
    /// Collider frame that SetMaskPos places around the finger's button with type 1; it is enabled
    /// only for forced guides that have a finger.
    /// </summary>
    public BoxCollider m_ColliderLeft;
    public BoxCollider m_ColliderRight;
    public BoxCollider m_ColliderUp;
    public BoxCollider m_ColliderDown;
    public Transform mArrow;
    /// <summary>
    /// Enabled at the end of InitMenu only when the step has no finger.
    /// </summary>
    public BoxCollider m_ColliderHolder;
    //finger
    public Transform mFinger;
    public Transform mDialogPos;
    /// <summary>
    /// Read by IsEventFinished; once set, OnClick ignores every further click.
    /// </summary>
    private bool isFinish;
    /// <summary>
    /// Set only when the autoDestroyTime timer runs out; lets a "collider" click finish the step.
    /// </summary>
    private bool enableClick;
    /// <summary>
    /// Set 3 seconds after a forced finger step starts; enables the fallback finish in OnClick.
    /// </summary>
    private bool isErrorCheck=false;
    /// <summary>
    /// Copied from commData.guideId on every InitMenu.
    /// </summary>
    public int guideingId
    {
        get;
        set;
    }
    public override void onStart()
    {
        mDialogContainer.gameObject.SetActive(false);
    }
    /// <summary>
    /// Button found by ShowFinger; while it is non-null, Update moves the finger onto it each
    /// frame.
    /// </summary>
    Transform guidePos;
    public MenuBase guideMenu;
    void EnableErrorCheck()
    {
        isErrorCheck = true;
    }
    void EnableCollider(bool enable)
    {
        m_ColliderLeft.enabled = enable;
        m_ColliderRight.enabled = enable;
        m_ColliderUp.enabled = enable;
        m_ColliderDown.enabled = enable;
    }
    void EnableMask(bool enable)
    {
        mMaskLeft.enabled = enable;
        mMaskRight.enabled = enable;
        mMaskDown.enabled = enable;
        mMaskUp.enabled = enable;
    }
    public void ResetGuideMenu()
    {       
        SetMaskActive(false);
        mArrow.gameObject.SetActive(false);
        mFinger.gameObject.SetActive(false);
        mDialogContainer.gameObject.SetActive(false);
    }
    /// <summary>
    /// The steps run in order: mask, finger, dialog, time scale, then the click timer. Each yield
    /// waits for its target menu, so a later part appears only after the earlier target exists.
    /// </summary>
    public IEnumerator InitMenu(DialogData dialogData, MaskData maskData, FingerData fingerData,GuideCommData commData)
    {
        isErrorCheck = false;
        isFinish=false;
        mClickContinue.gameObject.SetActive(false);
        guideingId = commData.guideId;
        EnableCollider(false);
        m_ColliderHolder.enabled = false;
        enableClick = false;
        if (maskData != null)
        {
            SetMaskActive(false);
            mArrow.gameObject.SetActive(false);
            yield return StartCoroutine(ShowMask(maskData.menuName,maskData.widgetName,maskData.maskType,maskData.arrowPos));
            // Not yielded, so the mask and arrow stay hidden for maskData.delayTime real seconds
            // while the finger and dialog steps go on.
            StartCoroutine(delayShowMask(maskData));
        }
        else
        {
            SetMaskActive(false);
            mArrow.gameObject.SetActive(false);
        }
        if (fingerData != null)
        {
            mFinger.gameObject.SetActive(false);
            yield return StartCoroutine(ShowFinger(fingerData.menuName, fingerData.btnName, fingerData.pos));
            if (commData.isForceGuide)
            {
                EnableCollider(true);
                // After 3 seconds a "collider" click may finish the step without enableClick,
                // provided no menu and no button were found.
                Invoke("EnableErrorCheck",3f);
            }
        }
        else
        {
            mFinger.gameObject.SetActive(false);
        }
        if (dialogData != null)
        {
            yield return new WaitForSeconds(0.5f);
            mDialogContainer.gameObject.SetActive(true);
            ShowDialog(dialogData);
        }
        else
        {
            mDialogContainer.gameObject.SetActive(false);
        }
        // Applied after the dialog wait, so a paused step pauses the game only once its dialog is
        // showing.
        if (commData.isPauseGame)
        {
            Time.timeScale = 0f;
        }
        else
        {
            Time.timeScale = 1f;
        }
        if (fingerData == null)
        {
            m_ColliderHolder.enabled = true;
        }
        // Zero means no timer; otherwise, after that many real seconds, the continue hint shows
        // and clicks finish the step.
        if (commData.autoDestroyTime != 0)
        {
            StartCoroutine( waitForEnableClick(commData.autoDestroyTime));
        }
    }
    void SetMaskActive(bool enable)
    {
        mMaskUp.enabled = enable;
        mMaskDown.enabled = enable;
        mMaskLeft.enabled = enable;
        mMaskRight.enabled = enable;
        mMaskHole.cachedGameObject.SetActive(enable);
    }
    /// <summary>
    /// Waits in real seconds, so the timer still runs when InitMenu has set timeScale to 0.
    /// </summary>
    IEnumerator waitForEnableClick(float delayTime)
    {
        yield return StartCoroutine(this.WaitForRealSeconds(delayTime));
        EnableClick();
    }
    void EnableClick()
    {
        mClickContinue.gameObject.SetActive(true);
        enableClick = true;
    }
    void GuideFinish()
    {
        isFinish = true;
    }
    #region IWaitEvent interface
    public bool IsEventFinished(object evt)
    {
        return isFinish;
    }
    #endregion
    /// <summary>
    /// Waits one frame, then polls every frame until the menu is found through UIManager or, for
    /// three menu names, FindObjectOfType. It looks for the button by name among all UIButtons,
    /// inactive ones included, and falls back to a Transform.Find path under the menu. A pos of 0
    /// shows the finger as is; any other value mirrors it horizontally.
    /// </summary>
    IEnumerator ShowFinger(string menuName,string btnName,int pos)
    {
        yield return null;
        guideMenu = UIManager.Instance.getMenu(menuName);
        while (guideMenu == null)
        {
            guideMenu = FindChildMenu(menuName);
            if (guideMenu == null)
            {
                guideMenu = UIManager.Instance.getMenu(menuName);
            }
            yield return null;
        }
        UIButton[] btns = guideMenu.GetComponentsInChildren<UIButton>(true);
        bool isFind = false;
        for (int i = 0; i < btns.Length;i++)
        {
            if (btns[i].name == btnName)
            {
                guidePos = btns[i].transform;
                mFinger.position = guidePos.position;
                isFind = true;
                break;
            }
        }
        if (!isFind)
        {
            guidePos = guideMenu.cachedTransform.Find(btnName);
            if (guidePos != null)
            {
                mFinger.position = guidePos.position;
            }
        }
        mFinger.gameObject.SetActive(true);
        if (pos == 0)
        {
            mFinger.localScale = Vector3.one;
        }
        else
        {
            mFinger.localScale = new Vector3(-1, 1, 1);
        }

        if (guidePos != null)
        {
            SetFIngerHole();
        }
    }
    /// <summary>
    /// Places the collider frame (SetMaskPos type 1) around guidePos. The size comes from its
    /// UIWidget if present, otherwise from its BoxCollider; with neither, it only logs.
    /// </summary>
    void SetFIngerHole()
    {
        BoxCollider col = null;
        UIWidget widget = guidePos.GetComponent<UIWidget>();
        if (widget == null)
        {
            col = guidePos.GetComponent<BoxCollider>();
        }
        if (widget != null)
        {
            SetMaskPos(widget.cachedTransform, widget.width, widget.height,1);
        }
        else if(col!=null)
        {
            SetMaskPos(col.transform, col.size.x, col.size.y,1);
        }
        else
        {
            SparkLog.LogError("Error: guidePos" + guidePos.name);
        }
    }
    /// <summary>
    /// Fallback lookup for three menus that UIManager.getMenu may not return; any other name yields
    /// null.
    /// </summary>
    MenuBase FindChildMenu(string menuName)
    {
        switch (menuName)
        {
            case "LevelMap":
                return FindObjectOfType<LevelMap>();
            case "UIShowMapInfo":
                return FindObjectOfType<UIShowMapInfo>();
            case "UIShowStarBox":
                return FindObjectOfType<UIShowStarBox>();
        }
        return null;
    }
    void Update()
    {
        if (guidePos != null)
        {
            mFinger.position = guidePos.position;
            // Re-fits the collider frame only on frames 3, 6, 9 and so on, while the finger
            // follows every frame.
            if (Time.frameCount % 3 == 0)
            {
                SetFIngerHole();
            }
        }
    }
    public override void OnClick(GameObject btn)
    {
        if (isFinish)
        {
            return;
        }
        switch (btn.name)
        {
            // The only button name handled; clicks on anything else are ignored.
            case "collider":
                if (enableClick)
                {
                    GuideFinish();
                }
                else if (guideMenu == null&&guidePos==null&&isErrorCheck)
                {
                    GuideFinish();
                }
                break;
        }
    }
    IEnumerator delayShowMask(MaskData maskData)
    {
        float delayTime = maskData.delayTime;
        if (delayTime > 0f)
        {
            yield return StartCoroutine(this.WaitForRealSeconds(delayTime));
        }
        SetMaskActive(true);
        mArrow.gameObject.SetActive(true);
    }
    /// <summary>
    /// Polls UIManager every frame until the menu exists, then frames the named widget with SetHole
    /// and places the arrow. The arrow is turned 90*arrowPos degrees about z and set half the
    /// widget's size plus 20 units out from its centre. For example, arrowPos 1 on a 100-wide
    /// widget turns it 90 degrees and places it 70 units left of the centre. Values outside 0..3
    /// turn the arrow but leave its position unchanged.
    /// </summary>
    IEnumerator ShowMask(string menuName,string widgetName,int type,int arrowPos)
    {
        MenuBase menu = UIManager.Instance.getMenu(menuName);
        while (menu == null)
        {
            menu = UIManager.Instance.getMenu(menuName);
            yield return null;
        }
        UIWidget widget = menu.cachedGameObject.FindChild(widgetName).GetComponent<UIWidget>();
        SetHole(widget.cachedTransform,widget.width,widget.height,type);
        //arrow
        Vector3 inversePos = cachedTransform.InverseTransformPoint(widget.cachedTransform.position);
        Quaternion quaternion=new Quaternion();
        quaternion.eulerAngles = Vector3.forward * 90 * arrowPos;
        mArrow.localRotation = quaternion;
        int offset = 20;
        switch(arrowPos)
        {
            case 0:
                mArrow.localPosition = inversePos + 0.5f * Vector3.up * widget.height+offset*Vector3.up;
                break;
            case 1:
                mArrow.localPosition = inversePos + 0.5f * Vector3.left * widget.width+offset*Vector3.left;
                break;
            case 2:
                mArrow.localPosition = inversePos + 0.5f * Vector3.down * widget.height+offset*Vector3.down;
                break;
            case 3:
                mArrow.localPosition = inversePos + 0.5f * Vector3.right * widget.width+offset*Vector3.right;
                break;
        }
    }
    void SetRectHole(Transform trans,float width,float height)
    {

    }
    /// <summary>
    /// Type 0 moves the visible mask sprites, any other type the collider frame. Left and right
    /// pieces get x at the hole's left and right edges and keep their y. Top and bottom get x at
    /// the left edge, y at the upper and lower edges, and the hole's width. Example: a target at
    /// local (100,50), 80x40, gives left x=60, right x=140, top at (60,70) and bottom at (60,30),
    /// both 80 wide.
    /// </summary>
    void SetMaskPos(Transform trans, float width, float height,int type)
    {
        UIWidget maskInmenuLeft;
        UIWidget maskInmenuRight;
        UIWidget maskInmenuUp;
        UIWidget maskInmenuDown;
        if(type==0)
        {
            maskInmenuLeft = mMaskLeft;
            maskInmenuRight = mMaskRight;
            maskInmenuUp = mMaskUp;
            maskInmenuDown = mMaskDown;
        }
        else
        {
            maskInmenuLeft = m_ColliderLeft.GetComponent<UIWidget>();
            maskInmenuRight=m_ColliderRight.GetComponent<UIWidget>();
            maskInmenuUp=m_ColliderUp.GetComponent<UIWidget>();
            maskInmenuDown=m_ColliderDown.GetComponent<UIWidget>();
        }
        Vector3 pos = cachedTransform.InverseTransformPoint(trans.position);
        Vector3 leftPos = maskInmenuLeft.cachedTransform.localPosition;
        //left 
        leftPos.x = pos.x - width / 2f;
        maskInmenuLeft.cachedTransform.localPosition = leftPos;
        maskInmenuLeft.MarkAsChanged();
        //right
        leftPos = maskInmenuRight.cachedTransform.localPosition;
        leftPos.x = pos.x + width / 2f;
        maskInmenuRight.cachedTransform.localPosition = leftPos;
        maskInmenuRight.MarkAsChanged();
        //up
        leftPos = maskInmenuUp.cachedTransform.localPosition;
        leftPos.y = pos.y + height / 2f;
        leftPos.x = pos.x-width/2f;
        maskInmenuUp.width = (int)width;
        maskInmenuUp.cachedTransform.localPosition = leftPos;
        maskInmenuUp.MarkAsChanged();
        //down
        leftPos = maskInmenuDown.cachedTransform.localPosition;
        leftPos.y = pos.y - height / 2f;
        leftPos.x = pos.x - width / 2f;
        maskInmenuDown.width = (int)width;
        maskInmenuDown.cachedTransform.localPosition = leftPos;
        maskInmenuDown.MarkAsChanged();
    }
    

    /// <summary>
    /// Always moves the visible mask frame, then sizes the hole. Type 1 sizes the rectangle to the
    /// widget. Type 0 makes the circle square with side max(width,height), so an 80x40 widget gets
    /// an 80x80 circle.
    /// </summary>
    void SetHole(Transform trans, float width, float height, int type)
    {
        SetMaskPos(trans, width, height,0);
        Vector3 pos = cachedTransform.InverseTransformPoint(trans.position);
        if (type == 1)
        {
            mMaskHole.width = (int)width;
            mMaskHole.height = (int)height;
            mMaskHole.cachedTransform.localPosition = pos;
        }
        if (type == 0)
        {
            int radius=(int)Mathf.Max(width,height);
            mMaskCircleHole.width = radius;
            mMaskCircleHole.height = radius;
            mMaskCircleHole.cachedTransform.localPosition = pos;
        }

    }

    /// <summary>
    /// data.clickContiune shows or hides the whole continue block, separately from the hint that
    /// EnableClick turns on.
    /// </summary>
    void ShowDialog(DialogData data)
    {
        AdjustDialogPos(data.postion,data.alignment);
        mDialogText.text = data.dialogContent;
        mClickContinue.parent.gameObject.SetActive(data.clickContiune);
    }
    /// <summary>
    /// Looks for the mDialogPos child whose name is pos in decimal, so pos 2 matches a child named
    /// "2"; when none matches, t is the last child looked at. The dialog is reparented there and
    /// mirrored when alignment is not 0. The anchor then grows from 0.2 height to full over 0.3
    /// seconds.
    /// </summary>
    void AdjustDialogPos(int pos,int alignment)
    {
        string posName = pos.ToString();
        Transform t=null;
        for(int i=0;i<mDialogPos.childCount;i++)
        {
            t=mDialogPos.GetChild(i);
            if (t.name==posName)
            {
                break;
            }
        }
        if (t!=null)
        {
            mDialogContainer.gameObject.setParent(t, 1f);
            if (alignment == 0)
            {
                mDialogContainer.localScale = Vector3.one;
                mDialogText.transform.localScale = Vector3.one;
                mClickContinue.localScale = Vector3.one;
            }
            else
            {
                mDialogContainer.localScale =new Vector3(-1,1,1);
                mDialogText.transform.localScale = new Vector3(-1, 1, 1);
                mClickContinue.localScale = new Vector3(-1, 1, 1);
            }
        }
        t.localScale = new Vector3(1f, 0.2f, 1f);
        TweenScale.Begin(t.gameObject, 0.3f, Vector3.one);
    }
}
