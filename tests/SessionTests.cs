using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Server;
using Xunit;

// Jobs B1-B6 (issue 7): the server session through System.* against the stand-in game server.
// Every global, account and role name here starts with s7.
public class SessionTests
{
	static readonly string[] Entry = { "onConnecting", "onVerifyUser", "onConnectFault", "onRoleInfo",
		"onRoleInfoComplete", "onAccFirstLogin", "onLogout", "onConnectionLost" };
	static readonly string[] Others = { "onCreateRole", "onCreateRoleError", "onPrepareScene", "onRedirectScene",
		"onEnterComplete", "onSeeEntity", "onUnSeeEntity", "onProtocol", "onRemoteMoving", "onMoving",
		"onTeleportSelfCallBack" };

	static SessionTests()
	{
		Harness.Boot();
		// The launch's own login (the SDK's answer) comes first.
		Harness.Frames(() => Harness.Game.Received.Any(p => p.id == 1), 3000);
		Harness.Lua(
			"s7ev = {} s7hooked = {}\n" +
			// Makes the function an event maps to record {name, args...} and then do what it did.
			"function s7hook(f, e)\n" +
			"  local cur = _G[f]\n" +
			"  if cur ~= nil and cur == s7hooked[f] then return end\n" +
			"  local h = function(...) s7ev[#s7ev + 1] = table.pack(e, ...) if cur then return cur(...) end end\n" +
			"  s7hooked[f] = h _G[f] = h\n" +
			"end\n" +
			"function s7names() local t = {} for i, v in ipairs(s7ev) do t[i] = v[1] end return table.concat(t, ' ') end\n" +
			"function s7last(e, a1) for i = #s7ev, 1, -1 do local v = s7ev[i] if v[1] == e and (a1 == nil or v[2] == a1) then return v end end end\n" +
			"function s7deq(a, b)\n" +
			"  if type(a) ~= type(b) then return false end\n" +
			"  if type(a) ~= 'table' then return a == b end\n" +
			"  for k, v in pairs(a) do if not s7deq(v, b[k]) then return false end end\n" +
			"  for k in pairs(b) do if a[k] == nil then return false end end\n" +
			"  return true\n" +
			"end");
		foreach (string e in Others) {
			if (!baselogic.sGlobalEvents.ContainsKey(e)) Harness.Lua("System.setGlobalEvent('" + e + "', 's7_" + e + "')");
		}
	}

	// Clears the record and (re)hooks every event's function.
	static void Reset()
	{
		foreach (string e in Entry.Concat(Others)) {
			Harness.Lua("s7hook('" + baselogic.sGlobalEvents[e] + "', '" + e + "')");
		}
		Harness.Lua("s7ev = {}");
	}

	static string Names()
	{
		return (string)Harness.Lua("return s7names()");
	}

	// Argument k (1-based) of the last event named e.
	static object Arg(string e, int k)
	{
		return Harness.Lua("local v = s7last('" + e + "') return v and v[" + (k + 1) + "]");
	}

	// Runs frames until an event e (with first argument a1, if given) has arrived.
	static bool Until(string e, object a1 = null)
	{
		string arg = a1 == null ? "" : a1 is string ? ", '" + a1 + "'" : ", " + a1;
		return Harness.Frames(() => (bool)Harness.Lua("return s7last('" + e + "'" + arg + ") ~= nil"), 3000);
	}

	// Runs frames until the server has received protocol id with that body (after skip bytes).
	static bool Received(int id, WireWriter body, int skip = 0)
	{
		byte[] b = body.ToArray();
		return Harness.Frames(() => Harness.Game.Received.Any(p => p.id == id && p.body.Skip(skip).SequenceEqual(b)), 3000);
	}

	// A second player: a raw socket speaking the wire format.
	sealed class Peer : IDisposable
	{
		readonly TcpClient mClient = new TcpClient();

		public Peer(string account, int port)
		{
			mClient.Connect(IPAddress.Loopback, port);
			Send(1, new WireWriter().Str(account).Str("p").Str("p"));
		}

		public void Send(byte id, WireWriter body)
		{
			byte[] inner = new WireWriter().U8(id).Raw(body.ToArray()).ToArray();
			mClient.GetStream().Write(Wire.Frame(Wire.TunnelId, new WireWriter().Block(inner).U32(0).ToArray()));
		}

		// Enters role 0's scene at (x, y); returns when the server has it there.
		public void Enter(float x, float y)
		{
			Send(10, new WireWriter().U32(0));
			WireWriter end = new WireWriter().Bool(true).F32(x).F32(y);
			Send(12, end);
			Assert.True(SessionTests.Received(12, end));
		}

		public void Dispose()
		{
			mClient.Close();
		}
	}

