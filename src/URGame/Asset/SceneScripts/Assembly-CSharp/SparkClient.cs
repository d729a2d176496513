/*
 * Client-side uLink wrapper. Connect forces authoritative-server mode and starts an asynchronous
 * connection. Each result arrives through a uLink callback and is forwarded to its matching
 * handler delegate, and when that delegate is null the event is ignored.
 */
using System;
using System.Net;
using uLink;

public class SparkClient : SparkBehaviour 
{

  public Action<NetworkConnectionError> ConnErrorHandler;
  public Action<IPEndPoint, BitStream> ConnectedHandler;
  public Action<NetworkDisconnection> DisconnectHandler;

  void uLink_OnConnectedToServer(IPEndPoint server)
  {
      if (ConnectedHandler != null)
          ConnectedHandler(server, Network.approvalData);

  }

  void uLink_OnFailedToConnect(NetworkConnectionError error)
  {
      if (ConnErrorHandler != null)
          ConnErrorHandler(error);
  }

  void uLink_OnDisconnectedFromServer(NetworkDisconnection mode)
  {
      if (DisconnectHandler != null)
          DisconnectHandler(mode);
  }

  /// <summary>
  /// Try to connect to the remote server.
  /// the result is async, check result in onFailedToConnect or OnConnectedToServer function
  /// </summary>
  public uLink.NetworkConnectionError Connect(IPEndPoint server)
  {
      // Matches the authoritative mode that SparkServer.createServer sets on the server.
      uLink.Network.isAuthoritativeServer = true;

      return Network.Connect(server);
  }
  public uLink.NetworkConnectionError Connect(IPEndPoint server, string password, params object[] loginData)
  {
      uLink.Network.isAuthoritativeServer = true;

      // password and loginData go to the server along with the connection request.
      return Network.Connect(server, password, loginData);
  }

}
