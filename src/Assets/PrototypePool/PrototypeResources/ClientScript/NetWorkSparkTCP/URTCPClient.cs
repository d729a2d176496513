/*
 * A SparkTCPClient that exchanges framed packets: a 0x20 marker byte, a command byte, a 16-bit
 * body length written with BitConverter, an rpc id byte, and then the serialized body. Request
 * coroutines wrap a packet in an RPCTask and pass it through Call, RPC, Send and doSend; doSend
 * registers the task in rpcQueue under its rpc id. filter completes the matching task when a reply
 * arrives, or queues a registered handler when the rpc id is 0. isAuthed is set only by a
 * successful login made when the connection opens, and it gates the heartbeat and every send
 * except login. Unity error logs are forwarded to the server as command 200.
 */
using System;
using System.IO;
using System.Collections;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using Sprites.Resources;
using Sprites.Models;
using Sprites.Values;
using Spark;
using Util;
using ProtoBuf;
using LitJson;
using RestSharp;
using Schemas.Protobuf;
using Assets.Script.Values;
using LIBWebAPIProtocol;
using RalbeTia;
using ResouceReload;
using RalbeTia.Models;
using LogType = UnityEngine.LogType;


public class URTCPClient : SparkTCPClient
{
    /// <summary>
    /// Event keys passed to PostEvent by the push handlers; each key is a distinct object instance.
    /// </summary>
    public static object EVENT_ON_NEW_MAIL = new object();
    public static object EVENT_ON_REMOVE_FRIEND_REQ = new object();
    public static object EVENT_ON_ADD_FRIEND_REQ = new object();
    public static object EVENT_ON_ACCEPT_FRIEND_REQ = new object();
    public static object EVENT_ON_CHARGE_RESULT = new object();

    /// <summary>
    /// How long Call waits for a reply, measured from the start of each attempt, before it marks
    /// the task as failed.
    /// </summary>
    private static TimeSpan TIMEOUT = TimeSpan.FromSeconds(25);


    private const byte CMD_LOGIN = 0x01;
    private const byte CMD_GETALLFRIENDS = 0x02;
    private const byte CMD_HEARTBEAT = 0x07;

    /// <summary>
    /// These command bytes serve both as request commands and as keys for server pushes in
    /// registerPushCommands.
    /// </summary>
    private const byte CMD_ADDFRIEND = 0x03;
    private const byte CMD_AcceptFriend = 0x04;
    private const byte CMD_RemoveFriend = 0x05;

    private const byte CMD_FriendMessage = 0x06;
    private const byte CMD_GetAllMails = 0x08;
    private const byte CMD_GetNewMails = 0x09;
    private const byte CMD_SendHeart = 10;
    private const byte CMD_OpenMail = 11;

    private const byte CMD_ChargeResult = 12;

    private static URTCPClient instance;

    private static Serializer serializer = new Serializer();

    /// <summary>
    /// Pending requests keyed by rpc id (1..127). Entries are added in doSend and removed in filter
    /// when the reply arrives, or in Call when the request fails.
    /// </summary>
    private Dictionary<byte, RPCTask> rpcQueue = new Dictionary<byte, RPCTask>();

    /// <summary>
    /// Handlers for packets the server sends with rpc id 0. The table is filled once by
    /// registerPushCommands.
    /// </summary>
    private Dictionary<byte, Action<byte[]>> pushCommands = new Dictionary<byte, Action<byte[]>>();

    /// <summary>
    /// Set only when the login reply reports success, and cleared by Stop, connection errors and
    /// closed connections.
    /// </summary>
    private bool isAuthed;

    /// <summary>
    /// Counter that RPC turns into rpc ids with Interlocked.Increment.
    /// </summary>
    private long rpcInc;


    /// <summary>
    /// State for one request and its reply. finished is set when the reply arrives, when sending
    /// fails, or when Call gives up. A non-null ex marks failure, and body holds the raw reply
    /// bytes.
    /// </summary>
    private class RPCTask
    {
        public bool finished;
        public Exception ex;
        public sbyte rpc_id;
        public byte cmd;
        public object packet;
        public byte[] body;

        public RPCTask(byte cmd, object packet = null)
        {
            this.cmd = cmd;
            this.packet = packet;
        }

        /// <summary>
        /// Reports only that no exception is stored, regardless of whether finished is set.
        /// </summary>
        public bool Completed
        {
            get { return ex == null; }
        }

