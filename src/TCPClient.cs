/*
 * Abstract TCP client component that connects on a background thread, receives asynchronously into
 * a growable buffer and hands the bytes to a subclass filter. Socket work runs off Unity's main
 * thread, so subclass event hooks are queued and run from Update, LateUpdate or FixedUpdate.
 * StartUp resolves the address family and starts the connection coroutine; Stop sets the state to
 * Stopped, which the connect and receive paths check before reporting or changing state. filter
 * returns how many bytes it consumed, or 0 to stop parsing until more data arrives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

//------ Usage ------
// 1. Derive your own class, implement the filter, can test some condition
//		and return 0 the specified package size.
// 2. Override the onConnectionError, onConnectionClosed and onStartUp which are event triggers.
// 3. StartUp set server address and port, test connection, and call events if need
// 4. Send call client send package.
// 5. Receiving triggers the receive event.
// 6. QueueUpdateAction to call action in update call.
abstract public class SparkTCPClient : MonoBehaviour {
	protected enum State {
		Uninitialized,
		Initialized,
		Connecting,
		Connected,
		Disconnected,
		Stopped
	}

	public bool IsConnected {
		get {
			return _socket != null && _socket.Connected;
		}
	}

	// System event callback
	protected abstract int filter(byte[] buffer, int length);

	protected abstract void onStartUp ();

	protected abstract void onConnectionError ();

	protected abstract void onConnectionClosed ();

	protected abstract void onConnectionEstablished ();

	protected State CurrentState = State.Uninitialized;

	protected Socket _socket;
	private AddressFamily addrFamily;

	protected System.Exception lastException;

    // TCP server address
    public string server;
    // TCP server port
    public int port;

    // data receive buffer.
    private byte[] buffer = new byte[128];

	private int bufferCurrent;

	private byte[] tmpBuffer;

	private Queue<System.Action> UpdateCalls = new Queue<System.Action>();

	private Queue<System.Action> LateUpdateCalls = new Queue<System.Action>();

	private Queue<System.Action> FixedUpdateCalls = new Queue<System.Action>();

	public void StartUp() {
		IPAddress tmp;
		if (IPAddress.TryParse(server, out tmp)) {
			addrFamily = tmp.AddressFamily;
		}
		else {
			// Host names are resolved synchronously and the first address's family is used; a DNS
			// failure throws out of StartUp.
			addrFamily = Dns.GetHostEntry(server).AddressList[0].AddressFamily;
		}

		// Connecting starts only from Uninitialized or Stopped; otherwise StartUp only re-resolves
		// the address family.
		if (CurrentState == State.Uninitialized || CurrentState == State.Stopped) {
			CurrentState = State.Initialized;

			StartCoroutine (checkConnection());

			onStartUp ();
		}
    }

    public virtual void Stop() {
		// Setting Stopped first lets the connect thread close a socket whose connect completes
		// after this call.
		CurrentState = State.Stopped;

		if (_socket != null) {
			try {
				_socket.Shutdown (SocketShutdown.Both);
				_socket.Disconnect (false);
			} catch (System.Exception) {
				// ignore
			}
			_socket = null;
		}
    }
	
	void Update() {
		callQueuedActions (UpdateCalls);
    }

	void LateUpdate() {
		callQueuedActions (LateUpdateCalls);
    }

	void FixedUpdate() {
		callQueuedActions (FixedUpdateCalls);
	}

	// queue in main update function invoke.
	public void QueueUpdateAction(System.Action action) {
		queueAction (UpdateCalls, action);
	}

	public void QueueLateUpdateAction(System.Action action) {
		queueAction (LateUpdateCalls, action);
	}

	public void QueueFixedUpdateAction(System.Action action) {
		queueAction (FixedUpdateCalls, action);
	}
		
	private void queueAction(Queue<System.Action> queue, System.Action action) {
		lock (queue) {
			queue.Enqueue (action);
		}
	}

	private void callQueuedActions(Queue<System.Action> queue) {
		// The lock is held while actions run; Monitor locks are reentrant, so an action queued
		// from the main thread during the drain is run in the same pass, and an action that throws
		// is logged without stopping the rest.
		lock (queue) {
			while(queue.Count > 0) {
				try {
					queue.Dequeue ().Invoke ();
				} catch (System.Exception e) {
					Debug.LogError (e);
				}
			}
		}
	}

	// ensure connected.
	protected IEnumerator checkConnection() {
		// If already connecting, connected or stopped, no new attempt starts and the coroutine
		// only waits while the state is Connecting.
		if (CurrentState != State.Connecting && 
			CurrentState != State.Stopped && 
			CurrentState != State.Connected) {
			CurrentState = State.Connecting;
			Debug.Log ("[" + System.DateTime.Now.ToString () + "]:TCP start Connecting...");

			var start = System.DateTime.Now;
			if (_socket != null) {
				try {
					_socket.Shutdown (SocketShutdown.Both);
					_socket.Disconnect (false);
				} catch (System.Exception) {
					// ignore
				}
			}
			_socket = new Socket (addrFamily, SocketType.Stream, ProtocolType.Tcp);
			_socket.NoDelay = true;

			// The thread keeps its own reference so it works on the socket created here even if
			// _socket is replaced later.
			Socket sock = _socket;
			Thread thread = new Thread (delegate() {
				int attempts = 0;
				// Up to three connect attempts run back to back with no delay between them.
				while (attempts++ < 3) {
					try {
						sock.Connect (server, port);
						if (CurrentState == State.Stopped) {
							sock.Close ();
							return;
						}
						// Resetting the fill level before receiving keeps leftover bytes from an
						// earlier connection from being parsed.
						bufferCurrent = 0;
						CurrentState = State.Connected;
						lastException = null;
						startReceiving(sock);
						QueueUpdateAction (onConnectionEstablished);

						return;
					}
					catch (System.Exception e) {
						lastException = e;
					}
				}
						
				// A Stop during the attempts suppresses the error event.
				if (CurrentState == State.Stopped) {
					return;
				}
				CurrentState = State.Disconnected;
				Debug.LogWarning ("链接失败," + lastException.Message);
				QueueUpdateAction (onConnectionError);
			});
			thread.Start ();
		}
			
		while (CurrentState == State.Connecting) {
			yield return null;
		}
	}

	private void startReceiving(Socket _sock) {
		_sock.BeginReceive (buffer, bufferCurrent, buffer.Length - bufferCurrent, SocketFlags.None, endRecv, _sock);
	}

	private void endRecv(System.IAsyncResult arg) {
		Socket _sock = arg.AsyncState as Socket;
		int nReceive;
		try {
			nReceive = _sock.EndReceive (arg);
		} catch (System.Exception e) {
			lastException = e;
			_sock.Close ();
			if (CurrentState != State.Stopped) {
				CurrentState = State.Disconnected;
			}
			QueueUpdateAction (onConnectionClosed);
			return;
		}
		// A zero-byte read means the peer closed the connection.
		if (nReceive == 0) {
			_sock.Shutdown (SocketShutdown.Both);
			_sock.Disconnect (true);
			if (CurrentState != State.Stopped) {
				CurrentState = State.Disconnected;
			}
			QueueUpdateAction (onConnectionClosed);
			return;
		}

		// 若是直接使用buffer进行filter的话，filter对应的本地数据可能在下次接收前就会被后续数据修改掉, 
		// 所以若是filter之后有保存或其他处理需要的话。就必须在filter内部进行copy，
		int needParse;
		// After the first pass nReceive is zeroed, so later passes count only bytes left in the
		// buffer; the loop ends when filter returns 0 or nothing is left.
		for (needParse = -1; bufferCurrent + nReceive > 0 && needParse != 0; nReceive = 0) {
			try{
				needParse = filter(buffer, bufferCurrent + nReceive);

				if(needParse == 0)
				{
					// The packet length is read from bytes 2 and 3 plus 5, e.g. 300 gives 305,
					// which exceeds a 128-byte buffer, so the buffer grows to 305 with the
					// received bytes kept.
					ushort packetSize = (ushort)(System.BitConverter.ToUInt16(buffer, 2) + 5);
					if(packetSize > buffer.Length)
					{
						Debug.Log("数据包长度超出缓存: " + packetSize);
						var tmpBuffer = new byte[packetSize];
						System.Array.Copy(buffer, 0, tmpBuffer, 0, bufferCurrent + nReceive);
						buffer = tmpBuffer;
						    
						bufferCurrent = bufferCurrent + nReceive;
						break;
					}
				}
			}
			catch(System.Exception e) {
				Log4NetHelper.error("TCPClient error:", e);
				_sock.Shutdown (SocketShutdown.Both);
				_sock.Disconnect (true);
				CurrentState = State.Disconnected;
				QueueUpdateAction (onConnectionClosed);

				return;
			}

			// E.g. bufferCurrent 0, 50 received, filter consumes 20: the last 30 bytes move to the
			// front and bufferCurrent becomes 30; when filter returns 0 nothing moves and the
			// partial data stays.
			int newBufferCurrent = bufferCurrent + nReceive - needParse;
			System.Array.Copy(buffer, needParse, buffer, 0, newBufferCurrent);
			bufferCurrent = newBufferCurrent;
		}

		// The next receive writes at bufferCurrent, so new bytes are appended after any unparsed
		// remainder.
		startReceiving (_sock);
	}
}
