/*
 * Shows a tutorial overlay on top of the battle menu: a pointing arrow on one battle button, an
 * optional NPC dialog, and an optional mask with an arrow over a named widget. onStart reads the
 * three hidden config fields, finds the battle menu's buttons, builds all three parts, and then
 * decides whether a full-screen "click to continue" collider is enabled. Button presses come in
 * through OnKeyDown. A press that matches the configured guide type posts an OnGuideBtnClick
 * notification and closes this menu through unpopMe.
 */
using System.Collections;
using System.Linq;
using Spark;
using UnityEngine;

public class GuideMenuLogic : MenuBase
{
    /// <summary>
    /// The four hidden fields below are read when onStart runs, so they must hold values before the
    /// menu starts.
    /// </summary>
    [HideInInspector]
    public GuideType guideBtnType;
    [HideInInspector]
    public ShowMaskData maskData;
    [HideInInspector]
    public ShowDialogData dialogData;
    [HideInInspector]
    public bool noBtnItemEffect = false;

    /// <summary>
    /// Arrow markers, one per guidable button. Any of them may be left unassigned, and every use
    /// checks for null first.
    /// </summary>
    public Transform btnItemArrow;
    public Transform btnSkillArrow;
    public Transform btnJumpArrow;
    public Transform btnItem1Arrow;

    public Transform mDialogContainer;
    public Transform mClickContinue;
    public Transform mDialogPos;
    public Transform mCollider;
    public UILabel mDialogText;
    public UI2DSprite m_Npc;

    /// <summary>
    /// Portrait sprites chosen by ShowDialog according to dialogData.npc.
    /// </summary>
    public Sprite m_npcJingwei;
    public Sprite m_npcZhulong;
    public Sprite m_npcHeroFire;
    public Sprite m_npcHeroSuper;

    public UI2DSprite mMask;
    public Transform mArrow;

    /// <summary>
    /// Buttons under the battle menu, cached once in onStart. GetBtnPos searches only this
    /// snapshot.
    /// </summary>
    private UIButton[] btns;
    private BattleMenuLogic battleMenu;

    public override void onStart()
    {
        // battleMenu must be set before ShowFinger and ShowMask run, because both read positions
        // from its hierarchy.
        battleMenu = UIManager.Instance.getMenu<BattleMenuLogic>();
        btns = battleMenu.GetComponentsInChildren<UIButton>();
        ShowFinger();
        ShowDialog();
        ShowMask();

        StartCoroutine(AdjustClickContinue());
    }

    private IEnumerator AdjustClickContinue()
    {
        // Prompt and collider start hidden. Only a guide with no target button and some dialog
        // text turns them on, and only after a one-second wait. For button guides the collider
        // stays off, so the player has to press the pointed-at button.
        mClickContinue.gameObject.SetActive(false);
        mCollider.gameObject.SetActive(false);

        if (guideBtnType != GuideType.BtnNone)
        {
            yield break;
        }

        if (dialogData.dialogContent.Length > 0)
        {
            yield return StartCoroutine(this.WaitForRealSeconds(1f));

            mClickContinue.gameObject.SetActive(true);
            mCollider.gameObject.SetActive(true);
        }
    }

    private void ShowMask()
    {
        if (maskData == null || string.IsNullOrEmpty(maskData.widgetName))
        {
            mMask.gameObject.SetActive(false);
            return;
        }
        mMask.gameObject.SetActive(true);
        // The widget is looked up by name under the battle menu's transform. The mask copies its
        // size and its position, converted into this menu's local space.
        var widget = battleMenu.cachedTransform.Find(maskData.widgetName).GetComponent<UIWidget>();
        Vector3 localPos;
        mMask.width = widget.width;
        mMask.height = widget.height;
        localPos = cachedTransform.InverseTransformPoint(widget.cachedTransform.position);
        mMask.cachedTransform.localPosition = localPos;
        Quaternion rotation = new Quaternion();
        // The arrow is turned 90 degrees per step of the ArrowPos value, so the enum's integer
        // order decides which way it faces.
        rotation.eulerAngles = Vector3.forward * 90 * (int)maskData.arrowPos;
        mArrow.localRotation = rotation;
        // The arrow sits half the widget's size plus 20 units beyond the edge it points at. For
        // example, Up with a widget 100 high gives localPos plus 70 upward.
        int offset = 20;
        switch (maskData.arrowPos)
        {
            case ArrowPos.Up:
                mArrow.localPosition = localPos + Vector3.up * 0.5f * widget.height + offset * Vector3.up;
                break;
            case ArrowPos.Left:
                mArrow.localPosition = localPos + Vector3.left * 0.5f * widget.width + offset * Vector3.left;
                break;
            case ArrowPos.Down:
                mArrow.localPosition = localPos + Vector3.down * 0.5f * widget.height + offset * Vector3.down;
                break;
            case ArrowPos.Right:
                mArrow.localPosition = localPos + Vector3.right * 0.5f * widget.width + offset * Vector3.right;
                break;
            default:
                break;
        }
    }

