using System.Collections.Generic;
using RalbeTia.Models;
using UnityEngine;

// The bar over the lobby menus (menu "UpperBar", popped as an overlay): the player's gold, diamonds and stamina (or
// energy), and the back log: the menus to go back to, last added first. "ReloadUIScene" in the log means going back
// to the main menu through LoadMainMenuUI.
public class UpperBarLogic : MenuBase
{
    private const string RELOAD_UI_SCENE = "ReloadUIScene";

    public static UpperBarLogic Instance;

    public UILabel TxtGold;
    public UILabel TxtDiamond;
    public UILabel TxtStamina;

    // The stamina counter shows the energy instead.
    public bool isEnergy;

    private readonly List<string> backLog = new List<string>();

    // The menu the next doBack goes to; empty when there is none.
    public string BackMenu
    {
        get
        {
            return backLog.Count > 0 ? backLog[backLog.Count - 1] : string.Empty;
        }
    }

    protected override void OnAwake()
    {
        base.OnAwake();
        Instance = this;
    }

    public override void onStart()
    {
        base.onStart();
        updateValues();
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void updateValues()
    {
        UserData user = UserData.Instance;
        TxtGold.text = user.gold.ToString();
        TxtDiamond.text = user.diamond.ToString();
        TxtStamina.text = isEnergy ? user.energy.ToString() : user.hp + "/" + user.maxHp;
    }

    // The counters' buttons: gold and stamina are bought with diamonds (ConversionMenu), diamonds in the shop.
    public override void OnClick(GameObject btn)
    {
        UIManager ui = SparkSingleton<UIManager>.Instance;
        switch (btn.name)
        {
            case "gold":
                ui.popMenu<DiamondBuyCoinBar>("ConversionMenu").simpleToBuyGlod();
                break;
            case "stamina":
                ui.popMenu<DiamondBuyCoinBar>("ConversionMenu").simpleToBuyStamia();
                break;
            case "diamond":
                ui.popMenu<ShopMenuLogic>("ShopMenu").switchTo("btnAddDiamond");
                break;
        }
    }

    public void hideMe(bool hide = true)
    {
        cachedGameObject.SetActive(!hide);
    }

    public void addBackLog(string menuName)
    {
        backLog.Add(menuName);
    }

    public void clearBackLog()
    {
        backLog.Clear();
    }

    // Goes back to the last logged menu: pops it unless it is still open (it then gets the focus back when the
    // caller closes its own menu).
    public void doBack()
    {
        if (backLog.Count == 0)
        {
            return;
        }
        string menuName = BackMenu;
        backLog.RemoveAt(backLog.Count - 1);
        UIManager ui = SparkSingleton<UIManager>.Instance;
        if (menuName == RELOAD_UI_SCENE)
        {
            ui.LoadMainMenuUI("MainMenu");
        }
        else if (ui.getMenu(menuName) == null)
        {
            ui.popMenu(menuName);
        }
    }
}