        /// <summary>
        /// Returns null when no reply body arrived, as after a timeout or a failed send; otherwise
        /// it deserializes the body as T.
        /// </summary>
        public T GetResult<T>() where T : class
        {
            return body != null ? serializer.Deserialize(new MemoryStream(body), null, typeof(T)) as T : null;
        }
    }


    public IEnumerator sendHeart(uint friendId, Action<bool, CommonResult> callback)
    {
        RPCTask task = new RPCTask(CMD_SendHeart, new AddFriendRequest() { Friend = friendId });

        yield return StartCoroutine(Call(task));

        callback(task.Completed, task.GetResult<CommonResult>());
    }

    /// <summary>
    /// Runs without a wait panel or a retry prompt and with autoRetry set, so it keeps retrying
    /// after every timeout or failure until a reply arrives.
    /// </summary>
    public IEnumerator getMailList(Action<bool, List<MailListData>> callback)
    {
        RPCTask task = new RPCTask(CMD_GetAllMails);

        yield return StartCoroutine(Call(task, false, false, true));

        callback(task.Completed, task.GetResult<List<MailListData>>());
    }

    /// <summary>
    /// Shared by log sends. Its rpc_id stays 0, so doSend never registers it and no reply is
    /// awaited.
    /// </summary>
    private RPCTask debugTask = new RPCTask(200);

    /// <summary>
    /// Sends only while connected and authenticated, as command 201, with the class name in extra.
    /// </summary>
    internal void sendUserLog(string clazz, string content)
    {
        if (CurrentState == State.Connected && isAuthed)
        {

            FriendMessage logmsg = new FriendMessage
            {
                extra = clazz,
                message = content
            };

            Send(201, toBytes(logmsg), this.debugTask);
        }
    }

    public IEnumerator getFriendsList(Action<bool, UserFriendList> callback)
    {
        RPCTask task = new RPCTask(CMD_GETALLFRIENDS);

        yield return StartCoroutine(Call(task, false, false, true));

        callback(task.Completed, task.GetResult<UserFriendList>());
    }

    /// <summary>
    /// After the callback, a local relation entry (relation 0x05) is added if the friend is not
    /// listed yet, whatever the call's outcome. This step is skipped when friendList is null.
    /// SingleOrDefault throws if the list holds that friend more than once.
    /// </summary>
    public IEnumerator addFriend(uint friend, Action<bool, CommonResult> callback)
    {
        var task = new RPCTask(CMD_ADDFRIEND, new AddFriendRequest()
        {
            Owner = (uint)UserData.Instance.UserID,
            Friend = friend
        });
        yield return StartCoroutine(Call(task));
        callback(task.Completed, task.GetResult<CommonResult>());


        if (UserData.Instance.friendList != null)
        {
            if (UserData.Instance.friendList.list == null)
            {
                UserData.Instance.friendList.list = new List<FriendRelation>();
            }
            FriendRelation lastest = UserData.Instance.friendList.list.SingleOrDefault(l => l.friend == friend);
            if (lastest == null)
            {
                lastest = new FriendRelation
                {
                    friend = friend,
                    relation = 0x05,
                    time = ClientTime.Now.toUnixtimestamp()
                };
                UserData.Instance.friendList.list.Add(lastest);
            }
        }
    }

    public IEnumerator acceptFriend(uint friend, Action<bool, FriendData> callback)
    {


        var task = new RPCTask(CMD_AcceptFriend, new AcceptFriendRequest() { friend = friend });

        yield return StartCoroutine(Call(task));


        callback(task.Completed, task.GetResult<FriendData>());
    }

    public IEnumerator removeFriend(uint friend, Action<bool, CommonResult> callback)
    {


        var task = new RPCTask(CMD_RemoveFriend, new RemoveFriendRequest() { friend = friend });

        yield return StartCoroutine(Call(task));


        callback(task.Completed, task.GetResult<CommonResult>());
    }

    /// <summary>
    /// The Count check keeps a repeated onStartUp from calling Dictionary.Add again with existing
    /// keys, which would throw. It also installs CaptureLog as the Unity log callback.
    /// </summary>
    void registerPushCommands()
    {
        if (pushCommands.Count == 0)
        {
            pushCommands.Add(CMD_ADDFRIEND, onReceiveAddFriendRequest);
            pushCommands.Add(CMD_AcceptFriend, onReceiveAcceptFriendRequest);
            pushCommands.Add(CMD_RemoveFriend, onReceiveRemoveFriendRequest);
            pushCommands.Add(CMD_GetNewMails, onNewMail);
            pushCommands.Add(CMD_ChargeResult, onChargeResult);

            Log4NetHelper.log("日志将由TCP接管");
            Application.RegisterLogCallback(this.CaptureLog);

        }
    }

