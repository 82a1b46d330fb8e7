using UnityEngine;
using System.Text;
using System.Net.Sockets;
using System.Threading;
using System;
using System.Collections.Generic;
using ProtocolBuffer;

namespace ZalroRia {
	/// <summary>
	/// Singleton TCP client polled from Update on the main thread; only the connect callback runs
	/// on another thread, and it talks back only through the two reset events.
	/// </summary>
	public class socketclient
	{
		private Socket client;
		private ByteArray mOStream;
		private ByteArray mOBuffer;
		private ByteArray mIBuffer;
		private ByteArray mIStream;
		/// <summary>
		/// One size for all four buffers and for the socket send and receive buffers; SendReady
		/// never moves more than this into the send buffer at once.
		/// </summary>
		private uint mBufferSize = 256 * 1024;
		private enum SocketState
		{
			IDLE,
			CONNECTING,
			CONNECTED
		};
		private SocketState mState;
		private int mErrorCode;
		private Dictionary<uint, Protocol> sProtoStubs = new Dictionary<uint, Protocol>();
		/// <summary>
		/// The connect callback sets these from a worker thread; Update drains them, so engine
		/// callbacks always fire on the main thread.
		/// </summary>
		private ManualResetEvent mConnectSuccess = new ManualResetEvent (false);
		private ManualResetEvent mConnectFail = new ManualResetEvent (false);
		/// <summary>
		/// Reused wrappers: each send overwrites the wrapper's payload, so the outgoing bytes must
		/// be marshalled before the next send call.
		/// </summary>
		private tunnelProtocol tunnelCommon = new tunnelProtocol(null, 0u, tunnelProtocol.PID);
		private tunnelProtocol tunnelCenter = new tunnelProtocol(null, 0u, tunnelProtocol.PCID);
		
		public socketclient ()
		{
			mOStream = new ByteArray (mBufferSize);
			mOBuffer = new ByteArray (mBufferSize);
			mIStream = new ByteArray (mBufferSize);
			mIBuffer = new ByteArray (mBufferSize);

			registerProtocol (logoutProtocol.logoutProto);
			registerProtocol (tunnelProtocol.sTunnel);
		}
		private static socketclient sSocket = null;

        public static socketclient shareSocketClient()
		{
			if (sSocket == null) sSocket = new socketclient();
			return sSocket;
		}
		
		/** 连接服务器 */
		public void connect(string ip, int port)
		{
			if(mState == SocketState.IDLE)
			{
				// 确认网络类型
				string realIp = string.Empty;
				System.Net.Sockets.AddressFamily ipMode = AddressFamily.InterNetwork;
				// Resolves the address family and the address to dial, so the socket can be built
				// for the right family; the connect uses realIp, not ip.
				ApiDLL.getIPType(ip, port.ToString(), out realIp, out ipMode);

				client = new Socket(ipMode, SocketType.Stream, ProtocolType.Tcp);
				client.SetSocketOption(SocketOptionLevel.Socket ,SocketOptionName.SendBuffer ,(int)mBufferSize );
				client.SetSocketOption(SocketOptionLevel.Socket ,SocketOptionName.ReceiveBuffer ,(int)mBufferSize );
				client.BeginConnect(realIp, port, new AsyncCallback(Connected), client);
				// Set after BeginConnect returns; a connect that completes at once only sets an
				// event, and Update reads it on a later frame.
				mState = SocketState.CONNECTING;
			}
		}
	
		/** 发送协议给服务器 */
		public void send(Protocol proto)
		{
			// Sends while CONNECTING are still queued and go out once the socket is writable.
			if(mState == SocketState.IDLE)
				return;
			tunnelCommon.createProtocol(proto);
			_Send(tunnelCommon);

        }

        public void send2Center(Protocol proto)
        {
            if (mState == SocketState.IDLE)
                return;
            tunnelCenter.createProtocol(proto);
            _Send(tunnelCenter);
        }

