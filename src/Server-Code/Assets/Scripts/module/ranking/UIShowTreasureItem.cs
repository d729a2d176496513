/*
 * Shows one lottery reward, taking its config id from the object's own name and setting the name
 * color, rare marker and background from that config.
 */
using System;
using UnityEngine;

public class UIShowTreasureItem : MonoBehaviour
{
    public UI2DSprite Icon;
    public UI2DSprite ItemBG;
    public UILabel Name;
    public GameObject Rare;

    public Sprite BG1;
    public Sprite BG2;

    public Sprite RarePic;
    public Sprite Epic;

    private RalbeTia.GameConfig.LotteryConfig.OneItemConfig _oneLotteryItemConfig;

    private void Start()
    {
        // The id is the text after the first underscore, for example Item_12 gives 12; a name with
        // no underscore, or with a non-numeric part there, throws.
        int theID = Int32.Parse(gameObject.name.Split('_')[1]);
        _oneLotteryItemConfig = RalbeTia.GameConfig.LotteryConfig.Instance[theID];
        ShowItem();
    }

    private void ShowItem()
    {
        Name.text = _oneLotteryItemConfig.name;
        Icon.sprite2D = RalbeTia.GameConfig.ItemConfig.Instance.GetItemSpriteByName(_oneLotteryItemConfig.icon);
        // Rarity 0 and 1 show the rare marker, and only rarity 0 gets BG1 while every other rarity
        // gets BG2. A quality outside 0 to 2 keeps the label's existing color.
        Rare.SetActive(_oneLotteryItemConfig.rarity == 0 || _oneLotteryItemConfig.rarity == 1);
        switch (_oneLotteryItemConfig.quality)
        {
            case 0:
                Name.color = new Color(0.24f, 0.97f, 0.4f);
                break;
            case 1:
                Name.color = new Color(0.02f, 0.85f, 1f);
                break;
            case 2:
                Name.color = new Color(1f, 0.38f, 1f);
                break;
        }

        switch (_oneLotteryItemConfig.rarity)
        {
            case 0:
                ItemBG.sprite2D = BG1;
                break;
            default:
                ItemBG.sprite2D = BG2;
                break;
        }
    }
}