    /// <summary>
    /// On success, adds the charge to the local diamond count, refreshes the top bar if one exists
    /// and posts the event. On failure, it shows the server message in a float bar.
    /// </summary>
    void onChargeResult(byte[] body)
    {
        var dat = serializer.Deserialize<ChargeResult>(body);
        if (dat.success)
        {
            UserData.Instance.diamond += dat.charge;
            SparkSingleton<UIManager>.Instance.FloatBar(string.Format("收到了{0}钻石", dat.charge));
            if(UpperBarLogic.Instance != null)
            {
                UpperBarLogic.Instance.updateValues();
            }
            this.PostEvent(EVENT_ON_CHARGE_RESULT, "onChargeResult", dat);
           
        }
        else
        {
            SparkSingleton<UIManager>.Instance.FloatBar("充值失败，" + dat.message);
        }

    }

    /// <summary>
    /// Appends the new mails to the local list and posts EVENT_ON_NEW_MAIL.
    /// </summary>
    void onNewMail(byte[] body)
    {
        var dat = serializer.Deserialize<List<MailListData>>(body);

        UserData.Instance.mailList.AddRange(dat);


        SparkLog.Log("收到好友邀请! 邮件数：" + dat.Count);
        SparkLog.Log("::" + dat[0].time + "," + dat[0].type);
        this.PostEvent(EVENT_ON_NEW_MAIL, "onNewMail", dat);

        // For the first mail with sender below 10000 and type 0x01, sums items at indices 1, 3, 5
        // and so on. Progress is tokens*100 / (rankPlayed*100/5) in integer math: rankPlayed 10
        // gives max 200, so 50 tokens give 25. rankPlayed is reset to 0 whenever such a mail is
        // found, even when max is 0 and nothing is stored.
        var firstMail = dat.Find(s => s.sender < 10000 && s.type == 0x01);
        if (firstMail != null)
        {
            var tokens = 0;
            for (var i = 1; i < firstMail.items.Count; i += 2)
            {
                tokens += firstMail.items[i];
            }

            var max = UserData.Instance.rankPlayed * 100 / 5;
            if (max > 0)
            {
                var progress = tokens * 100 / max;

                PlayerPrefsManager.Instance.SetInt(PlayerPrefsManager.Instance.DicSaveKey[PlayerPrefsManager.SaveKey.DailyTokenGot], progress);
            }
            UserData.Instance.rankPlayed = 0;
        }
        
    }

    /// <summary>
    /// Only logs and posts the event; the local friend list is not changed.
    /// </summary>
    void onReceiveRemoveFriendRequest(byte[] body)
    {
        var dat = serializer.Deserialize<RemoveFriendRequest>(body);

        SparkLog.Log("收到好友邀请! 来自" + dat.owner);
        this.PostEvent(EVENT_ON_REMOVE_FRIEND_REQ, "onReceiveRemoveFriendRequest", dat);
    }

    /// <summary>
    /// Marks an existing entry with relation 0, or adds a new entry that carries the received data.
    /// </summary>
    void onReceiveAddFriendRequest(byte[] body)
    {
        var data = URExtensions.Deserialize<FriendData>(serializer, body);
        var lastest = UserData.Instance.friendList.list.SingleOrDefault(l => l.friend == data.id);
        if (lastest != null)
        {
            lastest.relation = 0;
        }
        else
        {
            lastest = new FriendRelation
            {
                friend = data.id,
                relation = 0,
                time = ClientTime.Now.toUnixtimestamp(),
                data = data
            };
            UserData.Instance.friendList.list.Add(lastest);
        }

        SparkLog.Log("收到好友邀请! 来自" + data.id);
        this.PostEvent(EVENT_ON_ADD_FRIEND_REQ, "onReceiveAddFriendRequest", data);
    }