        /** 注册服务器通知的协议 */
        public void registerProtocol(Protocol proto)
		{
			// Dictionary.Add throws on a duplicate ID, so each protocol ID can be registered only
			// once.
			sProtoStubs.Add(proto.mProtocolID, proto);
		}

		public void Update()
		{
			if(mState == SocketState.IDLE)
				return;

			if(mState == SocketState.CONNECTING)
			{
				// Fail is checked before success; only one of the two is ever set per connect
				// attempt.
				if(mConnectFail.WaitOne(0))
				{
					mState = SocketState.IDLE;
					mConnectFail.Reset();
					baselogic.onConnectionFail(mErrorCode);
				}
				if(mConnectSuccess.WaitOne(0))
				{
					mState = SocketState.CONNECTED;
					mConnectSuccess.Reset();
					baselogic.onConnected();			
				}
			}
			else if(mState == SocketState.CONNECTED)
			{
				if(client != null && client.Poll(0, SelectMode.SelectError))
				{
					baselogic.onConnectionLost();
					closeSocket();
					return;
				}

				// 检查服务器发过来的消息
				if(client != null && client.Poll(0, SelectMode.SelectRead))
				{
					// A readable socket with no bytes available means the peer closed the
					// connection.
					if(client.Available == 0)
					{
						baselogic.onConnectionLost();
						closeSocket();
						return;
					}
					while(client.Available > 0)
					{
						// Reads in chunks no larger than the buffer, appending each chunk to
						// mIStream so partial frames wait for the next frame.
						int bytesReceived = -1;
						try{
							bytesReceived = client.Receive(mIBuffer.GetBytes(), 0, (int)Math.Min(mIBuffer.GetSize(), client.Available), SocketFlags.None);
						}
						catch(SocketException e)
						{
							// A reset connection throws here; it is lost like any other.
							Debug.Log(e.Message);
						}
						if(bytesReceived == -1)
						{
							baselogic.onConnectionLost();
							closeSocket();
							return;
						}
						mIBuffer.mPos = (uint)bytesReceived;
						mIStream.Insert(mIBuffer, 0, (uint)bytesReceived);
					}
					Protocol proto = null;
					// Decodes every complete frame in the stream; Decode returns null when a frame
					// is incomplete, and passes over a frame whose ID is unknown.
					while((proto = Decode()) != null){
						OnProtocol(proto);						
					}
				}

				// 检查发送消息
				if(client != null && client.Poll(0, SelectMode.SelectWrite))
				{
					// Returning here also skips nothing else, since sending is the last step of
					// the update.
					if(mOBuffer.GetLength() == 0)
					{
						return;
					}
					int bytesSent = 0;
					try{
						bytesSent = client.Send(mOBuffer.GetBytes(), 0, (int)mOBuffer.GetLength(), SocketFlags.None);
					}
					catch(SocketException e)
					{
						Debug.Log(e.Message);
						baselogic.onConnectionLost();
						closeSocket();
						return;
					}
					if(bytesSent == -1)
					{
						baselogic.onConnectionLost();
						closeSocket();
						return;
					}
					// Only the bytes Send accepted are dropped; the rest go first on a later update,
					// and SendReady refills from the queue once the buffer is empty.
					mOBuffer.Erase(0, (uint)bytesSent);
					SendReady();
				}
			}
		}
		
		private void Connected(IAsyncResult iar)
		{
			// The socket that began this connect; closeSocket may have closed it since, and then
			// its result is dropped.
			Socket socket = (Socket)iar.AsyncState;
			try{
				socket.EndConnect( iar );
			}catch(SocketException e)
			{
				if(socket != client)
					return;
				// Stored for the main thread, which reads it only after seeing the fail event.
				mErrorCode = e.ErrorCode;
				mConnectFail.Set();
				return;
			}
			if(socket == client)
				mConnectSuccess.Set();
		}

