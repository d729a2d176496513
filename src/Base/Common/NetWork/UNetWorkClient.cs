/*
 * Wraps a UNET NetworkClient: Connect creates it on first use, connects and routes connect and
 * disconnect events to the OnConnect and OnDisconnect actions, while the other methods register
 * message handlers and send or close through that client.
 */
using System;
using System.Net;
using UnityEngine;
using UnityEngine.Networking;

public class UNetWorkClient : MonoBehaviour
{
	public Action OnConnect;
	public Action OnDisconnect;
	private NetworkClient _client = null;

	public void Connect(IPEndPoint endPoint)
	{
		if (_client == null)
			_client = new NetworkClient();
		_client.Connect(endPoint);
		_client.RegisterHandler(MsgType.Connect, onConnet);
		_client.RegisterHandler(MsgType.Disconnect, onDisconnect);
	}
		
	/// <summary>
	/// 	客户端注册服务消息
	/// </summary>
	/// <param name="msgType">Msg type.</param>
	/// <param name="handler">Handler.</param>
	public void RegisterCustomHandler(UNetWorkMessage.URunMsgType msgType, NetworkMessageDelegate handler)
	{
		try{
			// Unregistering first lets a repeat registration replace the old handler; exceptions,
			// such as a call before Connect creates the client, are swallowed.
			_client.UnregisterHandler((short)msgType);
			_client.RegisterHandler((short)msgType, handler);
		}
		catch(Exception e ){}
	}

	//客户端向服务端发送消息
	public void ClientSendMessage(UNetWorkMessage.URunMsgType type, MessageBase content)
	{
		try{
		// Messages are sent only while connected and dropped otherwise.
		if (_client.isConnected){
			_client.Send((short)type, content);
		}
		}
		catch(Exception e ){}
	}

	public void Disconnect()
	{
		try{
		_client.Disconnect();
		}catch(Exception e){}
	}

	public void onConnet(NetworkMessage netMsg)
	{
		Debug.Log("onConnet " + netMsg.conn.address);
		if (OnConnect != null)
			OnConnect();
	}

	public void onDisconnect(NetworkMessage netMsg)
	{
		Debug.Log("onDisconnect " + netMsg.conn.address);
		if (OnDisconnect != null)
			OnDisconnect();		
		}
}
