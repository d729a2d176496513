/*
 * Defines the custom message ids and payloads for the ready and start-match exchange; each
 * Deserialize must read fields in the order its Serialize writes them.
 */
using UnityEngine;
using UnityEngine.Networking;

public class UNetWorkMessage {
	public enum URunMsgType
	{
		//游戏服客户端与服务端交互
		ClientReadyReq = 48,
		/// <summary>
		/// Implicitly 49, one past ClientReadyReq.
		/// </summary>
		StartMatch,

	}

	public class ClientReadyMsg : MessageBase
	{
		public  int group;
		public  int playerId;
		public override void Serialize(NetworkWriter writer)
		{
			// Packed encoding uses fewer bytes for small values; a negative int casts to a large
			// uint and still round-trips through the casts.
			writer.WritePackedUInt32((uint)group);
			writer.WritePackedUInt32((uint)playerId);
		}
		public override void Deserialize(NetworkReader reader)
		{
			group = (int)reader.ReadPackedUInt32();
			playerId = (int)reader.ReadPackedUInt32();
		}
	}

	public class ServerStartMatchMsg : MessageBase
	{
		public double serverTime;
		public float offsetFromStartPoint;

		public float delayRunTime;

		public override void Serialize(NetworkWriter writer)
		{
			writer.Write(serverTime);
			writer.Write(offsetFromStartPoint);	
			writer.Write(delayRunTime);
		}
		public override void Deserialize(NetworkReader reader)
		{
			serverTime = reader.ReadDouble();
			offsetFromStartPoint = reader.ReadSingle();
			delayRunTime = reader.ReadSingle();
		}

	}
}