	static long EnterScene(string account)
	{
		long id = Harness.Game.AddRole(account, account + "r", 1, 1);
		Login(account);
		Harness.Lua("System.enterGame(0)");
		Assert.True(Until("onPrepareScene"));
		Harness.Lua("System.enterConfirm()");
		Assert.True(Until("onEnterComplete"));
		return id;
	}

	static void Login(string account, int port = 0)
	{
		Reset();
		Harness.Lua("System.login('127.0.0.1', " + (port == 0 ? Harness.Game.Port : port) + ", '" + account + "', '" + account + "u', 's7cert')");
		Assert.True(Until("onRoleInfoComplete"), account + ": no role list; " + Names());
		Assert.True(Until("onAccFirstLogin"));
	}

	static void Disconnect()
	{
		Harness.Lua("System.disconnect()");
	}

	// B1: a login connects, verifies, lists each role of the account and tells a first login; the
	// account file is kept in the persistent folder; a closed port gives onConnectFault.
	[Fact]
	public void LoginListsRoles()
	{
		long id1 = Harness.Game.AddRole("s7b1", "s7b1a", 1, 2);
		Harness.Game.AddRole("s7b1", "s7b1b", 2, 3);
		Login("s7b1");
		Assert.Equal("onConnecting onVerifyUser onRoleInfo onRoleInfo onRoleInfoComplete onAccFirstLogin", Names());
		Assert.Equal("s7b1a", Harness.Lua("return s7ev[3][2]"));
		Assert.Equal((double)id1, Harness.Lua("return s7ev[3][3]"));
		Assert.Equal("s7b1b 1 2 3", Harness.Lua("local v = s7ev[4] return string.format('%s %d %d %d', v[2], v[4], v[5], v[6])"));
		Assert.Equal(true, Arg("onAccFirstLogin", 3));
		WireReader login = new WireReader(Harness.Game.Received.Last(p => p.id == 1).body);
		Assert.Equal(new[] { "s7b1", "s7b1u", "s7cert" }, new[] { login.Str(), login.Str(), login.Str() });
		Assert.True(System.IO.File.Exists(UnityEngine.Application.persistentDataPath + "/accountInfo.xml"));
		Login("s7b1");
		Assert.Equal(false, Arg("onAccFirstLogin", 3));

		TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
		closed.Start();
		int port = ((IPEndPoint)closed.LocalEndpoint).Port;
		closed.Stop();
		Reset();
		Harness.Lua("System.login('127.0.0.1', " + port + ", 's7b1', 's7b1u', 's7cert')");
		Assert.True(Until("onConnectFault"));
		Assert.Equal("onConnecting onConnectFault", Names());
		// The socket's own error code for a refused connect (111 on Linux, 10061 on Windows).
		SocketException refused = Assert.Throws<SocketException>(() => new TcpClient().Connect(IPAddress.Loopback, port));
		Assert.Equal((double)refused.ErrorCode, Arg("onConnectFault", 1));
	}

	// B2: a new role is announced and listed, its index kept in accountInfo.xml for the next
	// login; an empty or taken name is refused with the server's code.
	[Fact]
	public void CreateRole()
	{
		Login("s7b2");
		Harness.Lua("s7ev = {} System.createRole('s7b2hero', 2, 3, 1)");
		Assert.True(Until("onRoleInfoComplete"));
		Assert.Equal("onCreateRole onRoleInfo onRoleInfoComplete", Names());
		Assert.Equal(Arg("onRoleInfoComplete", 1), Arg("onCreateRole", 1));
		Assert.Equal("s7b2hero 2 3", Harness.Lua("local v = s7last('onRoleInfo') return string.format('%s %d %d', v[2], v[5], v[6])"));
		Assert.True(Received(5, new WireWriter().Str("s7b2hero").U32(1).U32(2).U32(3)));
		Login("s7b2");
		Assert.Equal(1.0, Harness.Lua("return System.getSelectRole()"));

		Harness.Lua("System.createRole('', 1, 1, 0)");
		Assert.True(Until("onCreateRoleError"));
		Assert.Equal((double)GameServer.ErrorEmptyName, Arg("onCreateRoleError", 1));
		Harness.Lua("s7ev = {} System.createRole('s7b2hero', 1, 1, 0)");
		Assert.True(Until("onCreateRoleError"));
		Assert.Equal((double)GameServer.ErrorNameTaken, Arg("onCreateRoleError", 1));
		Assert.Equal("onCreateRoleError", Names());
		Disconnect();
	}

