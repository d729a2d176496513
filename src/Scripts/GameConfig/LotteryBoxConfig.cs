/*
 * Lottery box prices and rules fetched from the server by BuildInstance through
 * URRestClient.getLotteryBoxAll. Inited turns true once a successful response has been parsed into
 * instance. IsFree uses the user's lottery box data to decide whether the next gold or diamond
 * draw is free. CanGetBox checks whether the user can afford a single or continuous draw, and
 * ApplyCost deducts fragment items for a mystery box.
 */
using RestSharp.Deserializers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RalbeTia.Models;
using Random = UnityEngine.Random;

namespace RalbeTia.GameConfig
{
    public class LotteryBoxConfig
    {
        private static LotteryBoxConfig instance;
        public static bool Inited = false;
        public static LotteryBoxConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    // Returns at once. instance is set only by a successful callback, so until
                    // then this returns null, and each such read starts another request.
                    RMDEMO_Manager.Instance.StartCoroutine(BuildInstance());
                }
                return instance;
            }
        }

        public int GoldCost { get; set; }
        public float GoldDiscount { get; set; }
        public int DiamondCost { get; set; }
        public float DiamondDiscount { get; set; }
        public int FragItemID { get; set; }
        public int FragCost { get; set; }
        public sbyte GoldBoxLotteryTimes { get; set; }
        public int ContinuousTimes { get; set; }

        public static IEnumerator BuildInstance()
        {
            if (instance == null)
            {
                yield return URRestClient.Instance.StartCoroutine(URRestClient.Instance.getLotteryBoxAll(delegate (CommonResult result)
                {
                    if (result.Success)
                    {
                        instance = new LotteryBoxConfig();
                        JsonDeserializer jsonDeserializer = new JsonDeserializer();
                        instance = jsonDeserializer.Deserialize<LotteryBoxConfig>(result.Message);
                        Inited = true;
                    }
                }));
            }
        }

        public bool IsFree(LotteryBOX boxType)
        {
            int now = SparkExtensions.toUnixtimestamp(ClientTime.Now);
            bool isFree = false;
            switch (boxType)
            {
                case LotteryBOX.GOLDBOX:
                    // A gold box is free only while gbLastTimes is above 0 and gbNextTime has been
                    // reached. A diamond box only needs dbNextTime to be reached. Any other box
                    // type is never free.
                    isFree = UserData.Instance.lotteryBoxData.gbLastTimes > 0 && !(UserData.Instance.lotteryBoxData.gbNextTime > now);
                    break;
                case LotteryBOX.DIAMONDBOX:
                    isFree = UserData.Instance.lotteryBoxData.dbNextTime <= now;
                    break;
            }
            return isFree;
        }

        public bool CanGetBox(LotteryBOX boxType, bool isContinuous, int itemid = 0)
        {
            bool res = true;
            switch (boxType)
            {
                case LotteryBOX.GOLDBOX:
                    if (!IsFree(boxType))
                    {
                        // A paid continuous draw costs cost × ContinuousTimes × discount. For
                        // example, GoldCost 100, ContinuousTimes 10 and GoldDiscount 0.9 need 900
                        // gold, while a single paid draw needs GoldCost. The diamond branch
                        // follows the same rule.
                        res = UserData.Instance.gold >= (isContinuous ? (Instance.GoldCost * Instance.ContinuousTimes * Instance.GoldDiscount) : Instance.GoldCost);
                    }
                    else if (isContinuous)
                    {
                        // A free box covers only a single draw. A continuous draw still needs the
                        // discounted total, while a single free draw passes without checking gold.
                        res = UserData.Instance.gold >= Instance.GoldCost * Instance.ContinuousTimes * Instance.GoldDiscount;
                    }
                    break;
                case LotteryBOX.DIAMONDBOX:
                    if (!IsFree(boxType))
                    {
                        res = UserData.Instance.diamond >= (isContinuous ? (Instance.DiamondCost * Instance.ContinuousTimes * Instance.DiamondDiscount) : Instance.DiamondCost);
                    }
                    else if (isContinuous)
                    {
                        res = UserData.Instance.diamond >= Instance.DiamondCost * Instance.ContinuousTimes * Instance.DiamondDiscount;
                    }
                    break;
                case LotteryBOX.MYSTERYBOX:
                    // A mystery box needs a nonzero item id and an owned stack of that item
                    // holding at least FragCost pieces.
                    if (itemid == 0)
                    {
                        res = false;
                    }
                    else
                    {
                        // SingleOrDefault throws InvalidOperationException if Items holds two
                        // entries with this itemId.
                        ItemData item = UserData.Instance.Items.SingleOrDefault(s => s.itemId == itemid);
                        if (item == null)
                        {
                            res = false;
                        }
                        else
                        {
                            if (item.count < Instance.FragCost)
                            {
                                res = false;
                            }
                        }
                    }
                    break;
                default:
                    res = false;
                    break;
            }

            return res;
        }

        public bool ApplyCost(LotteryBOX boxType, bool isContinuous, int itemid = 0)
        {
            switch (boxType)
            {
                case LotteryBOX.MYSTERYBOX:
                    ItemData item = UserData.Instance.Items.SingleOrDefault(s => s.itemId == itemid);
                    if (item != null)
                    {
                        // Deducts FragCost without checking the count, so CanGetBox must be called
                        // first. Gold and diamond boxes are not charged here, and the method
                        // always returns false.
                        item.count -= FragCost;
                    }
                    break;
            }
            return false;
        }
    }
}
