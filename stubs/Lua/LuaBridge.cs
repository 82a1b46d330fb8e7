// Stand-in plumbing for uLua's LuaInterface (no uLua counterpart): finds the KeraLua object of a lua_State
// pointer, and runs registered C# functions so that their errors are raised by Lua code, never by a longjmp
// across .NET frames.
using System;
using System.Collections.Generic;
using KeraLua;

namespace LuaInterface
{
	internal static class LuaBridge
	{
		// Thrown by LuaDLL.luaL_error inside a registered function; the function's wrapper turns it into a Lua error.
		internal sealed class ErrorSignal : Exception
		{
			internal ErrorSignal(string message) : base(message)
			{
			}
		}

		const string WrapKey = "ulua.stub.wrap";
		const string TracebackKey = "ulua.stub.traceback";
		// A light userdata no script can make: the first result a failed C# function returns.
		static readonly IntPtr Failed = (IntPtr)0x4C756146;

		// Run once in every state. The wrapper tail-calls check, so error level 2 is the caller of the library function.
		const string InitChunk =
			"local failed, error, select = ...\n" +
			"unpack = table.unpack\n" +
			"loadstring = load\n" +
			"local function check(...)\n" +
			"\tif ... == failed then error((select(2, ...)), 2) end\n" +
			"\treturn ...\n" +
			"end\n" +
			"local function wrap(f)\n" +
			"\treturn function(...) return check(f(...)) end\n" +
			"end\n" +
			"return wrap, debug.traceback\n";

		[ThreadStatic] static int t_depth;
		static readonly object s_lock = new object();
		static Lua s_main;
		static readonly Dictionary<IntPtr, Lua> s_states = new Dictionary<IntPtr, Lua>();
		static readonly List<LuaFunction> s_keep = new List<LuaFunction>();

		// True while a registered C# function runs on this thread.
		internal static bool InCall
		{
			get { return t_depth > 0; }
		}

		internal static Lua Of(IntPtr L)
		{
			Lua lua = s_main;
			if (lua != null && lua.Handle == L)
			{
				return lua;
			}
			lock (s_lock)
			{
				if (!s_states.TryGetValue(L, out lua))
				{
					lua = Lua.FromIntPtr(L);
					s_states[L] = lua;
				}
				return lua;
			}
		}

		internal static void AddState(Lua lua)
		{
			lock (s_lock)
			{
				s_states[lua.Handle] = lua;
				s_main = lua;
			}
			Init(lua);
		}

		static void Init(Lua lua)
		{
			int top = lua.GetTop();
			if (lua.LoadString(InitChunk, "=ulua") != LuaStatus.OK)
			{
				throw new LuaException(lua.ToString(-1, false));
			}
			lua.PushLightUserData(Failed);
			lua.GetGlobal("error");
			lua.GetGlobal("select");
			if (lua.PCall(3, 2, 0) != LuaStatus.OK)
			{
				string msg = lua.ToString(-1, false);
				lua.SetTop(top);
				throw new LuaException(msg);
			}
			lua.SetField((int)LuaRegistry.Index, TracebackKey);
			lua.SetField((int)LuaRegistry.Index, WrapKey);
			lua.SetTop(top);
		}

		// Pushes the message handler that DoString runs its chunk with.
		internal static void PushTraceback(Lua lua)
		{
			lua.GetField(LuaRegistry.Index, TracebackKey);
		}

		// Pushes a Lua function that calls f and raises, from Lua, any error f ended with.
		internal static void PushWrapped(Lua lua, LuaCSFunction f)
		{
			LuaFunction c = luaState => Invoke(f, luaState);
			lock (s_lock)
			{
				s_keep.Add(c);
			}
			lua.GetField(LuaRegistry.Index, WrapKey);
			lua.PushCFunction(c);
			if (lua.PCall(1, 1, 0) != LuaStatus.OK)
			{
				string msg = lua.ToString(-1, false);
				lua.Pop(1);
				throw new LuaException(msg);
			}
		}

		static int Invoke(LuaCSFunction f, IntPtr L)
		{
			string msg;
			t_depth++;
			try
			{
				return f(L);
			}
			catch (LuaException e)
			{
				msg = e.Message;
			}
			catch (ErrorSignal e)
			{
				msg = e.Message;
			}
			catch (Exception e)
			{
				msg = e.ToString();
			}
			finally
			{
				t_depth--;
			}
			Lua lua = Of(L);
			lua.SetTop(0);
			lua.PushLightUserData(Failed);
			lua.PushString(msg);
			return 2;
		}
	}
}
