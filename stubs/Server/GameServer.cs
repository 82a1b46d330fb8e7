// Stand-in for the game's game server: TCP on 127.0.0.1 speaking the client's wire format
// (src/ZalroRia/socketclient.cs, src/ProtocolBuffer), answering from in-memory accounts, roles and scenes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Server
{
	public class GameServer
	{
		// Create-role refusal codes carried by 41.
		public const uint ErrorEmptyName = 1;
		public const uint ErrorNameTaken = 2;
		public const uint GroupId = 1;

		private object mLock = new object();
		private TcpListener mListener;
		private List<Session> mSessions = new List<Session>();
		private Dictionary<string, Account> mAccounts = new Dictionary<string, Account>();
		private Dictionary<uint, Scene> mScenes = new Dictionary<uint, Scene>();
		private List<(int id, byte[] body)> mReceived = new List<(int id, byte[] body)>();
		private List<(int id, byte[] body)> mReceivedCenter = new List<(int id, byte[] body)>();
		private long mNextUserId = 10001;
		private long mNextRoleId = 100001;
		private uint mNextSession = 1;

		/// <summary>port 0 picks a free port; Port tells which after Start.</summary>
		public GameServer(int port)
		{
			Port = port;
			DefineScene(1, "scene1", "scene1");
		}

		public int Port;
		/// <summary>Scene and position (world units) of a new role.</summary>
		public uint StartSceneId = 1;
		public float StartX = 10;
		public float StartY = 10;
		/// <summary>View type string sent in 18 for a player entity.</summary>
		public string PlayerViewType = "player";
		/// <summary>Send every echoed script message (20) LZMA-compressed.</summary>
		public bool LzmaScripts = false;
		/// <summary>Echoed script messages whose inner protocol (id byte + body) is at least this long go compressed.</summary>
		public int LzmaThreshold = 4096;

		public void Start()
		{
			mListener = new TcpListener(IPAddress.Loopback, Port);
			mListener.Start();
			Port = ((IPEndPoint)mListener.LocalEndpoint).Port;
			Thread t = new Thread(AcceptLoop);
			t.IsBackground = true;
			t.Start();
		}

		public void Stop()
		{
			if (mListener != null)
				mListener.Stop();
			mListener = null;
			lock (mLock)
			{
				foreach (Session s in mSessions.ToList())
					s.Sock.Close();
			}
		}

		/// <summary>Snapshot of every protocol received inside a tunnel (id 0 or 1): inner id and the bytes after it.</summary>
		public List<(int id, byte[] body)> Received
		{
			get { lock (mLock) return new List<(int id, byte[] body)>(mReceived); }
		}

		/// <summary>Snapshot of those that came through the center tunnel (outer id 1, System.send2Center).</summary>
		public List<(int id, byte[] body)> ReceivedFromCenter
		{
			get { lock (mLock) return new List<(int id, byte[] body)>(mReceivedCenter); }
		}

		public void DefineScene(uint id, string name, string resName)
		{
			lock (mLock)
				mScenes[id] = new Scene { Id = id, Name = name, ResName = resName };
		}

		/// <summary>Adds a role to an account (made if new), as a create role would; returns its id.</summary>
		public long AddRole(string account, string name, uint sex, uint fraction)
		{
			lock (mLock)
				return NewRole(GetAccount(account), name, 1, sex, fraction).Id;
		}

		/// <summary>Sends a protocol to every client: id 40 (logout, body = reason string) as an outer frame, any other id inside a tunnel.</summary>
		public void SendToAll(int id, byte[] body, bool lzma = false)
		{
			lock (mLock)
			{
				foreach (Session s in mSessions)
				{
					if (id == Wire.LogoutId)
						Send(s, Wire.Frame(Wire.LogoutId, body));
					else
						Send(s, Wire.Tunnel((byte)id, body, s.Id, lzma));
				}
			}
		}

		/// <summary>Server logout: 40 with the reason to every client, then each session is closed.</summary>
		public void KickAll(string reason)
		{
			lock (mLock)
			{
				foreach (Session s in mSessions.ToList())
				{
					Log("game: send 40 logout session=" + s.Id + " reason=" + reason);
					Send(s, Wire.Frame(Wire.LogoutId, new WireWriter().Str(reason).ToArray()));
					Close(s);
				}
			}
		}

		/// <summary>Teleports a player: 42 to its client, 19 (state 1) to the others in its scene.</summary>
		public void Teleport(long entityId, float x, float y)
		{
			lock (mLock)
			{
				Session s = mSessions.FirstOrDefault(o => o.Role != null && o.Role.Id == entityId);
				if (s == null)
					return;
				DoTeleport(s, x, y);
			}
		}

		/// <summary>Sends 32 redirectScene to a player; its 33 moves it there.</summary>
		public void Redirect(long entityId, uint sceneId)
		{
			lock (mLock)
			{
				Session s = mSessions.FirstOrDefault(o => o.Role != null && o.Role.Id == entityId);
				Scene scene;
				if (s == null || !mScenes.TryGetValue(sceneId, out scene))
					return;
				s.PendingScene = sceneId;
				Log("game: send 32 redirectScene role=" + entityId + " scene=" + sceneId);
				SendTunnel(s, 32, new WireWriter().Str(scene.Name).Str(scene.ResName).U32(scene.Id).ToArray());
			}
		}

		private void AcceptLoop()
		{
			TcpListener listener = mListener;
			while (true)
			{
				Socket sock;
				try
				{
					sock = listener.AcceptSocket();
				}
				catch (Exception)
				{
					return;
				}
				sock.NoDelay = true;
				Session s;
				lock (mLock)
				{
					s = new Session { Sock = sock, Id = mNextSession++ };
					mSessions.Add(s);
				}
				Log("game: connect session=" + s.Id);
				Thread t = new Thread(() => ReadLoop(s));
				t.IsBackground = true;
				t.Start();
			}
		}

		private void ReadLoop(Session s)
		{
			try
			{
				byte[] head = new byte[3];
				while (ReadExact(s.Sock, head))
				{
					byte id = head[0];
					byte[] body = new byte[BitConverter.ToUInt16(head, 1)];
					if (!ReadExact(s.Sock, body))
						break;
					lock (mLock)
						OnFrame(s, id, body);
				}
			}
			catch (SocketException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
			catch (Exception e)
			{
				Log("game: bad frame session=" + s.Id + ": " + e.Message);
			}
			lock (mLock)
			{
				Log("game: disconnect session=" + s.Id);
				Close(s);
				s.Sock.Close();
			}
		}

		private static bool ReadExact(Socket sock, byte[] buf)
		{
			int got = 0;
			while (got < buf.Length)
			{
				int n = sock.Receive(buf, got, buf.Length - got, SocketFlags.None);
				if (n <= 0)
					return false;
				got += n;
			}
			return true;
		}

		private void OnFrame(Session s, byte outerId, byte[] body)
		{
			if (!mSessions.Contains(s))
				return;
			if (outerId != Wire.TunnelId && outerId != Wire.CenterTunnelId)
			{
				Log("game: recv outer " + outerId + " (ignored) len=" + body.Length);
				return;
			}
			WireReader tunnel = new WireReader(body);
			byte[] inner = tunnel.Block();
			if (inner.Length == 0)
				return;
			WireReader r = new WireReader(inner);
			byte id = r.U8();
			byte[] innerBody = r.Rest();
			mReceived.Add((id, innerBody));
			if (outerId == Wire.CenterTunnelId)
				mReceivedCenter.Add((id, innerBody));
			OnProtocol(s, outerId, id, new WireReader(innerBody));
		}

		private void OnProtocol(Session s, byte tunnel, byte id, WireReader r)
		{
			switch (id)
			{
			case 1:
				OnLogin(s, r.Str(), r.Str(), r.Str());
				break;
			case 5:
				{
					string name = r.Str();
					uint line = r.U32();
					uint sex = r.U32();
					uint fraction = r.U32();
					OnCreateRole(s, name, line, sex, fraction);
				}
				break;
			case 10:
				OnEnter(s, r.U32());
				break;
			case 12:
				{
					bool usePos = r.Bool();
					float x = r.F32();
					float y = r.F32();
					Log("game: recv 12 prepareSceneEnd session=" + s.Id + " usePos=" + usePos + " x=" + x + " y=" + y);
					if (s.Role == null)
						return;
					if (usePos)
					{
						s.Role.X = x;
						s.Role.Y = y;
					}
					EnterScene(s);
				}
				break;
			case 15:
				{
					ushort x = r.U16();
					ushort y = r.U16();
					Log("game: recv 15 moveRequest session=" + s.Id + " x=" + x + " y=" + y);
					MoveAndForward(s, s.MoveState, x, y);
				}
				break;
			case 19:
				{
					r.I64();
					byte state = r.U8();
					ushort x = r.U16();
					ushort y = r.U16();
					Log("game: recv 19 moveNotice session=" + s.Id + " state=" + state + " x=" + x + " y=" + y);
					s.MoveState = state;
					MoveAndForward(s, state, x, y);
				}
				break;
			case 20:
				{
					byte[] buf = r.Block();
					bool lzma = LzmaScripts || buf.Length + 5 >= LzmaThreshold;
					Log("game: recv 20 script session=" + s.Id + " tunnel=" + tunnel + " len=" + buf.Length + " (echo" + (lzma ? ", lzma" : "") + ")");
					Send(s, Wire.Tunnel(20, new WireWriter().Block(buf).ToArray(), s.Id, lzma));
				}
				break;
			case 33:
				Log("game: recv 33 redirectSceneEnd session=" + s.Id);
				if (s.Role == null || s.PendingScene == 0)
					return;
				LeaveScene(s);
				s.Role.SceneId = s.PendingScene;
				s.PendingScene = 0;
				EnterScene(s);
				break;
			case 39:
				Log("game: recv 39 returnLogin session=" + s.Id);
				LeaveScene(s);
				Send(s, Wire.Frame(Wire.LogoutId, new WireWriter().Str("returnLogin").ToArray()));
				Close(s);
				break;
			case 41:
				Log("game: recv 41 returnRole session=" + s.Id + " userID=" + r.I64());
				LeaveScene(s);
				s.Role = null;
				SendRoleList(s);
				break;
			case 42:
				{
					float x = r.F32();
					float y = r.F32();
					Log("game: recv 42 teleport session=" + s.Id + " x=" + x + " y=" + y);
					DoTeleport(s, x, y);
				}
				break;
			default:
				Log("game: recv " + id + " (not handled) session=" + s.Id);
				break;
			}
		}

		private void OnLogin(Session s, string account, string user, string token)
		{
			Log("game: recv 1 login session=" + s.Id + " account=" + account + " user=" + user + " token=" + token);
			Account acc = GetAccount(account);
			s.Acc = acc;
			SendRoleList(s);
			Log("game: send 53 accountFirstLogin first=" + acc.FirstLogin);
			SendTunnel(s, 53, new WireWriter().I64(acc.UserId).U32(GroupId).Bool(acc.FirstLogin).ToArray());
			acc.FirstLogin = false;
		}

		private void OnCreateRole(Session s, string name, uint line, uint sex, uint fraction)
		{
			Log("game: recv 5 createRole session=" + s.Id + " name=" + name + " line=" + line + " sex=" + sex + " fraction=" + fraction);
			if (s.Acc == null)
				return;
			uint error = 0;
			if (string.IsNullOrWhiteSpace(name))
				error = ErrorEmptyName;
			else if (mAccounts.Values.Any(a => a.Roles.Any(o => o.Name == name)))
				error = ErrorNameTaken;
			if (error != 0)
			{
				Log("game: send 41 createRoleError code=" + error);
				SendTunnel(s, 41, new WireWriter().U32(error).ToArray());
				return;
			}
			NewRole(s.Acc, name, line, sex, fraction);
			Log("game: send 4 createRole userID=" + s.Acc.UserId);
			SendTunnel(s, 4, new WireWriter().I64(s.Acc.UserId).U32(GroupId).ToArray());
			SendRoleList(s);
		}

		private void OnEnter(Session s, uint index)
		{
			Log("game: recv 10 enterScene session=" + s.Id + " index=" + index);
			if (s.Acc == null || index >= s.Acc.Roles.Count)
				return;
			LeaveScene(s);
			s.Role = s.Acc.Roles[(int)index];
			Scene scene = mScenes[s.Role.SceneId];
			Log("game: send 11 prepareScene scene=" + scene.Id + " name=" + scene.Name + " res=" + scene.ResName);
			SendTunnel(s, 11, new WireWriter().Str(scene.Name).Str(scene.ResName).U32(scene.Id).ToArray());
		}

		/// <summary>16 to the player, then 18 for each other player in the scene, and 18 about it to them.</summary>
		private void EnterScene(Session s)
		{
			LeaveScene(s);
			Role role = s.Role;
			Log("game: send 16 enterSceneComplete role=" + role.Id + " scene=" + role.SceneId);
			SendTunnel(s, 16, new WireWriter().I64(s.Acc.UserId).I64(role.Id).Str(role.Name).U32(role.LineId)
				.I64(role.Id).U32(role.SceneId).F32(role.X).F32(role.Y).ToArray());
			foreach (Session o in Others(s))
			{
				SendTunnel(s, 18, SeeBody(o.Role));
				SendTunnel(o, 18, SeeBody(role));
			}
			s.InScene = true;
		}

		/// <summary>17 (unsee) about the player to the others in its scene.</summary>
		private void LeaveScene(Session s)
		{
			if (!s.InScene)
				return;
			foreach (Session o in Others(s))
				SendTunnel(o, 17, new WireWriter().I64(s.Role.Id).ToArray());
			s.InScene = false;
		}

		private void MoveAndForward(Session s, byte state, ushort x, ushort y)
		{
			if (s.Role == null)
				return;
			s.Role.X = x / 100f;
			s.Role.Y = y / 100f;
			if (!s.InScene)
				return;
			byte[] body = new WireWriter().I64(s.Role.Id).U8(state).U16(x).U16(y).ToArray();
			foreach (Session o in Others(s))
				SendTunnel(o, 19, body);
		}

		private void DoTeleport(Session s, float x, float y)
		{
			if (s.Role == null)
				return;
			s.Role.X = x;
			s.Role.Y = y;
			Log("game: send 42 teleport role=" + s.Role.Id + " x=" + x + " y=" + y);
			SendTunnel(s, 42, new WireWriter().F32(x).F32(y).ToArray());
			if (!s.InScene)
				return;
			byte[] body = new WireWriter().I64(s.Role.Id).U8(1).U16(Hundredths(x)).U16(Hundredths(y)).ToArray();
			foreach (Session o in Others(s))
				SendTunnel(o, 19, body);
		}

		/// <summary>8 for each role of the account, then 9.</summary>
		private void SendRoleList(Session s)
		{
			if (s.Acc == null)
				return;
			foreach (Role role in s.Acc.Roles)
			{
				WireWriter w = new WireWriter().Str(role.Name).I64(role.Id).U32(role.LineId).U32(role.SceneId)
					.U32(role.Sex).U32(role.Fraction);
				for (int i = 0; i < 9; i++)
					w.Str(string.Empty);
				w.U32(role.Level).Str(string.Empty).Str(string.Empty);
				SendTunnel(s, 8, w.ToArray());
			}
			Log("game: send 8 x" + s.Acc.Roles.Count + ", 9 roleInfoEnd userID=" + s.Acc.UserId);
			SendTunnel(s, 9, new WireWriter().I64(s.Acc.UserId).U32(GroupId).ToArray());
		}

		private byte[] SeeBody(Role role)
		{
			return new WireWriter().I64(role.Id).Str(PlayerViewType).U16(Hundredths(role.X)).U16(Hundredths(role.Y))
				.U16(0).ToArray();
		}

		private static ushort Hundredths(float v)
		{
			return (ushort)Math.Floor(v * 100);
		}

		private IEnumerable<Session> Others(Session s)
		{
			return mSessions.Where(o => o != s && o.InScene && o.Role.SceneId == s.Role.SceneId).ToList();
		}

		private Account GetAccount(string name)
		{
			Account acc;
			if (!mAccounts.TryGetValue(name, out acc))
			{
				acc = new Account { Name = name, UserId = mNextUserId++ };
				mAccounts[name] = acc;
			}
			return acc;
		}

		private Role NewRole(Account acc, string name, uint line, uint sex, uint fraction)
		{
			Role role = new Role { Id = mNextRoleId++, Name = name, LineId = line, SceneId = StartSceneId, Sex = sex,
				Fraction = fraction, X = StartX, Y = StartY };
			acc.Roles.Add(role);
			return role;
		}

		private void SendTunnel(Session s, byte id, byte[] body)
		{
			Send(s, Wire.Tunnel(id, body, s.Id, false));
		}

		private void Send(Session s, byte[] frame)
		{
			try
			{
				s.Sock.Send(frame);
			}
			catch (SocketException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
		}

		/// <summary>
		/// Leaves the scene (17 to the others), drops the session and ends its sending side, so the client
		/// still reads what was sent before it sees the close; the read loop closes the socket.
		/// </summary>
		private void Close(Session s)
		{
			if (!mSessions.Contains(s))
				return;
			LeaveScene(s);
			mSessions.Remove(s);
			try
			{
				s.Sock.Shutdown(SocketShutdown.Send);
			}
			catch (SocketException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
		}

		private static void Log(string line)
		{
			Console.WriteLine(line);
		}
	}
}