	// B3: entering shows the scene to prepare, then the entry and the other player there; its
	// leaving unsees it; a redirect is confirmed into the new scene.
	[Fact]
	public void EnterTheGame()
	{
		long peerId = Harness.Game.AddRole("s7b3p", "s7b3pr", 1, 1);
		long id = Harness.Game.AddRole("s7b3", "s7b3r", 1, 1);
		using (Peer peer = new Peer("s7b3p", Harness.Game.Port)) {
			peer.Enter(20.5f, 30.25f);
			Login("s7b3");
			Harness.Lua("System.enterGame(0)");
			Assert.True(Until("onPrepareScene"));
			Assert.Equal("scene1 scene1 1", Harness.Lua("local v = s7last('onPrepareScene') return string.format('%s %s %d', v[2], v[3], v[4])"));
			Harness.Lua("System.enterConfirm()");
			Assert.True(Until("onSeeEntity", peerId));
			Assert.Equal((double)id, Arg("onEnterComplete", 2));
			Assert.Equal("s7b3r 1 10 10", Harness.Lua("local v = s7last('onEnterComplete') return string.format('%s %d %g %g', v[4], v[7], v[8], v[9])"));
			Assert.Equal("player 20.5 30.25 0", Harness.Lua("local v = s7last('onSeeEntity', " + peerId + ") return string.format('%s %g %g %g', v[3], v[4], v[5], v[6])"));
			Harness.Lua("s7ev = {}");
		}
		Assert.True(Until("onUnSeeEntity", peerId));

		Harness.Game.DefineScene(707, "s7scene", "s7res");
		Harness.Game.Redirect(id, 707);
		Assert.True(Until("onRedirectScene"));
		Assert.Equal("s7scene s7res 707", Harness.Lua("local v = s7last('onRedirectScene') return string.format('%s %s %d', v[2], v[3], v[4])"));
		Harness.Lua("System.redirectConfirm()");
		Assert.True(Harness.Frames(() => (double?)Arg("onEnterComplete", 6) == 707, 3000));
		Disconnect();
	}

	// B4: back to the role list; back to login (a server logout, then the close); reLogin after a
	// disconnect; a server's logout of everyone.
	[Fact]
	public void Leave()
	{
		EnterScene("s7b4");
		Harness.Lua("s7ev = {} System.returnRole()");
		Assert.True(Until("onRoleInfoComplete"));
		Assert.Equal("onRoleInfo onRoleInfoComplete", Names());
		Assert.Equal("s7b4r", Arg("onRoleInfo", 1));
		Assert.Contains(Harness.Game.Received, p => p.id == 41);

		Harness.Lua("s7ev = {} System.returnLogin()");
		Assert.True(Until("onConnectionLost"));
		Assert.Equal("onLogout onConnectionLost", Names());
		Assert.Equal("returnLogin", Arg("onLogout", 1));

		Harness.Lua("s7ev = {} System.reLogin()");
		Assert.True(Until("onAccFirstLogin"));
		Assert.Equal("onConnecting onVerifyUser onRoleInfo onRoleInfoComplete onAccFirstLogin", Names());
		Harness.Lua("s7ev = {}");
		Disconnect();
		Harness.Frames(() => false, 20);
		Assert.Equal("", Names());

		GameServer own = new GameServer(0);
		own.Start();
		try {
			Login("s7b4", own.Port);
			Harness.Lua("s7ev = {}");
			own.KickAll("s7kick");
			Assert.True(Until("onConnectionLost"));
			Assert.Equal("onLogout onConnectionLost", Names());
			Assert.Equal("s7kick", Arg("onLogout", 1));
		} finally {
			own.Stop();
		}
	}

	// B5: script messages come back from the server's echo with the same values, a large one
	// LZMA-compressed by the server; send2Center goes through the center tunnel.
	[Fact]
	public void ScriptMessagesRoundTrip()
	{
		Login("s7b5");
		Harness.Lua("s7msg = { 1.5, true, 's7', { 1, 'two', false, sub = { x = 3, deep = { 'y' } } }, 123456789012 }\n" +
			"s7ev = {} System.send(table.unpack(s7msg))");
		Assert.True(Until("onProtocol"));
		Assert.Equal(true, Harness.Lua("local v = s7last('onProtocol') return v.n == 6 and s7deq({ table.unpack(v, 2, v.n) }, s7msg)"));

		Harness.Lua("s7big = string.rep('s7', 3000) s7ev = {} System.send(s7big, 7)");
		Assert.True(Until("onProtocol"));
		Assert.Equal(true, Harness.Lua("local v = s7last('onProtocol') return v.n == 3 and v[2] == s7big and v[3] == 7"));

		Harness.Lua("s7ev = {} System.send2Center('s7c', 2)");
		Assert.True(Until("onProtocol"));
		Assert.Equal("s7c 2", Harness.Lua("local v = s7last('onProtocol') return string.format('%s %d', v[2], v[3])"));
		Assert.Contains(Harness.Game.ReceivedFromCenter, p => p.id == 20);
		Disconnect();
	}

