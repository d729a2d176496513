/*
 * NetworkView extension methods that pick the RPC flags. Plain calls are Unbuffered, the Buffered
 * variants use NetworkFlags.Normal, and the Unreliable variants use unreliableFlags. Client calls
 * always target the server, while server calls target one player, a set of players or an RPCMode.
 * Each method sends nothing while viewID is unassigned, and only clientCallRPC logs that case.
 */
using System.Collections.Generic;
using uLink;

public static class SparkNetworkView
{
    public const NetworkFlags unreliableFlags = ( NetworkFlags.Unreliable | NetworkFlags.Unbuffered);
    /// <summary>
    /// A static initializer, so it holds Network.player as it was when this class was first used.
    /// </summary>
    public static NetworkPlayer networkPlayer = Network.player;


    public static void clientCallRPC(this NetworkView nView, string rpcName, params object[] args)
    {
        // Only this client call reports an unassigned viewID; the others stay silent.
        if (nView.viewID != NetworkViewID.unassigned)
            nView.RPC(NetworkFlags.Unbuffered, rpcName, RPCMode.Server, args);
        else
            UnityEngine.Debug.LogError("viewID not set");
    }

    public static void clientUnreliableCall(this NetworkView nView, string rpcName, params object[] args)
    {
        if (nView.viewID != NetworkViewID.unassigned)
            nView.RPC(unreliableFlags, rpcName, RPCMode.Server, args);

    }
    public static void clientBufferedCall(this NetworkView nView, string rpcName, params object[] args)
    {
        if (nView.viewID != NetworkViewID.unassigned)
            nView.RPC(NetworkFlags.Normal, rpcName, RPCMode.Server, args);
    }

    public static void serverCallRPC(this NetworkView nView, string rpcName, NetworkPlayer target, params object[] args)
    {
        if (nView.viewID != NetworkViewID.unassigned)
            nView.RPC(NetworkFlags.Unbuffered, rpcName, target, args);
    }

    public static void serverCallBuffered(this NetworkView nView, string rpcName, NetworkPlayer target, params object[] args)
    {
        if (nView.viewID != NetworkViewID.unassigned)
            nView.RPC(NetworkFlags.Normal, rpcName, target, args);
    }

    public static void serverCallUnreliable(this NetworkView nView, string rpcName, NetworkPlayer target, params object[] args)
    {
        if (nView.viewID != NetworkViewID.unassigned)
            nView.RPC(unreliableFlags, rpcName, target, args);
    }
    public static void serverCallRPC(this NetworkView nView, string rpcName, IEnumerable<NetworkPlayer> target, params object[] args)
    {
        if (nView.viewID != NetworkViewID.unassigned)
            nView.RPC(NetworkFlags.Unbuffered, rpcName, target, args);
    }

    public static void serverCallRPC(this NetworkView nView, string rpcName, RPCMode mode, params object[] args)
    {
        if (nView.viewID != NetworkViewID.unassigned)
            nView.RPC(NetworkFlags.Unbuffered, rpcName, mode, args);

    }

    public static void serverCallBuffered(this NetworkView nView, string rpcName, IEnumerable<NetworkPlayer> target, params object[] args)
    {
        if (nView.viewID != NetworkViewID.unassigned)
            nView.RPC(NetworkFlags.Normal, rpcName, target, args);
    }

    public static void serverCallUnreliable(this NetworkView nView, string rpcName, IEnumerable<NetworkPlayer> target, params object[] args)
    {
        if (nView.viewID != NetworkViewID.unassigned)
            nView.RPC(unreliableFlags, rpcName, target, args);
    }
}