    private void ShowDialog()
    {
        // With no dialog data or empty text, the whole dialog container is hidden.
        if (dialogData == null || string.IsNullOrEmpty(dialogData.dialogContent))
        {
            mDialogContainer.gameObject.SetActive(false);
            return;
        }

        mDialogContainer.gameObject.SetActive(true);
        AdjustDialogPos(dialogData.postion, dialogData.alignment);
        mDialogText.text = dialogData.dialogContent;

        // An npc value not listed here leaves whatever sprite m_Npc already has.
        if (dialogData.npc == ShowDialogData.NPCName.JingWei)
        {
            m_Npc.sprite2D = m_npcJingwei;
        }
        else if (dialogData.npc == ShowDialogData.NPCName.ZhuLong)
        {
            m_Npc.sprite2D = m_npcZhulong;
        }
        else if (dialogData.npc == ShowDialogData.NPCName.HeroFire)
        {
            m_Npc.sprite2D = m_npcHeroFire;
        }
        else if (dialogData.npc == ShowDialogData.NPCName.HeroSuper)
        {
            m_Npc.sprite2D = m_npcHeroSuper;
        }
    }

    private void AdjustDialogPos(int pos, int alignment) //alignment 0 右对齐 1 左对齐
    {
        // Anchor children under mDialogPos are matched by name against the number, e.g. pos 2
        // looks for a child named "2". If nothing matches, the loop ends with pos1 on the last
        // child, and that child is used.
        string posName = pos.ToString();
        Transform pos1 = null;

        for (int i = 0; i < mDialogPos.childCount; i++)
        {
            pos1 = mDialogPos.GetChild(i);
            if (pos1.name == posName)
                break;
        }

        if (pos1 != null)
        {
            mDialogContainer.gameObject.setParent(pos1);

            // Any non-zero alignment mirrors the container on X. The text and the continue prompt
            // get the same flip, which keeps them readable when they sit inside the mirrored
            // container.
            if (alignment == 0)
            {
                mDialogContainer.localScale = Vector3.one;
                mDialogText.transform.localScale = Vector3.one;
                mClickContinue.localScale = Vector3.one;
            }
            else
            {
                mDialogContainer.localScale = new Vector3(-1, 1, 1);
                mDialogText.transform.localScale = new Vector3(-1, 1, 1);
                mClickContinue.localScale = new Vector3(-1, 1, 1);
            }
        }

        // Pop-in effect: the anchor is squashed to 0.2 of its height and then tweened back to full
        // size over 0.3 seconds.
        pos1.localScale = new Vector3(1, 0.2f, 1);
        TweenScale.Begin(pos1.gameObject, 0.3f, Vector3.one);
    }

    private void ShowFinger()
    {
        // With no target button, every arrow is hidden and the dialog or mask alone drives the
        // guide.
        if (guideBtnType == GuideType.BtnNone)
        {
            DisableAllGuideBtn();
            return;
        }

        // When the player is the black man, the item and skill arrows point at the
        // btnBlackSkill1/2/3 buttons instead. The jump arrow is the same either way.
        var isBlackMan = Player.Instance.IsBlackMan;
        switch (guideBtnType)
        {
            case GuideType.BtnItem:
            case GuideType.BtnItemBattle:
                DisableAllGuideBtn();
                if (btnItemArrow)
                {
                    btnItemArrow.gameObject.SetActive(true);
                    var itemPos = isBlackMan
                        ? GetBtnPos("btnBlackSkill1")
                        : GetBtnPos("btnItem");
                    // A zero result means the button wasn't found, so the arrow keeps its prefab
                    // position.
                    if (itemPos != Vector3.zero)
                    {
                        btnItemArrow.transform.position = itemPos;
                    }

                    // Only the item arrows can have their animated child hidden, and only through
                    // this flag.
                    if (noBtnItemEffect)
                    {
                        var animator = btnItemArrow.GetComponentInChildren<Animator>();
                        if (animator != null)
                            animator.gameObject.SetActive(false);
                    }
                }

                break;
            case GuideType.BtnItem1:
                DisableAllGuideBtn();
                if (btnItem1Arrow)
                {
                    btnItem1Arrow.gameObject.SetActive(true);
                    var item1Pos = isBlackMan
                        ? GetBtnPos("btnBlackSkill2")
                        : GetBtnPos("btnItem1");
                    if (item1Pos != Vector3.zero)
                    {
                        btnItem1Arrow.transform.position = item1Pos;
                    }
                }

                break;
            case GuideType.BtnSkill:
                DisableAllGuideBtn();
                if (btnSkillArrow)
                {
                    btnSkillArrow.gameObject.SetActive(true);
                    var skillPos = isBlackMan
                        ? GetBtnPos("btnBlackSkill3")
                        : GetBtnPos("btnSkill");
                    if (skillPos != Vector3.zero)
                    {
                        btnSkillArrow.transform.position = skillPos;
                    }
                }

                break;
            case GuideType.BtnJump:
                DisableAllGuideBtn();
                if (btnJumpArrow)
                {
                    btnJumpArrow.gameObject.SetActive(true);
                    var jumpPos = GetBtnPos("btnJump");
                    if (jumpPos != Vector3.zero)
                    {
                        btnJumpArrow.transform.position = jumpPos;
                    }
                }

                break;
            // An unknown type leaves every arrow hidden and logs the value.
            default:
                DisableAllGuideBtn();
                Spark.SparkLog.Log("guide type err:type = " + guideBtnType);
                break;
        }
    }

