// Stand-in for the game server's state: accounts with their roles, scenes, and the connected sessions.
using System.Collections.Generic;
using System.Net.Sockets;

namespace Server
{
	internal class Role
	{
		public long Id;
		public string Name;
		public uint LineId;
		public uint SceneId;
		public uint Sex;
		public uint Fraction;
		public uint Level = 1;
		/// <summary>Position in world units (x, z); the wire carries hundredths in u16 or floats.</summary>
		public float X;
		public float Y;
	}

	internal class Account
	{
		public string Name;
		public long UserId;
		public bool FirstLogin = true;
		public List<Role> Roles = new List<Role>();
	}

	internal class Scene
	{
		public uint Id;
		public string Name;
		public string ResName;
	}

	internal class Session
	{
		public Socket Sock;
		public uint Id;
		public Account Acc;
		public Role Role;
		/// <summary>True between prepareSceneEnd (12) and leaving the scene; others see it then.</summary>
		public bool InScene;
		/// <summary>Scene named by a server redirect (32) until the client confirms it (33).</summary>
		public uint PendingScene;
		/// <summary>Last move state the client sent in 19; used when forwarding its 15.</summary>
		public byte MoveState = 2;
	}
}