    /// <summary>
    /// Creates an entry if none exists, then overwrites its data, friend id and relation (1) in
    /// both cases.
    /// </summary>
    void onReceiveAcceptFriendRequest(byte[] body)
    {
        var fd = URExtensions.Deserialize<FriendData>(serializer, body);
        var lastest = UserData.Instance.friendList.list.SingleOrDefault(l => l.friend == fd.id);
        if (lastest==null)
        {
            lastest = new FriendRelation
            {
                time = ClientTime.Now.toUnixtimestamp()
            };
            UserData.Instance.friendList.list.Add(lastest);
        }
        lastest.data = fd;
        lastest.friend = fd.id;
        lastest.relation = 1;
        SparkLog.Log("已接受你的好友申请! 来自" + fd.id);
        this.PostEvent(EVENT_ON_ACCEPT_FRIEND_REQ, "onReceiveAcceptFriendRequest", fd);
    }

    /// <summary>
    /// Stopping heartBeatCo by name before starting it ensures repeated start-ups leave only one
    /// heartbeat loop running.
    /// </summary>
    protected override void onStartUp()
    {
        Log4NetHelper.log("TCP Client starting");
        this.registerPushCommands();

        base.StopCoroutine("heartBeatCo");
        base.StartCoroutine("heartBeatCo");
    }

