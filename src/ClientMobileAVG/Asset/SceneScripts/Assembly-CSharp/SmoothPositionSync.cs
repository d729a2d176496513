/*
 * Replays a remote object's motion from timestamped position and velocity samples, showing each
 * sample clientDelayTime milliseconds after its remote timestamp. smoothTo, reached through the
 * HandlePostionSync RPC, either starts a new lerp segment when idle (isPacketDelayed) or queues
 * the sample. Update advances the segment and chains queued samples, and it returns to idle when
 * the queue runs dry. init must be called before the first sample, because smoothTo writes
 * targetTransform and targetRigidbody2D.
 */
using UnityEngine;
using System.Collections.Generic;

public class SmoothPositionSync : MonoBehaviour
{
    // 客户端网络延迟时间
    public static int clientDelayTime = 0;

    struct PosSyncData
    {
        public PosSyncData(Vector3 vel, Vector3 pos, ulong time)
        {
            remoteVeloctiy = vel;
            targetPos = pos;
            remoteTime = time;
        }
        public Vector3 remoteVeloctiy;
        public Vector3 targetPos;
        public ulong remoteTime;
    }

    public Transform targetTransform;
    public Rigidbody2D targetRigidbody2D;


    PosSyncData currentSyncData;

    System.Action<bool> predictAction = null;
    //实际使用时间关系
    ulong fractionStartTime;
    ulong fractionTargetTime;
    ulong fractionDuration;

    bool isFirstSync = true;
    /// <summary>
    /// True means no segment is running, so the next accepted sample starts one instead of being
    /// queued.
    /// </summary>
    bool isPacketDelayed = true;

    Vector3 lastClientPos;

    public bool autoAdjustDelay = true;

    Queue<PosSyncData> syncDataStack = new Queue<PosSyncData>();

    public void init(Transform trans,Rigidbody2D rigidbody2d, System.Action<bool> predictAction)
    {
        targetTransform = trans;
        targetRigidbody2D = rigidbody2d;
        this.predictAction = predictAction;
    }

    public void smoothTo(Vector3 pos, Vector3 vel, ulong remoteTime)
    {
        // Moves network time back by the time since this frame began and since the last fixed
        // step, so it is measured on the same base as the sender's fixed-step stamps.
        ulong clientTime = uLink.Network.timeInMillis - (ulong)Mathf.RoundToInt((Time.realtimeSinceStartup - Time.unscaledTime + (Time.time - Time.fixedTime)) * 1000f) ;//准确处理update fixuodate网络时间

        // The first sample snaps into place with no lerp, and isPacketDelayed stays true so the
        // next sample opens a segment.
        if (isFirstSync)
        {
            targetTransform.position = pos;
            lastClientPos = pos;
            isFirstSync = false;
            if(predictAction != null) predictAction(true);
            return;
        }

        // A stamp at or after the local clock is dropped, which also keeps deltaTime from wrapping
        // below zero.
        if (remoteTime >= clientTime)
        { 
            return;
        }

        ulong deltaTime = clientTime - remoteTime;
        //还在延迟可处理范围内
        if (deltaTime < (ulong)clientDelayTime)
        {
            PosSyncData data = new PosSyncData(vel, pos, remoteTime);

            if (isPacketDelayed)
            {
                currentSyncData = data;
                fractionStartTime = clientTime;
                // Example: with delay 200, remoteTime 1000 and clientTime 1080, the target is 1200
                // and the duration is 120 ms.
                fractionTargetTime = remoteTime + (ulong)clientDelayTime;
                fractionDuration = fractionTargetTime - fractionStartTime;
                lastClientPos = targetTransform.position;
                targetRigidbody2D.velocity = currentSyncData.remoteVeloctiy;
            }
            else
            {
                // A segment is running, so Update picks this sample up once the current segment
                // ends.
                syncDataStack.Enqueue(data);
            }
        }
        //超时
        else
        {
            if (isPacketDelayed)
            {
                // A late sample is extrapolated forward. With deltaTime 300 and delay 200,
                // futureTime = 300 + 50 - 200 = 150, so the lerp runs to pos + vel*0.15 over 50
                // ms. A late sample that arrives during a segment is discarded.
                ulong smoothTime = 50;
                ulong futureTime = deltaTime + smoothTime - (ulong)clientDelayTime;

                float futureTimeSec = futureTime / 1000.0f;
                Vector3 futurePos = pos + Vector3.Scale(vel,new Vector3(futureTimeSec, futureTimeSec, futureTimeSec));

                PosSyncData data = new PosSyncData(vel, futurePos, remoteTime + futureTime);
                currentSyncData = data;
                fractionStartTime = clientTime;
                fractionTargetTime = fractionStartTime + smoothTime;
                fractionDuration = smoothTime;
                lastClientPos = targetTransform.position;
                targetRigidbody2D.velocity = currentSyncData.remoteVeloctiy;

            }
        }

        if (isPacketDelayed)
        {
            isPacketDelayed = false;
        }
    }

    void Update()
    {
        int pingValue = uLink.Network.GetAveragePing(RMDEMO_Client.serverPlayer);
        // Outside the range [ping, ping+200] the delay moves 10% toward ping+150. With ping 100
        // and delay 0 it becomes 25.
        if (clientDelayTime > pingValue + 200 || clientDelayTime<pingValue)
            clientDelayTime = (int)Mathf.Lerp(clientDelayTime, (pingValue + 150), 0.1f);//尽量贴着ping值加一点点

        if (!isPacketDelayed)
        {
            //不用uLink.Network.time 包在局域网内有问题 不相等
            ulong clientTime = uLink.Network.timeInMillis - (ulong)Mathf.RoundToInt((Time.realtimeSinceStartup - Time.unscaledTime + (Time.time - Time.fixedTime)) * 1000f);//准确处理update fixuodate网络时间

            if(clientTime <= fractionTargetTime)
                targetTransform.position = Vector3.Lerp(lastClientPos,currentSyncData.targetPos, (float)(clientTime - fractionStartTime) / (float)fractionDuration);

            else if (syncDataStack.Count > 0)
            {
                // The next segment starts exactly where and when the last one ended, so the motion
                // stays continuous.
                lastClientPos = currentSyncData.targetPos;
                fractionStartTime = fractionTargetTime;
                currentSyncData = syncDataStack.Dequeue();
                fractionTargetTime = currentSyncData.remoteTime + (ulong)clientDelayTime;
                fractionDuration = fractionTargetTime - fractionStartTime;
                targetRigidbody2D.velocity = currentSyncData.remoteVeloctiy;

                // Recursing applies the new segment in this same frame and can skip through
                // several stale samples.
                Update();
            }
            else
            {
                // With the queue empty, the delay grows 10% toward ping+200 before going idle.
                if (autoAdjustDelay && clientDelayTime < pingValue + 200)
                {
                    clientDelayTime = (int)Mathf.Lerp(clientDelayTime, (pingValue + 200), 0.1f);
                }
                isPacketDelayed = true;
            }
        }
    }


    [RPC]
    void HandlePostionSync(Vector2 pos, Vector2 vel, ulong time, uLink.NetworkMessageInfo info)
    {
        smoothTo(pos, vel, time);
    }
}
