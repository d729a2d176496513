/*
 * Holds the rank table loaded from the "rankGroup" config as a dictionary from rank index strings
 * to up/down point bounds. It converts a player's rank points into groups, stars and star
 * thresholds. The singleton is built on first access by Reload, which deserializes the cached
 * config text, and Reload is registered so a later config refresh replaces the instance. A group
 * spans 500 points, made of five stars of 100 points each, so most lookups divide the points by
 * 500 or 100 and read the bound at the resulting index through getBound.
 */
using UnityEngine;
using System.Collections.Generic;
using RestSharp.Deserializers;
public class RankGroupConfig : Dictionary<string,RankGroupConfig.RankGroupBound> {
	public class RankGroupBound {
		public int up{get;set;}
		public int down{get;set;}
	}
	static RankGroupConfig instance;
	public RankGroupConfig () {}
	public static RankGroupConfig Instance {
		get {
			if (instance == null) {
				Reload ();
				ConfigTool.AddReloadFun ("rankGroup", Reload);
			}
				return instance;
		}
	}
	#region 载入配置数据
	static void Reload()
	{
		var des = new JsonDeserializer();
		string content = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("rankGroup");
		instance = des.Deserialize<RankGroupConfig>(content);
	}
	#endregion
	public RankGroupConfig.RankGroupBound getBound(int rank)
	{
		if(rank <= 0){
			rank = 0;
		}
		// Negative ranks become 0 and anything above 30 becomes 30 before the key lookup, so keys
		// "0" through "30" must exist for every clamped index to resolve; a missing key throws.
		return this[Mathf.Clamp(rank,0,30).ToString()];
	}
	//根据段位获得段位对应图标
	public Sprite rankBadge(int index){
		//保级赛影响到段位图标
        if (PlayerRankManager.Instance.isProtectPoint == 1)
        {
            if (index > 5)
            {
                index = 5;
            }
            // While the protect flag is 1, the badge index is capped at 5 and shifted up by one,
            // so index 3 loads badge "4"; otherwise the cap is 6 and the index is used unchanged.
            return SparkSingleton<PreLoadManager>.Instance.GetRankBadge((index + 1).ToString());
        }else{
			if(index > 6){
				index = 6;
			}
			return SparkSingleton<PreLoadManager>.Instance.GetRankBadge(index.ToString());
		}
	}
	public int GetGroupUp(int rankPoint)
	{
		if(rankPoint <= 0){
			rankPoint = 0;
		}
		int _Res;
		// Example: 1230 points gives group 2, so the up value comes from index 10, the first star
		// of that group.
		int _Group = rankPoint / 500;
		int _Index = _Group*5;
		_Res = getBound(_Index).up;
		
		return _Res;
	}
	public int GetGroupNextUp(int rankPoint)
	{
		int _Res;
		int _Group = rankPoint / 500;
		int _Index = (_Group+1)*5;
		_Res = getBound(_Index).up;
		return _Res;
	}
	public int GetGroupNextDown(int rankPoint)
	{
		int _Res;
		
		int _Group = rankPoint / 500;
		int _Index = _Group*5;
		_Res = getBound(_Index).down;
		
		return _Res;
	}
	
	public int GetStarDown(int rankPoint)
	{
		int _Res;
		
		int _Index = rankPoint / 100;
		_Res = getBound(_Index).down;
		
		return _Res;
	}
	public int GetStarUp(int rankPoint)
	{
		int _Res;
		
		int _Index = rankPoint / 100;
        // The index is capped at Count - 2 so the +1 below stays inside the table; with 31
        // entries, 3500 points gives index 35, which is capped to 29 and reads the up value of
        // entry 30.
        if (_Index >= RankGroupConfig.Instance.Count - 1)
        {
            _Index = RankGroupConfig.Instance.Count - 2;
        }
		_Res = getBound(_Index+1).up;
		
		return _Res;
	}
    public int GetLastStarUp(int rankPoint)
    {
        int _Res;
        
        int _Index = rankPoint / 100;
        _Res = getBound(_Index+1).up;
        
        return _Res;
    }
	public int GetStarCount(int rankPoint)
	{
		int _Res;
		// Points at or above the next star's threshold count as five stars; otherwise 1230 points
		// gives index 12 in group 2, so 12 - 10 + 1 = 3 stars.
		if(rankPoint >= GetStarUp(rankPoint)){
			return _Res = 5;
		}
		if(rankPoint <= 0){
			rankPoint = 0;
		}
		int _Group = rankPoint / 500;
		int _Index = rankPoint / 100;
		
		_Res = _Index - (_Group*5) + 1;
		
		return _Res;
	}
	public int GetGroup(int rankPoint)
	{
		if(rankPoint <= 0){
			rankPoint = 0;
		}
		int _Res;
		
		_Res = rankPoint / 500;
		
		return _Res;
	}
	public int GetStarPoint(int rankPoint)
	{
		if(rankPoint >= GetStarUp(rankPoint)){
			return 100;
		}
		if(rankPoint <= 0){
			rankPoint = 0;
		}
		int _Res;
		int _PointSpace = 100;
			// Remainder within the current 100-point star, so 1230 gives 30.
			_Res = rankPoint - ((rankPoint / _PointSpace)*_PointSpace);
		return _Res;
	}
	public int GetKingRank()
	{
		// Reads the up bound of entry Count - 1, which getBound clamps to at most 30.
		return getBound(instance.Count-1).up;    
        
	}
	
}
