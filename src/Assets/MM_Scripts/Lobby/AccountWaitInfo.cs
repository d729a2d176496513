/*
 * Holds one room member's lobby data: ids, hero and pet settings, levels, ranks, buffs, equipment
 * arrays and flags. It also converts that data to and from a uLink BitStream. WriteMyClass and
 * ReadMyClass are a matched pair. The reader builds a fresh instance and pulls values in the same
 * sequence and with the same types as the writer pushes them, so any field added, removed or
 * reordered must change in both methods together. Arrays of this type reach LobbyClient through
 * its OnRoomPlayerChange RPC.
 */
using UnityEngine;
using uLink;

public class AccountWaitInfo
{
	public uint  id { get; set; }
	public string name { get; set; }
	
	public ushort  heroCfg { get; set; }
	
	public ushort  heroLv { get; set; }
	
	public ushort  petCfg { get; set; }
	
	public ushort  petLv { get; set; }
	
	public byte  pvpType { get; set; }
	
	public byte  pvpRank { get; set; }
	
	public int[] buffs { get; set; }
	
	public int  startProp { get; set; }
	
	public bool isAI { get; set; }
	
	public int[] battleProps { get; set; }
	
	public int tail  { get; set; }

	public byte heroStar { get; set; }
	
	public byte petStar { get; set; }
	
	public ushort[] equip1{ get; set; }
	
	public ushort[] equip2{ get; set; }
	
	public ushort[] equip3{ get; set; }
	
	public ushort[] equip4{ get; set; }

	public bool isBalckMan{ get; set; }
	
	public int SpwanIndex{ get; set; }

	/// <summary>
	/// Casts value without a check, so passing any other type throws InvalidCastException.
	/// codecOptions is accepted but never read. Array fields are passed to stream.Write as they
	/// are, so how a null array is handled is up to uLink.
	/// </summary>
	public static void WriteMyClass(BitStream stream, object value, params object[] codecOptions)
	{        
		AccountWaitInfo info = (AccountWaitInfo)value;
		//All fields that needs to be serialized must be written into the BitStream
		stream.Write<uint>(info.id);
		stream.Write<string>(info.name);
		stream.Write<ushort>(info.heroCfg);
		stream.Write<ushort>(info.heroCfg);
		stream.Write<ushort>(info.heroLv);
		stream.Write<ushort>(info.petCfg);
		stream.Write<ushort>(info.petLv);
		stream.Write<byte>(info.pvpType);
		stream.Write<byte>(info.pvpRank);
		stream.Write<int[]>(info.buffs);
		stream.Write<int>(info.startProp);
		stream.Write<bool>(info.isAI);
		stream.Write<int[]>(info.battleProps);
		stream.Write<int>(info.tail);
		stream.Write<byte>(info.heroStar);
		stream.Write<byte>(info.petStar);
		stream.Write<ushort[]>(info.equip1);
		stream.Write<ushort[]>(info.equip2);
		stream.Write<ushort[]>(info.equip3);
		stream.Write<ushort[]>(info.equip4);
		stream.Write<bool>(info.isBalckMan);
		stream.Write<int>(info.SpwanIndex);
	}
	
	/// <summary>This is a static deserializer for class AccountWaitInfo</summary>
	public static object ReadMyClass(BitStream stream, params object[] codecOptions)
	{
		// Always returns a new object. No existing instance is reused, and nothing is cached
		// between calls.
		AccountWaitInfo info = new AccountWaitInfo();
		info.id = stream.Read<uint>();
		info.name = stream.Read<string>();
		info.heroCfg = stream.Read<ushort>();
		info.heroCfg = stream.Read<ushort>();
		info.heroLv = stream.Read<ushort>();
		info.petCfg = stream.Read<ushort>();
		info.petLv = stream.Read<ushort>();
		info.pvpType = stream.Read<byte>();
		info.pvpRank = stream.Read<byte>();
		info.buffs = stream.Read<int[]>();
		info.startProp = stream.Read<int>();
		info.isAI = stream.Read<bool>();
		info.battleProps  = stream.Read<int[]>();
		info.tail = stream.Read<int>();
		info.heroStar = stream.Read<byte>();
		info.petStar = stream.Read<byte>();
		info.equip1  = stream.Read<ushort[]>();
		info.equip2  = stream.Read<ushort[]>();
		info.equip3  = stream.Read<ushort[]>();
		info.equip4  = stream.Read<ushort[]>();
		info.isBalckMan = stream.Read<bool>();
		info.SpwanIndex = stream.Read<int>();
		return info;
	}
}
