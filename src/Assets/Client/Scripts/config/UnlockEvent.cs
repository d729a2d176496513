/*
 * Loads unlock rules from the "unlockConfig" config into a dictionary keyed by event id strings.
 * Each rule pairs a list of condition types with a list of required values and an isBoth flag.
 * IsUnlockNewFunction asks myValue for the player's current value for each condition, in the order
 * of UnlockCondition, and compares them position by position with UnlockValue. The singleton is
 * created on first access and registers Relaod so a config refresh replaces it.
 */
using System.Collections.Generic;
using RestSharp.Deserializers;
using RalbeTia.Models;


/*
 * PHP端数据格式：
 "201":{
		"UnlockCondition":
			[0,1],
		"UnlockValue":
			[0,0],
		"isBoth":true
	},
 */


/// <summary>
/// 解锁配置数据
/// </summary>
public class UnlockEventConfig :Dictionary<string,OneUnlockEvent>{
	
	private static UnlockEventConfig instance;

	public UnlockEventConfig ()
	{}
	
	public static UnlockEventConfig Instance {
			get {
				if(instance == null)
				{
				Relaod();
				ConfigTool.AddReloadFun("unlockConfig",Relaod);
				}
				return instance;
			}
		}

    #region 载入配置数据
	

		public static void Relaod()
        {
            var des = new JsonDeserializer();
			string content = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("unlockConfig");
			instance = des.Deserialize<UnlockEventConfig>(content);
        }
   	
	
    #endregion

    /// <summary>
    /// 解锁条件表
    /// </summary>
	private enum UnlockConditonType
    {
        userLevel = 0,
        mapSimpleLevel = 1,
        mapHardLevel = 2
    }
	 /// <summary>
    /// 解锁表中事件的ID
    /// </summary>
    public enum UnlockEventID
    {
        unlockLadderMode = 200,
        unlockGoldMode = 201,
        unlockFightMode = 202,
		unlockBlackManMode = 204,
        unlockDoublePropBox = 300,
        unlockPVEHard = 301,
        unlockSeasonTask = 302
    }
		 /// <summary>
    /// 获得解锁事件的配置
    /// </summary>
	/// <param name="eventId">解锁事件id</param>
	public OneUnlockEvent Get(int eventId){
		string key = eventId.ToString();
		// An absent id returns null instead of throwing.
		if(ContainsKey(key)){
			return this[key];
		}
		return null;
	}
		
	 //获取提示信息
	 public string GetTips (int eventId){
        string text = string.Empty;
        OneUnlockEvent unlockEvent = Get(eventId);
        switch (unlockEvent.UnlockCondition[0])
        {
            case (int)UnlockConditonType.userLevel:
				// Only the first condition is inspected; for a user-level condition the shown
				// level is the configured value plus one, so a value of 9 reads as level 10.
				return text = "队伍等级达到"+(unlockEvent.UnlockValue[0]+1)+"级才能解锁";
            default:
                return text;
        }
     }
	
	  /// <summary>
    /// 是否解锁，如果没有需要满足的解锁条件，默认解锁
    /// 返回true ，解锁，打开界面，false 则解锁，并弹出 必杀获得界面
    /// </summary>
    /// <param name="_eventID">解锁事件id</param>
    /// <returns></returns>
     public bool IsUnlockNewFunction(int _eventID)
    {
        OneUnlockEvent unlockEvent =Get(_eventID);
        List<int> myValue = this.myValue(_eventID);

        // With isBoth every condition must be met, so one value below its threshold fails; without
        // it one met condition is enough. Example: conditions [0,1] with values [0,0] and isBoth
        // true pass once both level and bestLevel are at least 0.
        if (unlockEvent.isBoth)
        {
            for (int i = 0; i < myValue.Count; i++)
            {
                if (myValue[i] < unlockEvent.UnlockValue[i])
                {
                    return false;
                }
            }
            return true;
        }
        else
        {
            for (int i = 0; i < myValue.Count; i++)
            {
                if (myValue[i] >= unlockEvent.UnlockValue[i])
                {
                    return true;
                }
            }
            return false;
        }
    }

    public List<int> myValue(int eventID)
    {
        List<int> values = new List<int>();

        OneUnlockEvent unlockEvent = Get(eventID);
        // Values are appended in UnlockCondition order, which is what lets IsUnlockNewFunction
        // compare them index by index with UnlockValue.
        foreach (int type in unlockEvent.UnlockCondition)
        {
            switch (type)
            {
                case (int)UnlockConditonType.userLevel:
                    values.Add(UserData.Instance.level);
                    break;
                case (int)UnlockConditonType.mapSimpleLevel:
                    values.Add(UserData.Instance.bestLevel);
                    break;
                case (int)UnlockConditonType.mapHardLevel:
                    values.Add(UserData.Instance.starBestLevel);
                    break;
            }
        }
        return values;
    }
}
/// <summary>
    /// 解锁新功能和相对简单数据
    /// </summary>
    public class OneUnlockEvent
    {

        /// <summary>
        /// UnlockCondition and UnlockValue are parallel lists: entry i of UnlockValue is the
        /// threshold for the condition type at entry i.
        /// </summary>
        public List<int> UnlockCondition { get; set; }
        public List<int> UnlockValue { get; set; }
        public bool isBoth { get; set; }
    }
