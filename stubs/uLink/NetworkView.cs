// Stands in for uLink's NetworkView component (view id, owner, group, initial data, RPC sending), uLink.MonoBehaviour
// (a MonoBehaviour with the networkView of its object) and NetworkInstantiator (custom create/destroy of a view's object).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace uLink
{
    /// <summary>
    /// uLink.MonoBehaviour looks up the NetworkView on its own object and caches it, looking again
    /// when none is cached or the cached one sits on another object. NetworkView registers itself
    /// with Network on Awake and on each SetViewID (unregistering first), and leaves on OnDestroy;
    /// an unassigned view id also clears the owner. Every RPC overload ends in Network.SendRPC,
    /// with either a mode or an explicit target array. The default creator copies the prefab and
    /// adds a NetworkView when the copy has none.
    /// </summary>
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        NetworkView cachedView;

        // The uLink.NetworkView on the same object, or null.
        public NetworkView networkView
        {
            get
            {
                if (cachedView == null || cachedView.gameObject != gameObject) cachedView = gameObject != null ? gameObject.GetComponent<NetworkView>() : null;
                return cachedView;
            }
        }
    }

    public class NetworkView : UnityEngine.MonoBehaviour
    {
        internal NetworkViewID id = NetworkViewID.unassigned;
        internal NetworkPlayer ownerPlayer = NetworkPlayer.unassigned;
        internal NetworkGroup groupValue = NetworkGroup.unassigned;
        internal BitStream initialDataValue;
        internal string prefabName;

        public NetworkInstantiator instantiator { get; set; }

        public NetworkViewID viewID
        {
            get { return id; }
            set { SetViewID(value, value.owner); }
        }

        // A view nobody owns (an offline or not yet assigned one) belongs to this peer.
        public NetworkPlayer owner { get { return ownerPlayer.isUnassigned ? Network.player : ownerPlayer; } }
        public bool isOwner { get { return ownerPlayer.isUnassigned || ownerPlayer == Network.player; } }
        public bool isProxy { get { return !isOwner && !Network.isServer; } }

        public NetworkGroup group
        {
            get { return groupValue; }
            set { groupValue = value; }
        }

        // The data the instantiating peer passed to Network.Instantiate, read from the start.
        public BitStream initialData { get { return initialDataValue ?? (initialDataValue = new BitStream(false)); } }

        public void SetViewID(NetworkViewID viewID, NetworkMessageInfo info) { SetViewID(viewID, info != null ? info.sender : viewID.owner); }

        public void SetViewID(NetworkViewID viewID, NetworkPlayer owner)
        {
            Network.UnregisterView(this);
            id = viewID;
            ownerPlayer = viewID.isUnassigned ? NetworkPlayer.unassigned : owner;
            Network.RegisterView(this);
        }

        public void SetUnassignedViewID() { SetViewID(NetworkViewID.unassigned, NetworkPlayer.unassigned); }

        public NetworkViewID AllocateViewID()
        {
            SetViewID(Network.AllocateViewID(), Network.player);
            return id;
        }

        public void RPC(string rpcName, RPCMode mode, params object[] args) { Network.SendRPC(this, NetworkFlags.Normal, rpcName, mode, null, args); }
        public void RPC(NetworkFlags flags, string rpcName, RPCMode mode, params object[] args) { Network.SendRPC(this, flags, rpcName, mode, null, args); }
        public void RPC(string rpcName, NetworkPlayer target, params object[] args) { RPC(NetworkFlags.Normal, rpcName, target, args); }
        public void RPC(NetworkFlags flags, string rpcName, NetworkPlayer target, params object[] args)
        {
            Network.SendRPC(this, flags, rpcName, null, new[] { target }, args);
        }
        public void RPC(string rpcName, IEnumerable<NetworkPlayer> targets, params object[] args) { RPC(NetworkFlags.Normal, rpcName, targets, args); }
        public void RPC(NetworkFlags flags, string rpcName, IEnumerable<NetworkPlayer> targets, params object[] args)
        {
            Network.SendRPC(this, flags, rpcName, null, new List<NetworkPlayer>(targets ?? new NetworkPlayer[0]).ToArray(), args);
        }
        public void RPC<T>(string rpcName, IEnumerable<NetworkPlayer> targets, T arg) { RPC(rpcName, targets, new object[] { arg }); }

        public override string ToString() { return (gameObject != null ? gameObject.name : "?") + " (" + id + ", owner " + owner + ")"; }

        void Awake() { Network.RegisterView(this); }
        void OnDestroy() { Network.UnregisterView(this); }
    }

    public class NetworkInstantiator
    {
        public delegate NetworkView Creator(string prefabName, NetworkMessageInfo info);
        public delegate void Destroyer(NetworkView networkView);

        public Creator creator;
        public Destroyer destroyer;

        // A creator that makes a copy of the given object and hands back its view.
        public static Creator CreateDefaultCreator(GameObject prefab)
        {
            return (prefabName, info) =>
            {
                GameObject go = UnityEngine.Object.Instantiate(prefab);
                return go.GetComponent<NetworkView>() ?? go.AddComponent<NetworkView>();
            };
        }
    }
}
