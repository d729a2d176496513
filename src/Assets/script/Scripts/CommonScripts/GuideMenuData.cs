// The battle guide (GuideMenuLogic, menu "GuideMenu"): which battle button the finger points at, posted back with
// OnGuideBtnClick once pressed. BtnItemBattle is the item button that also uses the item; BtnNone shows only the
// dialog (and the mask), ended by a click on it.
public enum GuideType
{
    BtnNone,
    BtnItem,
    BtnItem1,
    BtnItemBattle,
    BtnSkill,
    BtnJump,
}

// The mask of the battle guide: a hole over the widget of the battle panel named widgetName, with an arrow on the
// side arrowPos; with enableClick a press on the mask fires the black man's missile and ends the guide.
public class ShowMaskData
{
    public string widgetName;
    public int arrowPos; // an ArrowPos side
    public bool enableClick;
}

// The dialog of the battle guide: the text, said by npc, shown at the child of the dialog positions named postion,
// alignment 0 right, 1 left (mirrored).
public class ShowDialogData
{
    public enum NPCName
    {
        JingWei,
        ZhuLong,
        HeroFire,
        HeroSuper,
    }

    public string dialogContent;
    public int postion;
    public int alignment;
    public NPCName npc;
}
