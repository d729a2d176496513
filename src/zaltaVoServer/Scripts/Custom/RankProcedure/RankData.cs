/*
 * Holds one ranking row. The two static arrays hold the friend list and the world list, shared by
 * all code.
 */
using UnityEngine;
using dataConvert.DB2TEXT;
using RalbeTia.Models;

public class RankData
{
	/// <summary>
	/// Static, so one friend list and one world list exist for the whole program.
	/// </summary>
	public static RankData[] FriendRankDatas;
	public static RankData[] WorldRankDatas;
	
	public bool isMyself;
	public int rank;
	public int level;
	public int score;

	public string charaterName;
	public string petName;


	public string userName;
	public string alias;

	/// <summary>
	/// Copies each of the eight arguments into the field of the same name.
	/// </summary>
	public RankData(bool isMyself,int rank, int level, int score, string charaterName, string petName,string userName,string alias )
	{
		this.isMyself = isMyself;
		this.rank = rank;
		this.level = level;
		this.score = score;
		this. charaterName=charaterName;
		this.petName = petName;
		this.userName=userName;
		this.alias=alias;
	}
}
