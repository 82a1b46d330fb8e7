using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using ProtocolBuffer;
using UnityEngine;
using Xunit;
using ZalroRia;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class FirstTests
{
	// The client sends a login through socketclient's tunnel frame; the bytes that reach the
	// server decode back to the fields given.
	[Fact]
	public void LoginTravelsInATunnelFrame()
	{
		Harness.Paths();
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		baselogic.loginFunc("127.0.0.1", port, "authA", "userB", "tokenC");
		Socket peer = listener.AcceptSocket();
		byte[] frame = new byte[512];
		int got = 0;
		for (int i = 0; i < 1000 && got < 7; i++) {
			socketclient.shareSocketClient().Update();
			if (peer.Available > 0) got += peer.Receive(frame, got, frame.Length - got, SocketFlags.None);
			System.Threading.Thread.Sleep(5);
		}
		socketclient.shareSocketClient().closeSocket();
		listener.Stop();
		BinaryReader r = new BinaryReader(new MemoryStream(frame, 0, got));
		Assert.Equal(tunnelProtocol.PID, r.ReadByte());
		ushort length = r.ReadUInt16();
		Assert.Equal(got - 3, (int)length);
		ByteArray inner = new ByteArray(r.ReadBytes((int)r.ReadUInt32()));
		byte pid = 0;
		inner.PopValue(ref pid);
		Assert.Equal(loginProtocol.PID, pid);
		loginProtocol login = new loginProtocol();
		login.UnMarshal(inner);
		Assert.Equal(new[] { "authA", "userB", "tokenC" }, new[] { login.mAuthName, login.mUserID, login.mToken });
	}

	// A* over a 10x10 block map with a wall at x = 5 open only at y = 8: the path goes through
	// the gap and never stands on a blocked cell.
	[Fact]
	public void PathGoesAroundAWall()
	{
		GameObject ground = new GameObject("astar-terrain");
		baselogic.terrain = ground.AddComponent<Terrain>();
		baselogic.terrain.terrainData = new TerrainData();
		baselogic.terrain.terrainData.size = new Vector3(10, 0, 10);
		char[] cells = new char[100];
		for (int y = 0; y < 10; y++) {
			for (int x = 0; x < 10; x++) cells[y * 10 + x] = (x == 5 && y != 8) ? '1' : '0';
		}
		baselogic.mBlock = new string(cells);
		ArrayList path = baselogic.pathFinding(new Vector3(2, 0, 2), new Vector3(8, 0, 2));
		Assert.NotEmpty(path);
		bool throughGap = false;
		foreach (object p in path) {
			Vector3 v = (Vector3)p;
			Assert.False(baselogic.isRuntimeBlock((int)v.x, (int)v.z), "on a wall cell: " + v);
			throughGap |= (int)v.x == 5;
		}
		Assert.True(throughGap);
	}
}