	// B6: the hero's moves go out as 15 and 19 in hundredths; another player's move reaches its
	// remote actor (made as the scripts make it), which walks to the new target.
	[Fact]
	public void MovementSync()
	{
		long peerId = Harness.Game.AddRole("s7b6p", "s7b6pr", 1, 1);
		long hero;
		using (Peer peer = new Peer("s7b6p", Harness.Game.Port)) {
			peer.Enter(20.5f, 30.25f);
			hero = EnterScene("s7b6");
			Assert.True(Until("onSeeEntity", peerId));
			Harness.Lua("System.moveLogic(12.5, 6.25) System.moveSync(2, 3.5, 4.75)");
			Assert.True(Received(15, new WireWriter().U16(1250).U16(625)));
			Assert.True(Received(19, new WireWriter().U8(2).U16(350).U16(475), 8));

			Harness.Lua("System.createActorAsync('remote', " + peerId + ", 'player', 's7a', '', '', '', 20.5, 30.25, 0, 1, false, 5, nil, 1, 1, 1, '', '', '', '')");
			Assert.True(Harness.Frames(() => (bool)Harness.Lua("return System.getActorPosition(" + peerId + ") ~= nil"), 3000));
			peer.Send(19, new WireWriter().I64(peerId).U8(1).U16(2150).U16(3025));
			Assert.True(Until("onRemoteMoving", peerId));
			Assert.Equal("1 21.5 30.25", Harness.Lua("local v = s7last('onRemoteMoving') return string.format('%d %g %g', v[3], v[4], v[5])"));
			Assert.True(Harness.Frames(() => (bool)Harness.Lua("local x, z = System.getActorPosition(" + peerId + ") return math.abs(x - 21.5) < 1e-3 and math.abs(z - 30.25) < 1e-3"), 3000));
		}

		// A teleport moves the hero in the scene (s7s: a 16 x 16 map whose cell (10, 6) has area state 2).
		Harness.Lua("System.createScene('s7s', 1)");
		Assert.True(Harness.Frames(() => (double)Harness.Lua("return System.getLoadPercent()") >= 1, 3000));
		Harness.Frames(() => false, 5);
		Harness.Lua("System.createActorAsync('local', " + hero + ", 'user', 's7a', '', '', '', 2, 3, 0, 1, false, 5, nil, 1, 1, 1, '', '', '', '')");
		Assert.True(Harness.Frames(() => (bool)Harness.Lua("return System.getActorPosition(" + hero + ") ~= nil"), 3000));
		Harness.Lua("s7ev = {}");
		Harness.Game.Teleport(hero, 10.5f, 6.25f);
		Assert.True(Until("onTeleportSelfCallBack"));
		Assert.Equal("onMoving onTeleportSelfCallBack", Names());
		Assert.Equal("10.5 6.25 2", Harness.Lua("local v = s7last('onMoving') return string.format('%g %g %d', v[2], v[3], v[4])"));
		Assert.Equal("10.5 6.25", Harness.Lua("return string.format('%g %g', System.getActorPosition(" + hero + "))"));
		Harness.Lua("System.clearScene(1)");
		Disconnect();
	}

	// B4 rule: a frame with an id the client does not know is passed over; the logout behind it arrives.
	[Fact]
	public void UnknownFrameIsSkipped()
	{
		TcpListener server = new TcpListener(IPAddress.Loopback, 0);
		server.Start();
		try {
			Reset();
			Harness.Lua("System.login('127.0.0.1', " + ((IPEndPoint)server.LocalEndpoint).Port + ", 'x22', 'x22u', 'x22cert')");
			using (TcpClient peer = server.AcceptTcpClient()) {
				byte[] frames = Wire.Frame(99, new byte[] { 1, 2, 3 }).Concat(Wire.Frame(Wire.LogoutId, new WireWriter().Str("x22skip").ToArray())).ToArray();
				peer.GetStream().Write(frames);
				Assert.True(Until("onLogout", "x22skip"), Names());
			}
		} finally {
			server.Stop();
			Disconnect();
		}
	}

	// B1/B4 rule: a disconnect while the connect is still pending ends that attempt; a later login
	// to a closed port gets only onConnectFault.
	[Fact]
	public void DisconnectWhileConnectingEndsTheAttempt()
	{
		TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
		closed.Start();
		int port = ((IPEndPoint)closed.LocalEndpoint).Port;
		closed.Stop();
		Reset();
		Harness.Lua("System.login('127.0.0.1', " + Harness.Game.Port + ", 'x22d', 'x22du', 'x22cert') System.disconnect()");
		System.Threading.Thread.Sleep(300);
		Harness.Lua("System.login('127.0.0.1', " + port + ", 'x22d', 'x22du', 'x22cert')");
		Assert.True(Until("onConnectFault"));
		Harness.Frames(() => false, 20);
		Assert.Equal("onConnecting onConnecting onConnectFault", Names());
	}
}
