/*
 * Describes one token shop entry: which item, how many, its price and discount, and the shop
 * column it belongs to. Type and Column cast the raw ints to the enums without checking, so a
 * value outside either enum still casts, to an unnamed enum value.
 */
using UnityEngine;

public class TokenItemData {

    public int id { get; set; }
    public int type { get; set; }
    public int item { get; set; }
    public int quantity { get; set; }
    public int discount { get; set; }
    public int price { get; set; }

    public bool isSale { get; set; }
    public int column { get; set; }

    public ItemType Type
    {
        get { return (ItemType)type; }
    }
    public ColumnType Column
    {
        get { return (ColumnType)column; }
    }

    public enum ItemType
    {
        Hero = 1, //英雄
        Pet = 2, //宠物卡
        PetEvoMat = 3, //宠物升阶用品
        PropEvoCoreMat = 4, //时装升阶核心材料
        PropEvoNormalMat = 5, //时装升阶普通材料
        Equip = 6 //限定英雄的头饰
    }

    public enum ColumnType
    {
        Limit = 1, //限时特价
        Hot = 2, //热门个性时装专场
        Prop = 3, //神秘时装班长专属
        LuckyBtn = 4, //每日一抽(一定抽到)
    }
}
