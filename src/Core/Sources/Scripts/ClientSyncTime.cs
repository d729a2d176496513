/*
 * Once a second, starting immediately, a network view owned by this client sends its Time.time to
 * the server's HandleTimeSync over an unreliable call; OnCheat pops a clock-error message.
 */
using UnityEngine;
using URunFramework;
public class ClientSyncTime : SparkBehaviour
{
    void Start()
    {
        InvokeRepeating("SendTimeToServer", 0, 1);
    }

    protected void SendTimeToServer()
    {
        if (networkView.isOwner)
        {
            SparkNetworkView.clientUnreliableCall(networkView, "HandleTimeSync", Time.time);
        }
    }

    [RPC]
    void OnCheat()
    {
        UIManager.Instance.PopCommonMenu("您的时钟异常,请重新登录");
    }
}