    /// <summary>
    /// Returns the world position of the first cached button with this exact name, or Vector3.zero
    /// if there is none. A button that really sits at the world origin therefore looks the same as
    /// a missing one.
    /// </summary>
    private Vector3 GetBtnPos(string btnName)
    {
        for (int i = 0; i < btns.Length; i++)
        {
            if (btns[i].name == btnName)
            {
                return btns[i].transform.position;
            }
        }

        return Vector3.zero;
    }

    private void DisableAllGuideBtn()
    {
        if (btnItemArrow != null)
            btnItemArrow.gameObject.SetActive(false);
        if (btnSkillArrow != null)
            btnSkillArrow.gameObject.SetActive(false);
        if (btnJumpArrow != null)
            btnJumpArrow.gameObject.SetActive(false);
        if (btnItem1Arrow != null)
            btnItem1Arrow.gameObject.SetActive(false);
    }

    public override void OnKeyDown(GameObject btn, bool state)
    {
        // Only presses with state true are handled.
        if (state)
        {
            // Routing is by GameObject name. "collider" is the full-screen continue area enabled
            // by AdjustClickContinue, and "guidemask" is the masked widget.
            switch (btn.name)
            {
                case "btnJump":
                    JumpClick();
                    break;
                case "btnItem":
                case "btnItem1":
                    ItemClick();
                    break;
                case "btnSkill":
                    SkillClick();
                    break;
                case "collider":
                    this.postNotification(ClientBattleManager.Evt2String[EvtType.OnGuideBtnClick], guideBtnType);
                    finishGuide();
                    break;
                case "guidemask":
                    // A mask click only counts when the mask data allows it. It finds the hero pad
                    // whose attached hero is the black man, tries to use that hero's missile prop,
                    // and then completes the guide.
                    if (maskData.enableClick)
                    {
                        var battle = UIManager.Instance.getMenu<BattleMenuLogic>();
                        if (battle != null)
                        {
                            var heroPads = battle.m_HeroPadGrid.GetComponentsInChildren<UIShowHeroPad>();
                            var blackManHero = heroPads.FirstOrDefault(s => s.AttachHero.IsBlackMan);
                            if (blackManHero != null) blackManHero.TryUseMissileProp();
                        }
                        this.postNotification(ClientBattleManager.Evt2String[EvtType.OnGuideBtnClick], guideBtnType);
                        finishGuide();
                    }

                    break;
                default:
                    break;
            }
        }

    }

    /// <summary>
    /// Pressing a button other than the guided one does nothing, and the guide stays open.
    /// </summary>
    private void JumpClick()
    {
        if (guideBtnType == GuideType.BtnJump)
        {
            this.postNotification(ClientBattleManager.Evt2String[EvtType.OnGuideBtnClick], guideBtnType);

            finishGuide();
        }
    }

    /// <summary>
    /// btnItem and btnItem1 both arrive here, so either button completes whichever item guide is
    /// active.
    /// </summary>
    private void ItemClick()
    {
        if (guideBtnType == GuideType.BtnItem)
        {
            this.postNotification(ClientBattleManager.Evt2String[EvtType.OnGuideBtnClick], guideBtnType);

            finishGuide();
        }

        // The BtnItemBattle and BtnItem1 guides report BtnItem as the clicked type. They also run
        // the battle menu's item action directly, since this overlay received the press instead of
        // the battle menu.
        if (guideBtnType == GuideType.BtnItemBattle)
        {
            this.postNotification(ClientBattleManager.Evt2String[EvtType.OnGuideBtnClick], GuideType.BtnItem);
            UIManager.Instance.getMenu<BattleMenuLogic>().doPlayerItem();
            finishGuide();
        }

        if (guideBtnType == GuideType.BtnItem1)
        {
            this.postNotification(ClientBattleManager.Evt2String[EvtType.OnGuideBtnClick], GuideType.BtnItem);
            UIManager.Instance.getMenu<BattleMenuLogic>().doPlayerItem1();
            finishGuide();
        }
    }

    private void SkillClick()
    {
        if (guideBtnType == GuideType.BtnSkill)
        {
            this.postNotification(ClientBattleManager.Evt2String[EvtType.OnGuideBtnClick], guideBtnType);

            finishGuide();
        }
    }

    /// <summary>
    /// Every completion path ends here. Closing the menu is the whole teardown.
    /// </summary>
    private void finishGuide()
    {
        unpopMe();
    }

}
