/*
 * Shows one tutorial step: a padded four-piece mask and rectangle around a named widget, an arrow,
 * a finger over the button to press, and a dialog at one of the anchors. A story dialog may play
 * before the step. Progress goes through GuideManager2, where triggerNextGuide marks currentGuide
 * complete and triggers nextGuide. The next guide comes from a background tap once the text has
 * finished typing, from clickTargetWidget for finger steps, or from a story's end. hasFinger
 * chooses the path: with a finger, background taps do nothing.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// 新手引导流程界面，通过屏蔽UI内指定区域，指定区域弹出提升窗口的形式进行N步引导以进行主流程教学
/// </summary>
public class GuideDialogMenu2 : SparkBehaviour
{

    public UI2DSprite maskLeft;
    public UI2DSprite maskRight;
    public UI2DSprite maskTop;
    public UI2DSprite maskBottom;
    public UI2DSprite maskRect;
    public UI2DSprite maskHole;
    public UI2DSprite maskBg;
    public Transform dialog;
    public Transform finger;
    public Transform masks;
    public Transform arrow;
    public Transform clickContinue;
    public UILabel dialogText;
    public Transform[] dialogPos;
    public GameObject bgCollider;
    /// <summary>
    /// the widget where finger points to the attention locule
    /// </summary>
    public UIWidget targetWidget;
    /// <summary>
    /// 手指碰撞体
    /// </summary>
    public UIWidget fingerBtn;
    /// <summary>
    /// Becomes true when typing finishes in a step without a finger, and false again on each
    /// initMenu that shows a dialog.
    /// </summary>
    private bool shouldBGColliderClickable = false;
    private bool hasFinger = false;
    /// <summary>
    /// 下一个引导的ID
    /// </summary>
    public int nextGuide;
    public int currentGuide;
    /// <summary>
    /// Keeps a story from replaying when initMenu runs again with the same storyId.
    /// </summary>
    private int lastTriggeredStoryId = 0;

    /// <summary>
    /// Background taps count only without a finger. The first tap finishes the typewriter text, and
    /// a tap after typing is over advances to the next guide.
    /// </summary>
    public void Awake()
    {
        UIEventListener.Get(bgCollider.gameObject).onClick += delegate(GameObject btn)
        {
            if (!hasFinger)
            {
                if (shouldBGColliderClickable)
                {
                    triggerNextGuide();
                }
                else
                {
                    dialogText.GetComponent<TypewriterEffect>().Finish();
                }
            }
        };
    }

    /// <summary>
    /// Any exception while building the step, such as a missing widget in ShowMask or a bad dialog
    /// anchor, hides the whole overlay. With block set, the finger's button is also masked, and the
    /// full background mask shows only when a dialog is blocking with no mask data.
    /// </summary>
    public void initMenu(FingerData fingerData, MaskData maskData, DialogData dialogData, int storyId, bool block, 
        int currentGuideId = -1, int nextGuideId = -1)
    {
        currentGuide = currentGuideId;
        nextGuide = nextGuideId;
        try
        {
            if (maskData != null)
            {
                ShowMask(maskData.menuName, maskData.widgetName,true);
                ShowArrow(maskData.menuName, maskData.widgetName, maskData.arrowPos);
            }
            else
            {
                setMaskActive(false);
                arrow.gameObject.SetActive(false);
            }
            if (fingerData != null)
            {
                ShowFinger(fingerData);
                if(block)
                {
                    ShowMask(fingerData.menuName, fingerData.btnName, block);
                }
                hasFinger = true;
            }
            else
            {
                finger.gameObject.SetActive(false);
                hasFinger = false;
            }
            if (dialogData != null)
            {
                ShowDialog(dialogData);
                bgCollider.SetActive(true);
                if (block && maskData == null)
                    maskBg.gameObject.SetActive(true);
                else
                    maskBg.gameObject.SetActive(false);
                shouldBGColliderClickable = false;
            }
            else
            {
                maskBg.gameObject.SetActive(false);
                dialog.gameObject.SetActive(false);
            }

            // A new positive storyId hides the overlay and plays the story on GuideManager2's
            // coroutine runner. Afterwards guides are re-enabled, and the flow either re-checks
            // unfinished guides (this step has a finger or dialog) or goes straight to the next
            // guide.
            if (storyId > 0 && lastTriggeredStoryId != storyId)
            {
                lastTriggeredStoryId = storyId;
                hide();
                if (hasFinger || dialogData != null) {
                    SparkSingleton<GuideManager2>.Instance.StartCoroutine(SparkSingleton<StoryManager>.Instance.ShowStoryDialog(storyId,()=>{
                    SparkSingleton<GuideManager2>.Instance.GuideEnabled = true;
                    SparkSingleton<GuideManager2>.Instance.CheckUnfinishedGuide();
                },true));
                }else{
                    SparkSingleton<GuideManager2>.Instance.StartCoroutine(SparkSingleton<StoryManager>.Instance.ShowStoryDialog(storyId,()=>{
                        SparkSingleton<GuideManager2>.Instance.GuideEnabled = true;
                        triggerNextGuide();
                    },true));
                }

            }
        }
        catch (Exception)
        {
            hide();
        }
    }

    void ShowDialog(DialogData data)
    {
        dialog.gameObject.SetActive(true);
        clickContinue.gameObject.SetActive(false);
        AdjustDialogPos(data.postion, data.alignment);
        dialogText.text = data.dialogContent;
        dialogText.GetComponent<TypewriterEffect>().ResetToBeginning();
    }

    /// <summary>
    /// Once the text has finished typing, a step without a finger shows the continue hint and lets
    /// the background tap advance.
    /// </summary>
    public void onTypeWriterOver()
    {
        if (!hasFinger)
        {
            clickContinue.gameObject.SetActive(true);
            shouldBGColliderClickable = true;
        }
    }

    /// <summary>
    /// pos is 1-based, so pos 1 uses dialogPos[0]; an out-of-range value throws into initMenu's
    /// catch. The anchor then grows from 0.2 height to full over 0.3 seconds.
    /// </summary>
    void AdjustDialogPos(int pos, int alignment)
    {
        Transform t = dialogPos[pos - 1];
        dialog.gameObject.setParent(t, 1f);

        if (alignment == 0)
        {
            dialog.localScale = Vector3.one;
            dialogText.transform.localScale = Vector3.one;
            clickContinue.localScale = Vector3.one;
        }
        else
        {
            dialog.localScale = new Vector3(-1, 1, 1);
            dialogText.transform.localScale = new Vector3(-1, 1, 1);
            clickContinue.localScale = new Vector3(-1, 1, 1);
        }
        t.localScale = new Vector3(1f, 0.2f, 1f);
        TweenScale.Begin(t.gameObject, 0.3f, Vector3.one);
    }
    /// <summary>
    /// Searches the UIManager child named menuName for active widgets only and points the arrow's
    /// follower at the first name match. The arrow sits on the widget's centre, turned 90*pos
    /// degrees.
    /// </summary>
    public void ShowArrow(string menuName, string widgetName,int pos)
    {
        arrow.gameObject.SetActive(true);
        UIWidget[] widgets = SparkSingleton<UIManager>.Instance.cachedTransform.Find(menuName).GetComponentsInChildren<UIWidget>();
        var targetWidget = widgets.FirstOrDefault(w => w.name == widgetName);
        arrow.GetComponent<GuideWidgetFollower>().target = targetWidget;
        Vector3 inversePos = cachedTransform.InverseTransformPoint(targetWidget.cachedTransform.position);
        Quaternion quaternion = new Quaternion();
        quaternion.eulerAngles = Vector3.forward * 90 * pos;
        arrow.localRotation = quaternion;
        arrow.localPosition = inversePos;
    }

    /// <summary>
    /// If no widget matches, the finger stays active at its previous place and targetWidget is
    /// unchanged. Otherwise fingerBtn takes the button's size, so the finger's collider covers it.
    /// </summary>
    public void ShowFinger(FingerData fingerData)
    {
        finger.gameObject.SetActive(true);
        UIWidget[] widgets = SparkSingleton<UIManager>.Instance.cachedTransform.Find(fingerData.menuName).GetComponentsInChildren<UIWidget>();
        var targetWidget = widgets.FirstOrDefault(w => w.name == fingerData.btnName);

        if(targetWidget == null)
            return;
        finger.GetComponent<GuideWidgetFollower>().target = targetWidget;
        this.targetWidget = targetWidget;
        Vector3 inversePos = cachedTransform.InverseTransformPoint(targetWidget.cachedTransform.position);
        finger.gameObject.SetActive(true);
        finger.localScale = fingerData.pos == 0 ? Vector3.one : new Vector3(-1, 1, 1);
        finger.transform.localPosition = inversePos;
        fingerBtn.width = targetWidget.width;
        fingerBtn.height = targetWidget.height;
    }

    /// <summary>
    /// The target is copied first so the click reaches this step's widget even if triggering the
    /// next guide changes targetWidget. The click is then forwarded as OnClick with
    /// UIButton.current cleared. On any exception the overlay destroys itself.
    /// </summary>
    public void clickTargetWidget()
    {
        if (targetWidget != null)
        {
            try
            {
                var tempWidget = targetWidget;
                triggerNextGuide();
                UIButton.current = null;
                UICamera.Notify(tempWidget.gameObject, "OnClick", null);
            }
            catch (Exception ex)
            {
                Debug.LogError(ex,targetWidget);
                DestroyObject();
            }
        }
    }

    /// <summary>
    /// A nextGuide of 0 or -1 means the chain ends after marking this step complete.
    /// </summary>
    private void triggerNextGuide()
    {
        SparkSingleton<GuideManager2>.Instance.markGuideComplete(currentGuide);
        if(nextGuide != 0 && nextGuide != -1)
        {
            SparkSingleton<GuideManager2>.Instance.TriggerGuide(nextGuide);
        }
    }

    private void setMaskActive(bool active)
    {
        bgCollider.SetActive(active);
        masks.gameObject.SetActive(active);
    }

    /// <summary>
    /// Pads the target by 5 units on each side. Example: a 100x40 widget at local (200,0) gives
    /// halfWidth 55 and halfHeight 25, left x=145 and right x=255. Top and bottom go at (145,25)
    /// and (145,-25), each 110 wide, and the rectangle is 110x50 on the centre. A missing widget
    /// throws ArgumentException.
    /// </summary>
    public void ShowMask(string menuName, string widgetName,bool block)
    {
        setMaskActive(true);
        UIWidget[] widgets = SparkSingleton<UIManager>.Instance.cachedTransform.Find(menuName).GetComponentsInChildren<UIWidget>();
        var targetWidget = widgets.FirstOrDefault(w => w.name == widgetName);
        if (targetWidget == null)
            throw new ArgumentException("找不到指定的UIWidget",widgetName);
        masks.GetComponent<GuideMaskWidgetFollower>().target = targetWidget;
        Vector3 inversePos = cachedTransform.InverseTransformPoint(targetWidget.cachedTransform.position);

        int halfWidth = targetWidget.width/2 + 5;
        int halfHeight = targetWidget.height/2 + 5;
        maskLeft.cachedTransform.localPosition = new Vector3(inversePos.x - halfWidth, maskLeft.cachedTransform.position.y, inversePos.z);
        maskRight.cachedTransform.localPosition = new Vector3(inversePos.x + halfWidth, maskRight.cachedTransform.position.y, inversePos.z);
        maskTop.width = halfWidth*2;
        maskTop.cachedTransform.localPosition = new Vector3(inversePos.x - halfWidth, inversePos.y + halfHeight, inversePos.z);
        maskBottom.width = halfWidth*2;
        maskBottom.cachedTransform.localPosition = new Vector3(inversePos.x - halfWidth, inversePos.y - halfHeight, inversePos.z);
        maskRect.cachedTransform.localPosition = inversePos;
        maskRect.width = halfWidth * 2;
        maskRect.height = halfHeight * 2;
    }

    /// <summary>
    /// Turns off every overlay part. targetWidget and the guide ids are kept, so clickTargetWidget
    /// can still act on the last target.
    /// </summary>
    internal void hide()
    {
        setMaskActive(false);
        maskBg.gameObject.SetActive(false);
        finger.gameObject.SetActive(false);
        dialog.gameObject.SetActive(false);
        arrow.gameObject.SetActive(false);
    }
}
