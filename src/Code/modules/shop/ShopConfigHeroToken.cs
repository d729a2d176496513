/*
 * Plain data holder for a token shop: box price, box discount and the list of shop items.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopConfigHeroToken
{
    public int boxPrice { get; set; }
    public int boxDiscount { get; set; }

    public List<TokenItemData> shopItems { get; set; }
}
