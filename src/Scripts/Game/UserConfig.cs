/*
 * Holds JSON-backed settings and lookup tables, each cached in a static instance that is built on
 * first access. UserConfig keeps the player's settings in a single Config entry under key "0". It
 * loads that entry from PlayerPrefsManager and keeps changes in memory until localSave writes them
 * back. The first-week reward, bounty, equip-up and rift-display tables deserialize config files
 * and register their Reload with ConfigTool so they can be rebuilt later. WeekRewardConfig is
 * fetched from the server by a coroutine, and its per-day button state combines the registration
 * date, today's date and a bit mask of check-ins read through ByteTools and DateTimeTools.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RestSharp.Deserializers;
using RestSharp.Serializers;
using Spark;
using UnityEngine;
using RalbeTia.Models;
using UnityEngine.UI;

namespace RalbeTia.GameConfig
{
	/// <summary>
	/// 每次都用这个类实例化，本类指向当前用户的配置
	/// 对不同的服务器配置信息不同
	/// </summary>
    public class UserConfig : Dictionary<string, Config>
    {
        /// <summary>
        /// Shared cache that backs every read and is the dictionary localSave serializes, whichever
        /// instance the method is called on.
        /// </summary>
        private static UserConfig instance;
        /// <summary>
        /// The PlayerPrefs key that Instance reads and localSave writes, so the two must stay the
        /// same.
        /// </summary>
        private static string saveKey = "UserConfig";
        public static UserConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    JsonDeserializer deserializer = new JsonDeserializer();

                    try
                    {
                        // Any exception here, such as a missing or malformed stored string, falls
                        // through to the default below.
                        instance = deserializer.Deserialize<UserConfig>(SparkSingleton<PlayerPrefsManager>.Instance.GetString(saveKey));
                    }
                    catch
                    {
                        // The default has one entry "0" with Normal mode, both volumes at 0.5,
                        // Right control and hearts ON. It lives only in memory until localSave is
                        // called.
                        instance = deserializer.Deserialize<UserConfig>("{\"0\":{\"PVEMode\":0,\"BgmVolume\":0.5,\"SoundVolume\":0.5,\"ControlMode\":0,\"CanRecieveHerart\":0}}"); //第一次创建
                    }
                }
                return instance; 
            }
        }

        /// <summary>
        /// Persists the current settings: it copies every entry of the static instance into a plain
        /// dictionary, serializes it to JSON and stores it under saveKey.
        /// </summary>
        public void localSave()
        {
            JsonSerializer serialiser = new JsonSerializer();
            Dictionary<string, object> dic = new Dictionary<string, object>();
            foreach (var Item in instance)
            {
                dic.Add(Item.Key, Item.Value);
            }
            SparkSingleton<PlayerPrefsManager>.Instance.SetString(saveKey, serialiser.Serialize(dic));
        }

        #region 游戏难度模式
        /// <summary>
        /// 除burst世界 是否为真正的困难模式
        /// </summary>
        /// <returns></returns>
        public bool IsHardMode()
        {
            // Every setting lives in the entry keyed "0". Each accessor creates that entry on
            // demand, and fields not set in the initializer start at zero.
            string key = "0";
            if (!ContainsKey(key))
            {
                Add(key, new Config { PVEMode = (int)GameMode.Normal });
            }
            // Any mode other than Normal counts, so both Hard and Mist return true.
            return this[key].PVEMode != (int)GameMode.Normal;
        }

        public void SetPVEMode(GameMode mode)
        {
            string key = "0";
            if (!ContainsKey(key))
            {
                // The entry is created with the mode already set; the assignment below then
                // rewrites the same value.
                Add(key, new Config { PVEMode = (int)mode });
            }
            this[key].PVEMode = (int)mode;
        }

        /// <summary>
        /// 只有困难模式
        /// </summary>
        public bool IsOnlyHardMode
        {
            get
            {
                return IsPVEMode(GameMode.Hard);
            }
        }

        /// <summary>
        /// 迷雾模式
        /// </summary>
        public bool IsMistMode
        {
            get
            {
                return IsPVEMode(GameMode.Mist);
            }
        }

        /// <summary>
        /// 单人模式
        /// 其他情况只有在普通世界能触发（伙伴战报任务，其他地方都会将将模式置为普通）
        /// </summary>
        public bool IsNormalMode
        {
            get
            {
                return IsPVEMode(GameMode.Normal);
            }
        }

        /// <summary>
        /// Shared check behind IsOnlyHardMode, IsMistMode and IsNormalMode. A missing entry is
        /// created as Normal, so on a fresh entry IsNormalMode is true and the other two are false.
        /// </summary>
        private bool IsPVEMode(GameMode mode)
        {
            string key = "0";

            if (!ContainsKey(key))
            {
                Add(key, new Config { PVEMode = (int)GameMode.Normal });
            }
            return this[key].PVEMode == (int)mode;
        }

        /// <summary>
        /// These numeric values are what Config.PVEMode stores and what the saved JSON holds.
        /// </summary>
        public enum GameMode
        {
			Normal = 0,
			Hard = 1,
			Mist = 2,
        }
        #endregion

        public int ControlMode
        {
            get
            {
                string key = "0";
                if (!ContainsKey(key))
                {
                    // Right is enum value 0. An entry created here also leaves both volumes at 0.
                    Add(key, new Config { ControlMode = (int)PlayerControlMode.Right, });
                }
                return this[key].ControlMode;
            }
            set
            {
                string key = "0";
                if (!ContainsKey(key))
                {
                    Add(key, new Config { ControlMode = value, });
                }
                this[key].ControlMode = value;
            }
        }

        public enum PlayerControlMode
        {
            Right,
            Left,
        }

        public float GetBgmVolume()
        {
            string key = "0";
            if (!ContainsKey(key))
            {
                // Creating the entry here sets both volumes to 0.5, the same as the fallback JSON
                // in Instance.
                Add(key, new Config { BgmVolume = 0.5f, SoundVolume = 0.5f });
            }
            return this[key].BgmVolume;
        }

        /// <summary>
        ///设置音量 volume 0.0 - 1.0
        /// </summary>
        /// <param name="volume"></param>
        public void SetBgmVolume(float volume)
        {
            // Clamps to 0..1, so 1.4 is stored as 1 and -0.2 as 0.
            volume = Mathf.Clamp01(volume);
            string key = "0";
            if (!ContainsKey(key))
            {
                // An entry created here sets only BgmVolume, so its SoundVolume starts at 0.
                Add(key, new Config { BgmVolume = volume, });
            }
            this[key].BgmVolume = volume;
        }

        public float GetSoundVolume()
        {
            string key = "0";
            if (!ContainsKey(key))
            {
                Add(key, new Config { BgmVolume = 0.5f, SoundVolume = 0.5f });
            }
            return this[key].SoundVolume;
        }

        public void SetSoundVolume(float volume)
        {
            volume = Mathf.Clamp01(volume);
            string key = "0";
            if (!ContainsKey(key))
            {
                // An entry created here sets only SoundVolume, so its BgmVolume starts at 0.
                Add(key, new Config { SoundVolume = volume, });
            }
            this[key].SoundVolume = volume;
        }

        #region 接受好友红心
        public enum ReciveOnOff
        {
            ON,
            OFF,
        }

        /// <summary>
        /// Stored as an int using ReciveOnOff values: ON is 0 and OFF is 1, so the default of ON
        /// matches the 0 in the fallback JSON.
        /// </summary>
        public int CanRecieveHerart
        {
            get
            {
                string key = "0";
                if (!ContainsKey(key))
                {
                    Add(key, new Config { CanRecieveHerart = (int)ReciveOnOff.ON, });
                }
                return this[key].CanRecieveHerart;
            }
            set
            {
                string key = "0";
                if (!ContainsKey(key))
                {
                    Add(key, new Config { CanRecieveHerart = value, });
                }
                this[key].CanRecieveHerart = value;
            }
        }
        #endregion

        public Sprite GetUserImg()
        {
            // The icon choice is stored per user id under "<id>SetImg". The int read here is
            // turned into a string to look up the face icon.
            string key = UserData.Instance.id + "SetImg";
            int index = SparkSingleton<PlayerPrefsManager>.Instance.GetInt(key);
            return SparkSingleton<PreLoadManager>.Instance.GetPlayerFaceIcon(index.ToString());
        }
    }

	/// <summary>
	/// 配置单
	/// </summary>
    public class Config
    {
        /// <summary>
        /// 0:普通模式，世界之语不开启
        /// 1:困难模式，开启世界之语
        /// </summary>
        public int PVEMode
        { get; set; }

        /// <summary>
        /// 背景音乐音量
        /// </summary>
        public float BgmVolume
        { get; set; }

        /// <summary>
        /// 音效音量
        /// </summary>
        public float SoundVolume
        { get; set; }

        /// <summary>
        /// 左右手操作
        /// </summary>
        public int ControlMode
        { get; set; }

        /// <summary>
        /// 接受好友红心
        /// </summary>
        public int CanRecieveHerart
        { get; set; }
    }
    
    public class FirstWeekSignData
    {
        public bool IsCheck { get; set; }
        public bool IsFinish { get; set; }
        public int ToDays { get; set; }
    }
    

	/// <summary>
	/// 文件 	半个月奖励 id显示道具icon
	/// </summary>
    public class FirstWeekRewardConfig : Dictionary<string, OneFirstWeekReward>
    {
        public static FirstWeekRewardConfig instance;
        public static FirstWeekRewardConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    Reload();
                    // Registers Reload under "firstWeekReward" so ConfigTool can rebuild the
                    // table. Registration happens only on the first access, when instance is still
                    // null.
                    ConfigTool.AddReloadFun("firstWeekReward", Reload);
                }
                return instance;
            }
        }

        private static void Reload()
        {
            JsonDeserializer deserializer = new JsonDeserializer();
            string resultString = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("firstWeekReward");
            instance = deserializer.Deserialize<FirstWeekRewardConfig>(resultString);
        }

        /// <summary>
        /// Returns null when the id has no entry.
        /// </summary>
        public OneFirstWeekReward Get(int Id)
        {
            string id = Id.ToString();
            if (ContainsKey(id))
            {
                return this[id];
            }
            return null;
        }
    }
    
    public class OneFirstWeekReward
    {
        public int item
        { get; set; }
        public int quantity
        { get; set; }
    }

    public class ActivityNotice
    {
        public string title
        { get; set; }
        public string name
        { get; set; }
        public string des
        { get; set; }
    }
    
    public class WeekRewardConfig : Dictionary<string, OneOfWeekRewads>
    {
        private static WeekRewardConfig instance;
        /// <summary>
        /// Set to true only after a successful server response has been deserialized. Callers can
        /// check it because Instance may still be null.
        /// </summary>
        public static bool Inited = false;
        public static WeekRewardConfig Instance
        {
            get
            {
                if(instance == null)
                {
                    // Starts the download and returns at once, so this read returns null. Later
                    // reads return the table once the request has succeeded.
                    SparkSingleton<RMDEMO_Manager>.Instance.StartCoroutine(BuildWeekRewardInstance());
                }
                return instance;
            }
        }
        public static IEnumerator BuildWeekRewardInstance()
        {
            if(instance == null)
            {
                // Waits for the week-check request. On failure, instance stays null and Inited
                // stays false.
                yield return SparkSingleton<URRestClient>.Instance.StartCoroutine(SparkSingleton<URRestClient>.Instance.getWeekCheckAll((CommonResult result)=>
                {
                    if (result.Success)
                    {
                        instance = new WeekRewardConfig();
                        JsonDeserializer deserializer = new JsonDeserializer();
                        var config = deserializer.Deserialize<WeekRewardConfig>(result.Message);
                        instance = config;
                        Inited = true;
                    }
                }));
            }
        }

        /// <summary>
        /// The key must exist, because the indexer throws for a missing key. It returns null when
        /// the item and quantity lists differ in length; otherwise it pairs them by position into
        /// BagItems.
        /// </summary>
        public List<BagItem> GetReward(int index)
        {
            string key = index.ToString();
            List<BagItem> list = new List<BagItem>();
            if (this[key].item.Count != this[key].quantity.Count)
            {
                return null;
            }

            for (int i = 0; i < this[key].item.Count; i++)
            {
                BagItem item = new BagItem();
                item.id = this[key].item[i];
                item.quantity = this[key].quantity[i];
                list.Add(item);
            }
            return list;
        }

        public bool CanCheck()
        {
            // Checks days 1 to 7 and returns true as soon as any day is claimable today.
            for (int i = 0; i < 7; i++)
            {
                if (GetButtonType(i + 1) == WeekCheckBtnType.CanGet)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The day is clamped to 1..7. The result depends on how many calendar days have passed
        /// since registration, counted from 1, and on that day's check-in bit.
        /// </summary>
        public WeekCheckBtnType GetButtonType(int day)
        {
            day = Mathf.Clamp(day, 1, 7);
            int tNow = ClientTime.Now.toUnixtimestamp();
            string sToday = DateTime.MinValue.FromUnixTime(tNow).ToLongDateString();
            string sRegisterTime = DateTime.MinValue.FromUnixTime(UserData.Instance.registerTime).ToLongDateString();
            var weekCheckData = UserData.Instance.weekCheckData;
            if (weekCheckData == null)
            {
                SparkLog.Log("Error:UserData.Instance.weekCheckData为空");
                return WeekCheckBtnType.None;
            }
            // Registering today gives 1. Because DaySpan returns an absolute value by default,
            // this is never below 1.
            int dayOfWeek = DateTimeTools.DaySpan(UserData.Instance.registerTime, tNow) + 1;
            if (dayOfWeek > 7)
            {
                // After the first week, every day reports Miss.
                return WeekCheckBtnType.Miss;
            }
            // Bit i+1 of weekCheckStr marks day i+1 as checked in, with bit 1 being the lowest
            // bit.
            bool[] b = new bool[dayOfWeek];
            for (int i = 0; i < dayOfWeek; i++)
            {
                b[i] = ByteTools.GetBit(weekCheckData.weekCheckStr, i + 1);
            }
            int result = 0;
            // Worked example with dayOfWeek 3: day 4 gives TomGet; days 5 to 7 give None; day 3
            // gives Got if its bit is set, otherwise CanGet; days 1 and 2 give Got if set,
            // otherwise Miss.
            if (dayOfWeek + 1 == day)
            {
                result = 4; //明天可领取
            }
            else if (dayOfWeek < day)
            {
                result = 0;
            }
            else if (dayOfWeek == day)
            {
                result = b[dayOfWeek - 1] ? 1 : 3;
            }
            else
            {
                result = b[day - 1] ? 1 : 2;
            }
            return BtnType(result);
        }

        /// <summary>
        /// Maps the internal codes from GetButtonType: 1 is Got, 2 is Miss, 3 is CanGet, 4 is
        /// TomGet, and anything else, including 0, is None.
        /// </summary>
        private WeekCheckBtnType BtnType(int code)
        {
            switch (code)
            {
                case 1:
                    return WeekCheckBtnType.Got;
                case 2:
                    return WeekCheckBtnType.Miss;
                case 3:
                    return WeekCheckBtnType.CanGet;
                case 4:
                    return WeekCheckBtnType.TomGet;
                default:
                    return WeekCheckBtnType.None;
            }
        }

        #region 没用上，不加说明
        public static bool getTodayCheckable()
        {
            // Returns whether today's check-in bit is still unset, and returns false once the
            // first week has passed.
            int dayOfWeek = DateTimeTools.DaySpan(UserData.Instance.registerTime, ClientTime.Now.toUnixtimestamp()) + 1;
            if (dayOfWeek > 7 || dayOfWeek < 0)
            {
                return false;
            }
            bool[] b = new bool[dayOfWeek];
            var weekCheckData = UserData.Instance.weekCheckData;
            for (int i = 0; i < dayOfWeek; i++)
            {
                b[i] = ByteTools.GetBit(weekCheckData.weekCheckStr, i + 1);
            }
            return !b[dayOfWeek - 1];
        }
        #endregion
    }

	/// <summary>
	/// item包含的物品id  quantity物品数量
	/// </summary>
    public class OneOfWeekRewads
    {
        public List<int> item
        { get; set; }
        public List<int> quantity
        { get; set; }
    }
    
    public class WeekPerDayReward
    {
        public List<int> item
        { get; set; }
        public List<int> quantity
        { get; set; }
    }

    #region 定位到用时看源码
    // bit位结构
    public class ByteTools
    {
        ///<summary>
        /// Set specified bit.
        /// First bit indexed by 1.
        /// </summary>
        public static byte SetBit(byte data, int index, bool flag)
        {
            // Index 1 is the lowest bit. For example, SetBit(0, 3, true) gives 0000 0100, and
            // clearing it again uses AND with the inverted mask.
            if (index > 8 || index < 1)
            {
                throw new System.ArgumentOutOfRangeException();
            }
            // if index = 1, return 0000 0001
            byte bits = (byte)(1 << (index - 1));

            return flag ? (byte)(data | bits) : (byte)(data & ~bits);
        }
        /// <summary>
        /// Get specified bit.
        /// First bit indexed by 1.
        /// </summary>
        public static bool GetBit(byte data, int i)
        {
            if (i < 1 || i > 8)
            {
                throw new System.ArgumentOutOfRangeException();
            }
            // 右移 左移 变成1则为true
            i = 9 - i;
            return ((byte)(data << (i - 1)) >> 7) > 0 ? true : false;
        }

    }
    #endregion

    public class DateTimeTools
    {
        /// <summary>
        /// 计算两个时间点相隔几天
        /// </summary>
        /// <param name="before"></param>
        /// <param name="after"></param>
        /// <param name="returnAbs"></param>
        /// <returns></returns>
        public static int DaySpan(int before, int after, bool returnAbs = true)
        {
            // Both timestamps are cut to their calendar date before subtracting. So 23:59 and
            // 00:01 on the next day are 1 day apart, and two times on the same date are 0 apart.
            var datetime1 = DateTime.MinValue.FromUnixTime(before);
            DateTime datetime1New = new DateTime(datetime1.Year, datetime1.Month, datetime1.Day);
            var datetime2 = DateTime.MinValue.FromUnixTime(after);
            DateTime datetime2New = new DateTime(datetime2.Year, datetime2.Month, datetime2.Day);
            int days = datetime2New.Subtract(datetime1New).Days;//得出之间的天数
            // With returnAbs false the result is negative when "after" is earlier than "before";
            // by default only the size of the gap is returned.
            if (returnAbs)
            {
                days = days < 0 ? -days : days;
            }
            return days;
        }

        /// <summary>
        /// 计算两个时间点相隔几天
        /// </summary>
        /// <param name="beforeDT"></param>
        /// <param name="afterDT"></param>
        /// <param name="returnAbs"></param>
        /// <returns></returns>
        public static int DaySpan(DateTime beforeDT, DateTime afterDT, bool returnAbs = true)
        {
            // The same date-only difference as the timestamp overload, taken on the Year, Month
            // and Day of the given DateTimes.
            DateTime datetime1New = new DateTime(beforeDT.Year, beforeDT.Month, beforeDT.Day);
            DateTime datetime2New = new DateTime(afterDT.Year, afterDT.Month, afterDT.Day);
            int days = datetime2New.Subtract(datetime1New).Days;//得出之间的天数
            if (returnAbs)
            {
                days = days < 0 ? -days : days;
            }
            return days;
        }
    }


    public class bountyConfig : Dictionary<string, OneBounty>
    {

        private static bountyConfig instance;
        public static bountyConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    Reload();
                    ConfigTool.AddReloadFun("bounty", Reload);
                }
                return instance;
            }
        }
        private static void Reload()
        {
            JsonDeserializer deserializer = new JsonDeserializer();
            string resultString = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("bounty");
            instance = deserializer.Deserialize<bountyConfig>(resultString);
        }
        /// <summary>
        /// Looks up by the type id as a string and returns null when there is no entry.
        /// </summary>
        public OneBounty get(int typeId)
        {
            if (ContainsKey(typeId.ToString()))
            {

                return this[typeId.ToString()];
            }
            else
            {
                return null;
            }
        }


    }

  
    /// <summary>
	/// cost货币类型 costValue需要货币value   rewardValue魂晶数   extraReward额外奖励
	/// </summary>
    public class OneBounty
    {
        public int cost
        { get; set; }
        public int costValue
        { get; set; }
        public List<int> rewardValue
        { get; set; }
        public int extraReward
        { get; set; }
    }

	/// <summary>
	/// 文件equipUp 	quality稀有度 enchant 胆量 : 强化材料消耗多少货币
	/// </summary>
    public class EquipUpConfig : Dictionary<string, Dictionary<string, int>>
    {
        /// <summary>
        /// The list and the dictionary hold the same three item ids; the dictionary pairs each id
        /// with a number.
        /// </summary>
        public static List<int> ExpMaterail = new List<int> { 10011, 10012, 10013 };
        public static Dictionary<int, int> ExpMaterialDic = new Dictionary<int, int> { { 10011, 5 }, { 10012, 50 }, { 10013, 500 } };
        private static EquipUpConfig instance;
        public static EquipUpConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    Reload();
                    ConfigTool.AddReloadFun("equipUp_new", Reload);
                }
                return instance;
            }
        }
        private static void Reload()
        {
            JsonDeserializer deserializer = new JsonDeserializer();
            string resultString;
            // When running as a server the text comes from ConfigTool, otherwise from the cached
            // config file through PlayerPrefsManager.
            if (SparkNetwork.isServer)
            {
                resultString = ConfigTool.GetConfigText("equipUp_new");
            }
            else
            {
                resultString = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("equipUp_new");
            }
            instance = deserializer.Deserialize<EquipUpConfig>(resultString);
        }
        public int Get(int quality, int enchant)
        {
            string qu = quality.ToString();
            string ec = enchant.ToString();
            // The outer key is quality and the inner key is enchant. It returns -1 when either one
            // is missing.
            if (ContainsKey(qu) && this[qu].ContainsKey(ec))
            {
                return this[qu][ec];
            }
            else
            {
                return -1;
            }
        }
    }
}//end of namespace

public class nameRamdonConfig : Dictionary<string, oneName>
{
    private static nameRamdonConfig instance;
    public static nameRamdonConfig Instance
    {
        get
        {
            if (instance == null)
            {
                JsonDeserializer deserializer = new JsonDeserializer();
                // Loaded once from ConfigTool text; unlike the tables above, no reload function is
                // registered.
                instance = deserializer.Deserialize<nameRamdonConfig>(ConfigTool.GetConfigText("nameRamdon"));
            }
            return instance;
        }
    }
    public oneName GetOnePetSpecData(string key)
    {
        if (ContainsKey(key))
        {
            return this[key];
        }
        return null;
    }
    
    /// <summary>
    /// Returns the word list stored for the key, or null when the key is absent.
    /// </summary>
    public List<string> GetMeNameBox(string key)
    {
        if (  ContainsKey(key) )
        {
            return this[key].param;
        }
        return null;
    }

    /// <summary>
    /// 这个方法不完善，和之后策划提出的要求有点出入，不过每次都要随机名字真的不好
    /// </summary>
    public string pleaseGivemeAName(bool isAi)
    { 
        string nameStr;

        // Random.Range with ints excludes the upper bound, so each index falls in 0..Count-1. AI
        // names join one word from "aiF" with one from "aiL". User names join one word each from
        // "userF", "userM", "userL1" and "userL2".
        if (isAi)
        {
            int r = UnityEngine.Random.Range(0, GetMeNameBox("aiF").Count);
            string NameF = GetMeNameBox("aiF")[r];

            r = UnityEngine.Random.Range(0, GetMeNameBox("aiL").Count);
            string NameL = GetMeNameBox("aiL")[r];

            nameStr = NameF+ NameL;
        }
        else
        { 
            List<string> nameL = new List<string>(){"userL1","userL2"};
            int r = UnityEngine.Random.Range(0, GetMeNameBox("userF").Count);
            string NameF = GetMeNameBox("userF")[r];

            r = UnityEngine.Random.Range(0, GetMeNameBox("userM").Count);
            string NameM = GetMeNameBox("userM")[r];
            
            r = UnityEngine.Random.Range(0, GetMeNameBox("userL1").Count);
            string NameL_A = GetMeNameBox("userL1")[r];

            r = UnityEngine.Random.Range(0, GetMeNameBox("userL2").Count);
            string NameL_B = GetMeNameBox("userL2")[r];

            nameStr = NameF + NameM + NameL_A+ NameL_B;
        }
        
        return nameStr;
    }

    
}
public class oneName
{
    public List<string> param
    {
        get;
        set;
    }

}






/// <summary>
/// 这种数据存储在ps里面=>在回合击飞 被刺 记录
/// </summary>
[System.Serializable]
public class BattleProp
{
    /// <summary>
    /// Set only through the constructor, which stores the prop id together with its level.
    /// </summary>
    public PropBaseId propId;
    public int level;

    public BattleProp(PropBaseId _propId,int _level){
        propId = _propId;
        level = _level;
    }
}

namespace RalbeTia.GameConfig{
    /// <summary>
    /// 从文件里提取 根据misk 判断显示哪些物品icon
    /// </summary> 
    public class riftDisplayConfig : Dictionary<string, riftDisplayConfig.OneReward>
    { 
        private static riftDisplayConfig _instance;
        public static riftDisplayConfig Instance
        {
            get
            {
                if (_instance == null)
                {
                    Reload();
                    ConfigTool.AddReloadFun("riftDisplay", Reload);
                }
                return _instance;
            }
        }
        private static void Reload()
        {
            JsonDeserializer deserializer = new JsonDeserializer();
            string resultString = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("riftDisplay");
            _instance = deserializer.Deserialize<riftDisplayConfig>(resultString);
        }


        public List<int> GetRewardIconName(int misk)
        {
            string misks = misk.ToString();
            // Reads through Instance rather than this, so it always uses the table currently
            // loaded. A misk with no entry gives a new empty list instead of null.
            if (Instance.ContainsKey(misks))
            {
                return Instance[misks].icon;
            }
            else
            {
                return new List<int>();
            }


        }

        public class OneReward
        {
            public List<int> icon
            {
                get;
                set;
            }
        }


    }


}

//end of file
