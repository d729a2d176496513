/*
 * Runs a UNET server through NetworkManager: Init sets address, port and connection limit before
 * StartServer, handlers are registered per custom message id, and the connect and disconnect
 * overrides forward the connection to optional callbacks and log it.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using URashClient;

public class UNetWorkServer : NetworkManager
{
	public Action<NetworkConnection> OnConnect;
	public Action<NetworkConnection> OnDisconnect;

	public void Init(string address, int port, int maxConnect)
	{
		networkAddress = address;
		networkPort = port;
		maxConnections = maxConnect;
		StartServer();
	}

	public void RegisterCustomHandler(UNetWorkMessage.URunMsgType msgType, NetworkMessageDelegate handler)
	{
		// Unregistering first lets a second registration for the same id replace the handler.
		NetworkServer.UnregisterHandler((short)msgType);
		NetworkServer.RegisterHandler((short)msgType, handler);
	}

	public void ServerSendMessage(NetworkConnection conn, UNetWorkMessage.URunMsgType type, MessageBase content)
	{
		try{
		// Sends only to a live connection; send exceptions are swallowed.
		if (conn.isConnected)
			conn.Send((short)type, content);
		}
		catch(Exception e){}
	}

	public override void OnStartServer ()
	{
		base.OnStartServer ();
		Log4NetHelper.log("[UNetWorkServer]: OnStartServer");
	}

	public override void OnServerConnect (NetworkConnection conn)
	{
		// Base handling runs before the callback sees the connection.
		base.OnServerConnect (conn);
		if (OnConnect != null)
		{
			OnConnect(conn);
		}
		Log4NetHelper.log("[UNetWorkServer]:OnServerConnect,ip =" + conn.address  + ",conn id =" + conn.connectionId);
	}

	public override void OnServerDisconnect (NetworkConnection conn)
	{
		base.OnServerDisconnect (conn);
		if (OnDisconnect != null)
			OnDisconnect(conn);

		Log4NetHelper.log("[UNetWorkServer]:OnServerDisconnect,connect id =" + conn.connectionId);
	}


}