    /// <summary>
    /// Lazily finds the scene instance and caches it in the static field.
    /// </summary>
    public static URTCPClient Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<URTCPClient>();
            }
            return instance;
        }
    }

    /// <summary>
    /// The token must parse as a GUID, or new Guid throws. The call runs without a wait panel, a
    /// retry prompt or automatic retry.
    /// </summary>
    IEnumerator login(string token, Action<bool, LoginResultProto> callback)
    {
        var guid = new Guid(token);
        var packet = new LoginPacket
        {
            token = guid
        };
        var task = new RPCTask(CMD_LOGIN, packet);
        yield return StartCoroutine(Call(task, false, false));

        callback(task.Completed, task.GetResult<LoginResultProto>());
    }

    /// <summary>
    /// Reuses one task whose rpc_id stays 0, so heartbeats are never queued. It sends every 10
    /// seconds while authenticated, checks each frame while connected but not yet authenticated,
    /// and otherwise waits on checkConnection.
    /// </summary>
    IEnumerator heartBeatCo()
    {
        var heartBeatBody = new byte[0];
        var task = new RPCTask(CMD_HEARTBEAT);
        while (true)
        {
            if (CurrentState == State.Connected && IsConnected)
            {
                if (isAuthed)
                {
                    Send(CMD_HEARTBEAT, heartBeatBody, task);
                    yield return new WaitForSeconds(10);
                }
                else
                {
                    yield return null;
                }
            }
            else
            {
                yield return StartCoroutine(checkConnection());
            }
        }
    }

    /// <summary>
    /// Returns the number of bytes consumed from buffer. It returns 0 when the body is incomplete
    /// or the marker byte is wrong. For example, bodyLen 12 with 20 bytes buffered returns 17 and
    /// leaves 3 bytes. The length is read with BitConverter, the same way Send writes it.
    /// </summary>
    protected override int filter(byte[] buffer, int length)
    {
        if (buffer[0].Equals(0x20) && length >= 5)
        {
            var cmd = buffer[1];
            byte rpcid = buffer[4];
            ushort bodyLen = BitConverter.ToUInt16(buffer, 2);
            if (bodyLen > length - 5)
            {
                return 0;
            }
            else
            {
                byte[] body = new byte[bodyLen];
                Array.Copy(buffer, 5, body, 0, bodyLen);
                try
                {
                    if (rpcid == 0)
                    {
                        if (this.pushCommands.ContainsKey(cmd))
                        {
                            SparkLog.Log(string.Format("[{0}]:TCP Push Command: Command[{1}]", DateTime.Now, cmd));
                            // The push handler is passed to QueueUpdateAction with cmd and body
                            // captured, instead of being run inside filter.
                            this.QueueUpdateAction(() =>
                            {
                                this.pushCommands[cmd](body);
                            });
                        }
                        else
                        {
                            Log4NetHelper.customError("未知的RPC命令:" + cmd);
                        }
                    }
                    else
                    {
                        // Removing the entry before setting body and finished lets Call's polling
                        // loop see a completed task. A reply whose id was already removed, for
                        // example after a timeout, is only logged.
                        if (rpcQueue.ContainsKey(rpcid))
                        {
                            var queued = this.rpcQueue[rpcid];
                            SparkLog.Log(string.Format("[{0}]:TCP RPC Callback: Command[{1}]", DateTime.Now, queued.cmd));
                            this.rpcQueue.Remove(rpcid);
                            queued.body = body;
                            queued.finished = true;
                        }
                        else
                        {
                            Log4NetHelper.customError("RPC回调未找到,可能已超时");
                        }
                    }

                }
                catch (Exception ex)
                {
                    Log4NetHelper.error("RPC回调失败", ex);
                }
            }

            return bodyLen + 5;
        }
        else
        {
            Log4NetHelper.customError("协议错误!");
            return 0;
        }
    }

    /// <summary>
    /// Writes the 5-byte header and the body. When the client is Stopped, the task fails at once
    /// with an exception instead of being sent.
    /// </summary>
    void Send(byte cmd, byte[] body, RPCTask task)
    {
        if (CurrentState != State.Stopped)
        {
            var rpcid = (byte)task.rpc_id;
            var sendBuffer = new MemoryStream();

            sendBuffer.WriteByte(0x20);
            sendBuffer.WriteByte(cmd);
            sendBuffer.Write(BitConverter.GetBytes((ushort)body.Length), 0, 2);
            sendBuffer.WriteByte(rpcid);
            sendBuffer.Write(body, 0, body.Length);

            doSend(sendBuffer, task);
        }
        else
        {
            task.finished = true;
            task.ex = new Exception("TCP连接服务已停止");
        }

    }

    public override void Stop()
    {
        isAuthed = false;
        base.Stop();
    }

    /// <summary>
    /// Returns without sending, and without marking the task, when the client is not connected or
    /// not authenticated (login excepted). The task then stays unfinished until Call's TIMEOUT.
    /// </summary>
    void doSend(MemoryStream sendBuffer, RPCTask task)
    {
        if (CurrentState != State.Connected || (!isAuthed && task.cmd != CMD_LOGIN))
        {
            return;
        }
        try
        {

            if (task != null && task.rpc_id > 0)
            {
                this.rpcQueue.Add((byte)task.rpc_id, task);
            }

            // GetBuffer exposes the stream's underlying array, so Position limits the send to the
            // bytes written.
            this._socket.Send(sendBuffer.GetBuffer(), (int)sendBuffer.Position, 0);


        }
        catch (Exception ex)
        {
            lastException = ex;
            Log4NetHelper.error("TCP发送失败", ex);
            task.finished = true;
            task.ex = lastException;
        }
        finally
        {

        }
    }


    /// <summary>
    /// The id is assigned once per task and kept across retries. Increment % 127 gives 0..126, and
    /// +1 gives 1..127, so a counter of 127 yields id 1. It then waits for a connection and, except
    /// for login, for authentication.
    /// </summary>
    IEnumerator RPC(byte cmd, byte[] body, RPCTask task)
    {
        if (task.rpc_id == 0)
        {
            task.rpc_id = (sbyte)(Math.Abs(Interlocked.Increment(ref this.rpcInc) % 127) + 1);
        }

        yield return StartCoroutine(checkConnection());

        while (CurrentState == State.Connected && (!isAuthed && cmd != CMD_LOGIN))
        {
            yield return null;
        }
        Send(cmd, body, task);
    }

    /// <summary>
    /// A null packet becomes an empty body.
    /// </summary>
    byte[] toBytes(object target)
    {
        if (target != null)
        {
            MemoryStream ms = new MemoryStream();
            serializer.Serialize(ms, target);
            return ms.ToArray();
        }
        else
            return new byte[0];
    }

    /// <summary>
    /// Each attempt can show a WaitPanel, sends the request, then polls finished until TIMEOUT. On
    /// failure the rpc id is removed from rpcQueue, and the user is asked whether to retry
    /// (interactive), or the call retries (autoRetry), or gives up. Every exit from the loop leaves
    /// finished set to true.
    /// </summary>
    IEnumerator Call(RPCTask task, bool interactive = true, bool askRetryWhenError = true, bool autoRetry = false)
    {
        while (true)
        {
            MenuBase wPanel = null;
            if (interactive)
            {
                wPanel = SparkSingleton<UIManager>.Instance.popMenu<MenuBase>("WaitPanel", true);
            }
            DateTime start = DateTime.Now;
            yield return StartCoroutine(RPC(task.cmd, toBytes(task.packet), task));
            while (!task.finished)
            {
                if (DateTime.Now - start < TIMEOUT)
                {
                    yield return null;
                }
                else
                {
                    SparkLog.Log(DateTime.Now + " TCP响应超时,cmd: " + task.cmd);
                    task.ex = new Exception("到服务器的连接似乎有点问题, 是否再尝试一次？");
                    break;
                }
            }
            if (interactive)
            {
                SparkSingleton<UIManager>.Instance.unpopMenu(wPanel);
            }
            if (task.ex != null)
            {
                rpcQueue.Remove((byte)task.rpc_id);
                if (interactive)
                {
                    bool cmClosed = false;
                    bool retry = false;
                    string msg = "到服务器的连接似乎有点问题, 是否再尝试一次？";
                    SparkSingleton<UIManager>.Instance.PopChooseMenu(msg, yesno =>
                    {
                        cmClosed = true;
                        if (yesno)
                        {
                            task.ex = null;
                            task.finished = false;
                            retry = true;
                        }
                        else
                        {
                            task.finished = true;
                            retry = false;
                        }
                    });
                    while (!cmClosed)
                    {
                        yield return null;
                    }
                    if (retry)
                    {
                        continue;
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    if (autoRetry)
                    {
                        task.ex = null;
                        task.finished = false;
                        continue;
                    }
                    else
                    {
                        task.finished = true;
                        break;
                    }
                }
            }
            else
            {
                task.finished = true;
                break;
            }
        }
    }

    /// <summary>
    /// Clears authentication and tries to reconnect after 3 seconds.
    /// </summary>
    protected override void onConnectionError()
    {
        isAuthed = false;
        Log4NetHelper.customError("TCP服务器连接失败, 继续尝试.");
        StartCoroutine(waitAndReconnect());
    }

    IEnumerator waitAndReconnect()
    {
        yield return new WaitForSeconds(3);
        StartCoroutine(checkConnection());
    }

    /// <summary>
    /// Clears authentication and starts reconnecting immediately.
    /// </summary>
    protected override void onConnectionClosed()
    {
        isAuthed = false;
        UnityEngine.Debug.LogWarning("TCP链接已断开");
        StartCoroutine(checkConnection());
    }

    /// <summary>
    /// Logs in with the REST token. A rejected login stops the client and offers a logout. A failed
    /// call, such as a timeout, retries the login while the client is still connected and not yet
    /// authenticated.
    /// </summary>
    protected override void onConnectionEstablished()
    {
        SparkLog.Log("TCP已连接");
        StartCoroutine(login(URRestRequest.token, (success, result) =>
        {
            if (success)
            {
                if (!result.success)
                {
                    SparkLog.Log("TCP验证失败");
                    this.CurrentState = State.Stopped;


                    CommonMenuLogic commonMenu = SparkSingleton<UIManager>.Instance.popMenu<CommonMenuLogic>("CommonMenu", true);
                    commonMenu.setText("连接已断开，请重新登陆");
                    commonMenu.onOKClicked = () =>
                    {
                        SparkSingleton<SparkSDKManager>.Instance.doLogout();
                    };

                }
                else
                {
                    isAuthed = true;
                    SparkLog.Log("TCP验证通过");
                }
            }
            else
            {
                if (CurrentState == State.Connected && !isAuthed)
                {
                    onConnectionEstablished();
                }
            }
        }));

    }

    /// <summary>
    /// Sent as command 200 through debugTask, so it is dropped unless the client is connected and
    /// authenticated.
    /// </summary>
    public void SendLog(string message)
    {
        this.Send(200, toBytes(new CommonResult { Message = message }), this.debugTask);
    }

    /// <summary>
    /// Forwards only Error and Exception logs. Message and stack trace are each cut to 4000
    /// characters and sent as two separate command 200 packets.
    /// </summary>
    void CaptureLog(string log, string stacktrace, LogType type)
    {
        switch(type)
        {
            case LogType.Error:
            case LogType.Exception:
                {
                    if (log.Length > 4000)
                    {
                        log = log.Substring(0, 4000);
                    }
                    if (stacktrace.Length > 4000)
                    {
                        stacktrace = stacktrace.Substring(0, 4000);
                    }
                    this.Send(200, toBytes(new CommonResult { Message = log }), this.debugTask);
                    this.Send(200, toBytes(new CommonResult { Message = stacktrace }), this.debugTask);
                    break;
                }
            case LogType.Assert:
            case LogType.Warning:
            default:
                {
                    break;
                }
                
        }

        

    }
}
