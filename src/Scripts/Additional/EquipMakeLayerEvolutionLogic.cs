/*
 * Shows an equipment's current form beside its next star form and lists their attributes for the
 * star-up page. Init records the new equipment and whether a newly unlocked ultra attribute should
 * flash, then starts Init2. Init2 destroys earlier rows, waits a frame, fills the before side,
 * builds a preview copy using the next equip id, fills the after side and calls UpdateAttrs.
 * InitEquipBefore must run before UpdateAttrs because it sets _oneEquipConfig, which the ultra
 * rows read. Rows from both attribute lists go into _basicAttrs so the next Init2 can destroy
 * them, and clicks on the single button are routed by its GameObject name to one of three
 * callbacks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RalbeTia.Models;
using RalbeTia.GameConfig;
using Spark;

/// <summary>
/// 装备界面中升星类
/// </summary>
public class EquipMakeLayerEvolutionLogic : MonoBehaviour
{
    // 进化前的装备
    public UI2DSprite ImgEquipBefore;
    // 进化前的装备品质底图
    public UI2DSprite ImgEquipQualityBefore;
    // 进化后的装备
    public UI2DSprite ImgEquipAfter;
    // 进化后的装备品质底图
    public UI2DSprite ImgEquipQualityAfter;
    // 进化前的装备名称
    public UILabel TxtNameBefore;
    // 进化前的强化需要等级
    public UILabel TxtLvNeededBefore;
    // 进化前的装备当前强化等级
    public UILabel TxtCurrentEnchantBefore;
    // 进化后的装备名称
    public UILabel TxtNameAfter;
    // 进化后的强化需要等级
    public UILabel TxtLvNeededAfter;
    // 进化后的装备当前强化等级
    public UILabel TxtCurrentEnchantAfter;
    // 进化前的装备星星
    public GameObject[] StarsBefore;
    // 进化后的装备星星
    public GameObject[] StarsAfter;
    // 基础属性的预置
    public GameObject BasicAttr;
    // 额外属性的预置
    public GameObject BonusAttr;
    // 没有升星材料的提示
    public UILabel TxtTip;
    // 升星按钮
    public UIButton BtnEvo;
    // 属性点
    public Sprite[] BuffDot;
    // 新属性的特效
    public GameObject NewAttrEffect;

    // 升星按钮事件
    public System.Action BtnEvoClicked;
    // 去强化按钮事件
    public System.Action BtnGotoIntensifyClicked;
    // 去重铸按钮事件
    public System.Action BtnGotoRecastClicked;

    /// <summary>
    /// Last equipment passed to Init; the next Init compares it with the new one to decide whether
    /// the new-attribute effect plays.
    /// </summary>
    private EquipData _equipData;
    /// <summary>
    /// Config of the current (before) equipment, set by InitEquipBefore and read by the ultra rows
    /// in UpdateAttrs.
    /// </summary>
    private OneEquipConfig _oneEquipConfig;
    /// <summary>
    /// Every cloned row, basic and ultra alike, so Init2 can destroy all of them before rebuilding.
    /// </summary>
    private List<GameObject> _basicAttrs = new List<GameObject>();
    /// <summary>
    /// True only for an Init call after an evolution that raised the count of ultra attributes; it
    /// marks the last unlocked ultra row.
    /// </summary>
    private bool _isShowEffect;

    private void Start()
    {
        TxtTip.gameObject.SetActive(false);
        // Routed through OnBtnEvoClicked so the button's current name decides which callback
        // fires.
        EventDelegate.Add(BtnEvo.onClick, OnBtnEvoClicked);
    }

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="equipData"></param>
    /// <param name="isEvolved"></param>
    public void Init(EquipData equipData, bool isEvolved)
    {
        _isShowEffect = false;

        // Runs before _equipData is overwritten because it needs the previous equipment; on the
        // first call _equipData is null and no effect plays. Example: old config with 1 ultra
        // attribute, new config with 2, so the effect is turned on.
        if (isEvolved && _equipData != null)
        {
            var equipAttrs1 = EquipConfig.Instance.get(equipData.equip).ultAttrs;
            var equipAttrs2 = EquipConfig.Instance.get(_equipData.equip).ultAttrs;
            if (equipAttrs1.Count > equipAttrs2.Count)
            {
                _isShowEffect = true;
            }
        }
        _equipData = equipData;

        // Rows are rebuilt in a coroutine so the old rows can be destroyed a frame before new ones
        // are laid out.
        StartCoroutine(Init2(_equipData));
    }

    private IEnumerator Init2(EquipData equipData)
    {
        for (int i = _basicAttrs.Count - 1; i >= 0; --i)
        {
            Destroy(_basicAttrs[i].gameObject);
        }
        _basicAttrs.Clear();
        // Unity's Destroy takes effect at the end of the frame, so waiting one frame keeps old and
        // new rows from existing together.
        yield return null;

        InitEquipBefore(equipData);
        BtnEvo.transform.GetChild(0).GetComponent<UILabel>().text = "升星";

        // A null material list means there is no further star level: the button is grayed, the
        // after side is blanked, and the same object is passed as both attribute arguments.
        List<List<int>> evoMat = EquipEvoConfig.Instance.GetEvoMat(equipData.equip);
        if (evoMat == null)
        {
            BtnEvo.gameObject.BeGray(false);
            InitEquipAfter(null);
            UpdateAttrs(equipData, equipData);
        }
        else
        {
            BtnEvo.gameObject.BeColours();

            // Preview of the evolved item: next equip id (current + 1), with enchant and other
            // fields copied. If attr1 is empty it gets EVO_EQUIP_KEY and attr2 stays 0; otherwise
            // attr2 keeps its value, or gets REST_ATTR_KEY when empty.
            EquipData tempEquip = new EquipData
            {
                enchant = equipData.enchant,
                equip = (ushort)(equipData.equip + 1),
                id = equipData.id,
                hero = equipData.hero,
                attr1 = equipData.attr1 == 0 ? (ushort)BuffPropertyConfig.EVO_EQUIP_KEY : equipData.attr1,
                attr2 = equipData.attr1 == 0 ? (ushort)0 : equipData.attr2 == 0 ? (ushort)BuffPropertyConfig.REST_ATTR_KEY : equipData.attr2,
                locked = equipData.locked,
                evoCount = equipData.evoCount
            };

            InitEquipAfter(tempEquip);
            // The name "btnEvo" makes OnBtnEvoClicked take its default branch and raise
            // BtnEvoClicked.
            BtnEvo.name = "btnEvo";
            BtnEvo.transform.GetChild(0).GetComponent<UILabel>().text = "升星";

            UpdateAttrs(equipData, tempEquip);
        }
    }

    /// <summary>
    /// 更新属性
    /// </summary>
    private void UpdateAttrs(EquipData equipData, EquipData tempEquip)
    {
        // Both attribute lists come from the current equipment's config; the preview only supplies
        // compared values and attribute slots.
        OneEquipConfig oneEquipConfig = EquipConfig.Instance.get(equipData.equip);

        // Running vertical offset: each row goes its label height plus 10 below the previous one,
        // starting at BasicAttr's position.
        int posY = 0;

        // 基础属性
        List<int> oneBasicAttrs = oneEquipConfig.attrs;
        for (int i = 0; i < oneBasicAttrs.Count; i++)
        {
            int buffId = oneBasicAttrs[i];
            var go = BasicAttr.Clone();
            go.SetActive(true);
            go.setParent(BasicAttr.transform.parent);
            float buffValue = EquipConfig.Instance.GetBuffValue(equipData, buffId);
            string tip = EquipConfig.Instance.GetBuffValueText(buffValue); // 属性值的描述
            string originTip = string.Empty;
            string buffDes = EquipConfig.Instance.GetBuffDesc(equipData, buffId, out originTip, buffValue);

            UILabel tempLabel = go.transform.GetChild(0).GetComponent<UILabel>();
            tempLabel.text = buffDes;
            // Pulls the sign and the percent mark from the description around the value text.
            // Example: originTip "Attack +12%", tip "12": index is 8 and the char at 7 is "+";
            // after removing "12" the string is "Attack +%" and its char at 8 is "%".
            int index = originTip.IndexOf(tip);
            string symble = index > 0 ? originTip.Substring(index - 1, 1) : string.Empty; // + or -
            if (symble != "+" && symble != "-")
            {
                symble = string.Empty;
            }
            string precent = string.Empty;// %
            // Keeps Substring inside the shortened string when nothing follows the value.
            if (index <= originTip.Replace(tip, string.Empty).Length - 1)
            {
                precent = originTip.Replace(tip, string.Empty).Substring(index, 1);
                if (precent != "%")
                {
                    precent = string.Empty;
                }
            }
            // The upgraded value appears in child 2 only when the preview's enchant is higher and
            // its value is larger in magnitude; the sign and percent from the current text are
            // reused so both values read alike.
            if (tempEquip.enchant > equipData.enchant)   //有进化
            {
                float tempBuffValue = EquipConfig.Instance.GetBuffValue(tempEquip, buffId);
                if (Mathf.Abs(tempBuffValue) > Mathf.Abs(buffValue))
                {
                    go.transform.GetChild(2).gameObject.SetActive(true);
                    string tempTip = EquipConfig.Instance.GetBuffValueText(tempBuffValue); // 属性值的描述
                    if (symble != string.Empty)
                    {
                        string t = symble + tempTip;
                        go.transform.GetChild(2).GetChild(0).GetComponent<UILabel>().text = t;
                        tempTip = t;
                    }
                    if (precent != string.Empty)
                    {
                        go.transform.GetChild(2).GetChild(0).GetComponent<UILabel>().text = tempTip + precent;
                    }

                    // The narrower label leaves room for the upgraded value shown beside it.
                    tempLabel.width = 215;
                }
                else
                {
                    tempLabel.width = 310;
                }
            }
            else
            {
                tempLabel.width = 310;          //没有进化
            }


            //是进化前。
            if (equipData == tempEquip)
            {
                tempLabel.width = 310;
            }
            tempLabel.ProcessText();
            go.transform.localPosition = BasicAttr.transform.localPosition + new Vector3(0, -posY, 0);
            _basicAttrs.Add(go);
            // ProcessText above makes height reflect the wrapped text, so multi-line descriptions
            // push later rows further down.
            posY += tempLabel.height + 10;
        }

        // 超级属性
        List<int> UltAttrList = new List<int>();
        // Ultra attributes listed for this equip id; the first ultAttrs.Count of them are treated
        // as unlocked at the current star.
        List<int> UltAttrs = EquipConfig.Instance.GetAllUltraBuff(equipData.equip);
        foreach (var item in UltAttrs)
        {
            UltAttrList.Add(item);
        }

        for (int i = 0; i < UltAttrList.Count; i++)
        {
            GameObject go = BonusAttr.gameObject.Clone();
            go.name = UltAttrList[i].ToString();
            go.SetActive(true);
            go.setParent(BonusAttr.transform.parent);
            bool isHide = EquipConfig.Instance.IsLimitBuffActive(UltAttrList[i], tempEquip);
            string temstr = string.Empty;
            // An index below the current config's ultAttrs count means unlocked: bright dot, and
            // with _isShowEffect the last unlocked one gets the effect clone. Other rows are
            // grayed, described with isHide false, and labelled as unlocking at two stars (index
            // 0) or three stars (any later index).
            if (oneEquipConfig.ultAttrs.Count > i)
            {
                go.GetComponent<UI2DSprite>().sprite2D = BuffDot[1];
                if (_isShowEffect && i == oneEquipConfig.ultAttrs.Count - 1)
                {
                    NewAttrEffect.Clone().setParent(go.transform);
                }
            }
            else
            {
                go.gameObject.BeGray(false);
                isHide = false;
                if (i == 0)
                    temstr = "（二星解锁）";
                else
                    temstr = "（三星解锁）";

            }
            // 1 when this attribute sits in the preview's first slot, else 2; passed to the
            // description builder.
            int attrType = UltAttrList[i] == tempEquip.attr1 ? 1 : 2;
            UILabel tempLabel = go.transform.GetChild(0).GetComponent<UILabel>();
            // Reads _oneEquipConfig, which InitEquipBefore set earlier in Init2.
            tempLabel.text = EquipConfig.Instance.GetLimitEqBuffDes(UltAttrList[i], _oneEquipConfig, tempEquip, isHide, attrType) + temstr;
            tempLabel.width = 310;
            tempLabel.ProcessText();
            // Ultra rows continue the same posY column below the basic rows.
            go.transform.localPosition = BasicAttr.transform.localPosition + new Vector3(0, -posY, 0);
            _basicAttrs.Add(go);
            posY += tempLabel.height + 10;
        }
    }

    /// <summary>
    /// 升星按钮点击
    /// </summary>
    private void OnBtnEvoClicked()
    {
        // The name picks the callback; any name other than the two goto names, "btnEvo" included,
        // raises BtnEvoClicked. Callbacks left unassigned are skipped.
        switch(BtnEvo.name)
        {
            case "btnGotoIntensify":
                if(BtnGotoIntensifyClicked != null)
                {
                    BtnGotoIntensifyClicked();
                }
                break;
            case "btnGotoRecast":
                if(BtnGotoRecastClicked != null)
                {
                    BtnGotoRecastClicked();
                }
                break;
            default:
            {
                if(BtnEvoClicked != null)
                {
                    BtnEvoClicked();
                }
                break;
            }
        }
    }

    /// <summary>
    /// 对要升星的装备设置
    /// </summary>
    private void InitEquipBefore(EquipData equipData)
    {
        // Stored in the field for UpdateAttrs as well as used here.
        _oneEquipConfig = EquipConfig.Instance.get(equipData.equip);
        OneItem itemData = ItemConfig.Instance.GetItemData(_oneEquipConfig.itemId);

        ImgEquipBefore.sprite2D = PreLoadManager.Instance.GetEquipIcon(itemData.ani);

        var quality = _oneEquipConfig.quality;

        ImgEquipQualityBefore.sprite2D = PreLoadManager.Instance.GetItemBoardIcon(quality.ToString());
        TxtNameBefore.text = EquipConfig.Instance.SetEquipNameColor(_oneEquipConfig.name, quality);

        // The enchant bonus is shown as "+N" in the quality color and again in green in the level
        // label; zero or less clears both.
        int evilPower = EquipConfig.Instance.GetEquipCurrentEnchant(equipData, equipData.enchant);
        if (evilPower > 0)
        {
            TxtCurrentEnchantBefore.text = EquipConfig.Instance.SetEquipNameColor("+" + evilPower, quality);
            // Placed right of the name by half the name's width plus 10.
            TxtCurrentEnchantBefore.transform.localPosition = TxtNameBefore.transform.localPosition + new Vector3(TxtNameBefore.width / 2 + 10, 0, 0);
            TxtLvNeededBefore.text = "[00FF00]+" + evilPower;
        }
        else
        {
            TxtCurrentEnchantBefore.text = string.Empty;
            TxtLvNeededBefore.text = string.Empty;
        }
        ShowStars(equipData, StarsBefore);
    }

    /// <summary>
    /// 显示升级后的装备
    /// </summary>
    private void InitEquipAfter(EquipData equipData)
    {
        // Null means there is no next form: icon cleared, board for quality "0", both labels
        // hidden and every after star turned off.
        if (equipData == null)
        {
            ImgEquipAfter.sprite2D = null;
            ImgEquipQualityAfter.sprite2D = PreLoadManager.Instance.GetItemBoardIcon("0");
            TxtNameAfter.text = string.Empty;
            TxtLvNeededAfter.gameObject.SetActive(false);
            TxtCurrentEnchantAfter.gameObject.SetActive(false);
            ShowStars(equipData, StarsAfter);

            return;
        }

        OneEquipConfig oneEquipConfig = EquipConfig.Instance.get(equipData.equip);
        OneItem itemData = ItemConfig.Instance.GetItemData(oneEquipConfig.itemId);
        TxtLvNeededAfter.gameObject.SetActive(true);
        TxtCurrentEnchantAfter.gameObject.SetActive(true);

        ImgEquipAfter.sprite2D = PreLoadManager.Instance.GetEquipIcon(itemData.ani);

        var quality = oneEquipConfig.quality;

        ImgEquipQualityAfter.sprite2D = PreLoadManager.Instance.GetItemBoardIcon(quality.ToString());
        TxtNameAfter.text = EquipConfig.Instance.SetEquipNameColor(oneEquipConfig.name, quality);
        int evilPower = EquipConfig.Instance.GetEquipCurrentEnchant(equipData, equipData.enchant);
        if (evilPower > 0)
        {
            TxtCurrentEnchantAfter.text = EquipConfig.Instance.SetEquipNameColor("+" + evilPower, quality);
            // Offset from the before name's position and width, with a gap of 5.
            TxtCurrentEnchantAfter.transform.localPosition = TxtNameBefore.transform.localPosition + new Vector3(TxtNameBefore.width / 2 + 5, 0, 0);
            TxtLvNeededAfter.text = "[00FF00]+" + evilPower;
        }
        else
        {
            TxtCurrentEnchantAfter.text = string.Empty;
            TxtLvNeededAfter.text = string.Empty;
        }
        ShowStars(equipData, StarsAfter);
    }

    /// <summary>
    /// 显示星
    /// </summary>
    private void ShowStars(EquipData equipData, GameObject[] Stars)
    {
        // Null hides every star in the array.
        if (equipData == null)
        {
            for (int i = 0; i < Stars.Length; i++)
            {
                Stars[i].SetActive(false);
            }
            return;
        }
        OneEquipConfig oneEquipConfig = EquipConfig.Instance.get(equipData.equip);
        var star = oneEquipConfig.star;
        // Lights the first star entries from config. Example: star 2 with five objects turns on
        // the first two and turns off the last three; a star count above the array length lights
        // all of them.
        for (var i = 0; i < Stars.Length; i++)
        {
            if (i < star)
            {
                Stars[i].SetActive(true);
            }
            else
            {
                Stars[i].SetActive(false);
            }
        }
    }
}
