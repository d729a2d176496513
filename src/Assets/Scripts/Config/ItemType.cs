// Item numbers the shop menus name as ItemType.X: token is the item id of the badge (10004, the token shop's
// currency, as UIShowTokenCostItem's ITEM_TOKEN_ID); Badge and Card are OneItem.type values (the badge coins,
// ItemConfig.ItemType.PVPImprint, and the month cards, ITEMSTYPES.VIP_CARD), whose count the conversion bar hides.
public static class ItemType
{
    public const int token = 10004;
    public const int Badge = 5;
    public const int Card = 39;
}
