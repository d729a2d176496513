/*
 * Static helpers over uLink for the server role and for network time in milliseconds.
 */
using uLink;
using UnityEngine;

public static class SparkNetwork
{
    //开发中逐渐使用此接口替代uLink.network.Isserver，以便于调试
    public static bool isServer { get { return uLink.Network.isServer; } }

    public static ulong fixedNetworkTimeInMillis
    {
        // Subtracts the time since the last fixed step and since the frame began.
        // SmoothPositionSync applies the same shift, so sender stamps and receiver clocks share
        // one base.
        get { return uLink.Network.timeInMillis - (ulong)Mathf.RoundToInt((Time.time - Time.fixedTime + (Time.realtimeSinceStartup - Time.unscaledTime)) * 1000f); }
    }

    public static ulong networkTimeInMillis
    {
        get { return uLink.Network.timeInMillis; }
    }
}
