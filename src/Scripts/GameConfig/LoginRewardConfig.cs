/*
 * Daily login reward table fetched from the server by buildInstance through
 * URRestClient.getDailyCheckAll. The JSON fills reward, start, end, ver and diamond. build then
 * turns each reward entry into a OneReward holding a loot id and an optional color, and clears the
 * user's check-in progress when ver differs from the saved version. getCheckRewards and getColor
 * look rewards up by day, and IsTodayChecked compares the last check-in date with today's date.
 */
using RestSharp.Deserializers;
using System;
using System.Collections;
using System.Collections.Generic;
using RalbeTia.Models;

namespace RalbeTia.GameConfig
{
    public class LoginRewardConfig
    {
        private static List<BagItem> empty = new List<BagItem>();

        private static LoginRewardConfig instance;
        public static LoginRewardConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    // Starts the request and returns at once. instance is set only by a successful
                    // callback, so reads before then return null, and each such read starts
                    // another request.
                    RMDEMO_Manager.Instance.StartCoroutine(buildInstance());
                }

                return instance;
            }
        }

        public Dictionary<string, List<int>> reward { get; set; }
        public DateTime start { get; set; }
        public DateTime end { get; set; }
        public int ver { get; set; }

        public int diamond { get; set; }

        private List<OneReward> AllRewards { get; set; }

        private void build()
        {
            AllRewards = new List<OneReward>();
            foreach (KeyValuePair<string, List<int>> item in reward)
            {
                OneReward one = new OneReward();
                // Each reward list needs at least one element, the loot id. A second element, if
                // present, is the color; otherwise color stays 0.
                one.rewardID = item.Value[0];
                if (item.Value.Count > 1)
                {
                    one.color = item.Value[1];
                }
                AllRewards.Add(one);
            }
            // A new table version resets checkin to 0 and stores the version, cast to byte.
            if (ver != UserData.Instance.checkInData.ver)
            {
                UserData.Instance.checkInData.checkin = 0;
                UserData.Instance.checkInData.ver = (byte)ver;
            }
        }

        public static IEnumerator buildInstance()
        {
            if (instance == null)
            {
                yield return URRestClient.Instance.StartCoroutine(URRestClient.Instance.getDailyCheckAll(result =>
                {
                    if (result.Success)
                    {
                        instance = new LoginRewardConfig();
                        JsonDeserializer jsonDeserializer = new JsonDeserializer();
                        LoginRewardConfig tmp = jsonDeserializer.Deserialize<LoginRewardConfig>(result.Message);
                        instance = tmp;
                        instance.build();
                    }
                }));
            }
        }

        public int Count()
        {
            return reward.Count;
        }

        //一次资源描述
        public RewardResult getCheckRewards(int checkDay)
        {
            RewardResult rewardResult = new RewardResult();
            rewardResult.Equips = new List<EquipData>();
            rewardResult.Rewards = new List<BagItem>();

            // checkDay is zero-based here. With 7 rewards, days 0 to 6 give loot from LootConfig,
            // and any other value gives empty lists.
            if (checkDay >= 0 && checkDay < Count())
            {
                rewardResult.Rewards = LootConfig.Instance.GetLootItem(AllRewards[checkDay].rewardID);
            }

            return rewardResult;
        }


        //获取今日的color
        public int getColor(int checkDay)
        {
            // Unlike getCheckRewards, this is one-based: with 7 rewards, checkDay 7 reads
            // AllRewards[6], while 0 or 8 returns -1.
            if (checkDay > 0 && checkDay <= Count())
            {
                return AllRewards[checkDay - 1].color;
            }

            return -1;
        }

        //获取是否是已签到
        public static bool IsTodayChecked()
        {
            DateTime now = ClientTime.Now;
            DateTime lastCheckTime = SparkExtensions.FromUnixTime(DateTime.MinValue, UserData.Instance.checkInData.last);
            return now.Date == lastCheckTime.Date;
        }
    }

    public class OneReward
    {
        public int rewardID { get; set; }
        public int color { get; set; }
    }
}
