/*
 * Keeps the level and type filter choices for a handbook screen. Clicks are routed by GameObject
 * name through OnClick; each one replaces one of two int lists and moves a highlight. The "Sure"
 * button packs both lists into FilterConditon and closes FilterMenu. onStart calls startSetEquip,
 * which sets both indices and lists to "all", so the highlights and lists agree before the first
 * click.
 */
using RalbeTia.Models;
using RalbeTia.GameConfig;
using System.Collections.Generic;
using DG.Tweening;

using UnityEngine;
public class IllstrateHandbookMenuLogic : URMenuBase {

    //筛选条件
    List<int> lastCondion_Level = null;
    List<int> lastCoindin_Type = null;
    /// <summary>
    /// Pairs the level list and the type list, in that order, by reference. Selecting builds new
    /// list objects, so this pair only sees new choices after it is rebuilt on "Sure".
    /// </summary>
    List<List<int>> FilterConditon = null;

    public GameObject FilterMenu;

    //记录

    private int nowSelect_Level;
    /// <summary>
    /// Index of the highlighted button in each group, where 0 means all. It is compared before any
    /// change, so repeating the current choice does nothing.
    /// </summary>
    private int nowSelect_Type;
    //按钮状态样式
    public Sprite[] btnColor;
    //按钮 
    public UI2DSprite[] levelBtn;
    public UI2DSprite[] typeBtn;

    //   背景颜色改变
    public GameObject[] level;
    /// <summary>
    /// Highlight objects indexed like the buttons. level needs at least six entries and type at
    /// least five, because the color methods loop over those counts.
    /// </summary>
    public GameObject[] type;
    public override void onStart()
    {
        base.onStart();
        startSetEquip();
    }
    void startSetEquip()
    {
        lastCondion_Level = new List<int>() { 0, 1, 2, 3, 4};
        lastCoindin_Type = new List<int>() { 0,1,2,3};

        FilterConditon = new List<List<int>>() { lastCondion_Level, lastCoindin_Type };

        nowSelect_Level = 0;
        nowSelect_Type = 0;

        LevelBtnColor(0);
        TypeBtnColor(0);
    }


    public override void OnClick(GameObject btn)
    {
        // Clicks are ignored entirely while OnClickEnable is false, before the base handler runs.
        if (!OnClickEnable) return;
        base.OnClick(btn);

        switch (btn.name)
        {
            case "allLevel":
                SelectLevel(0);
                break;

            case "btnLv1":
                SelectLevel(1);
                break;

            case "btnLv2":
                SelectLevel(2);
                break;

            case "btnLv3":
                SelectLevel(3);
                break;

            case "btnLv4":
                SelectLevel(4);
                break;

            case "btnLv5":
                SelectLevel(5);
                break;

            case "allType":
                SelectType(0);
                break;

            case "btnType1":
                SelectType(1);
                break;

            case "btnType2":
                SelectType(2);
                break;

            case "btnType3":
                SelectType(3);
                break;

            case "btnType4":
                SelectType(4);
                break;


            case "btnFiltrate":
                FilterMenu.SetActive(true);
                break;

            case "Sure":

                // Rebuilt here because SelectLevel and SelectType swap in new list objects rather
                // than editing the old ones.
                FilterConditon = new List<List<int>>() { lastCondion_Level, lastCoindin_Type };
                FilterMenu.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Maps a button index to filter values: 0 selects all levels 0 to 4, and button k selects only
    /// k-1. For example, btnLv3 passes 3 and produces the list {2}.
    /// </summary>
    private void SelectLevel(int num)
    {
        if(nowSelect_Level!=num)
        {
            switch (num)
            {
                case 0:
                    lastCondion_Level = new List<int>() { 0, 1, 2, 3, 4};
                    break;
                case 1:
                    lastCondion_Level = new List<int>() {0 };
                    break;
                case 2:
                    lastCondion_Level = new List<int>() { 1 };
                    break;
                case 3:
                    lastCondion_Level = new List<int>() { 2 };
                    break;
                case 4:
                    lastCondion_Level = new List<int>() { 3 };
                    break;
                case 5:
                    lastCondion_Level = new List<int>() { 4 };
                    break;
            }

            LevelBtnColor(num);

            nowSelect_Level = num;
        }
    }
    /// <summary>
    /// Same scheme for types: 0 gives all of 0 to 3, and button k gives {k-1}, so btnType4 passes 4
    /// and produces {3}.
    /// </summary>
    private void SelectType(int num)
    {
        if (nowSelect_Type != num)
        {
            switch (num)
            {
                case 0:
                    lastCoindin_Type = new List<int>() { 0, 1, 2, 3 };
                    break;
                case 1:
                    lastCoindin_Type = new List<int>() { 0 };
                    break;
                case 2:
                    lastCoindin_Type = new List<int>() { 1 };
                    break;
                case 3:
                    lastCoindin_Type = new List<int>() { 2 };
                    break;
                case 4:
                    lastCoindin_Type = new List<int>() { 3 };
                    break;
            }

            TypeBtnColor(num);

            nowSelect_Type = num;
        }


    }

    /// <summary>
    /// Turns on only the highlight at index num and turns off the other five. num must stay below
    /// the array length.
    /// </summary>
    void LevelBtnColor(int num)
    {
        for(int i=0;i<6;i++)
        {
            if(num==i)
            {
                level[num].SetActive(true);
                continue;
            }
            level[i].SetActive(false);
        }
    }


    void TypeBtnColor(int num)
    {
        for (int i = 0; i < 5; i++)
        {
            if (num == i)
            {
                type[num].SetActive(true);
                continue;
            }
            type[i].SetActive(false);
        }
    }

}