		/// <summary>
		/// Queues the marshalled bytes and moves them into the send buffer only if that buffer is
		/// empty.
		/// </summary>
		private void _Send(Protocol proto)
		{
			ByteArray data = proto.Marshal();
			mOStream.Insert(data);
			SendReady();
		}
		
		private void SendReady()
		{
			// Only refills an empty send buffer, so queued bytes keep their order.
			if(mOBuffer.GetLength() != 0)
				return;
			
			if(mOStream.GetLength() == 0)
				return;
			
			// Example: with 300 KB queued and a 256 KB buffer, 256 KB move now and 44 KB stay
			// queued.
			uint size = Math.Min(mBufferSize, mOStream.GetLength());			
			mOBuffer.Insert(mOStream, 0, size);
			mOStream.Erase(0, size);
		}

		private void OnProtocol(Protocol proto)
		{
            if(proto.mProtocolID == tunnelProtocol.PID)
            {
                tunnelProtocol tp = proto as tunnelProtocol;
                Protocol realProtocol = tp.GetProtocol();
                if (realProtocol == null) return;
                baselogic.onProtocol(realProtocol);
            }
            // The logout protocol carries a reason code.
            if(proto.mProtocolID == logoutProtocol.PID)
			{
				logoutProtocol p = proto as logoutProtocol;
				baselogic.onLogout(p.mReason);
			}
		}
		
		private bool mPolicyChecked = false;
		private bool ProtocolPolicy(uint vProtoID)
		{
			Protocol stub;
			if(!sProtoStubs.TryGetValue(vProtoID, out stub))
				return false;
			return true;
		}

		private Protocol CreateProtocol(uint vProtoID)
		{
			Protocol stub = null;
			if(!sProtoStubs.TryGetValue(vProtoID, out stub))
				return null;
			return stub.Clone();
		}



		private ByteArray data = new ByteArray(2048);
		/// <summary>
		/// Frame layout read here: one ID byte, then a length-prefixed body read by PopValueEx. The
		/// first pass only peeks and rolls back, so no bytes are consumed until the whole frame is
		/// present.
		/// </summary>
		private Protocol Decode()
		{
			byte protoID = 0;
			ushort length = 0;
			
			if(!mPolicyChecked)
			{
				mIStream.TransBegin();
				if(!mIStream.PopValue(ref protoID))
				{
					mIStream.Rollback();
					return null;
				}
				
				if(!mIStream.PopValue(ref length))
				{
					mIStream.Rollback();
					return null;
				}
				mIStream.Rollback();
				
				// An unregistered ID is not refused here: its frame is read whole below and dropped,
				// so later frames do not wait behind it.
				if(ProtocolPolicy(protoID))
					mPolicyChecked = true;
			}
			
			data.Clear();
			mIStream.TransBegin();
			if(!mIStream.PopValue(ref protoID))
			{
				mIStream.Rollback();
				return null;
			}
		
			if(!mIStream.PopValueEx(data))
			{
				mIStream.Rollback();
				return null;
			}
			
			// A null result still commits, so the frame is skipped, and decoding goes on with the
			// next frame.
			Protocol proto = CreateProtocol(protoID);
	
			if(proto != null)
				proto.UnMarshal(data);
			mIStream.Commit();
			mPolicyChecked = false;
			return proto != null ? proto : Decode();
		}
		public void closeSocket()
		{
			if(client != null){
				// Buffers are cleared only when connected; the socket is closed in every state, so
				// a pending connect ends with it and its events are dropped.
				if(mState == SocketState.CONNECTED)
				{
					mOBuffer.Clear();
					mOStream.Clear();
					mIBuffer.Clear();
					mIStream.Clear();
				}
				client.Close();
				client = null;
			}
			mConnectSuccess.Reset();
			mConnectFail.Reset();
			mState = SocketState.IDLE;
		}
	}

}
