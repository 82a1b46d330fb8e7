// Stand-in for uLua's LuaInterface.LuaState: one Lua 5.4 state (KeraLua) with the standard libraries,
// plus Lua 5.1's unpack and loadstring; DoString runs a chunk and turns a Lua error into LuaScriptException.
using System;
using System.Text;
using KeraLua;

namespace LuaInterface
{
	// Only the type of DoString's env parameter.
	public class LuaTable
	{
		internal LuaTable()
		{
		}
	}

	public class LuaState
	{
		public IntPtr L;
		readonly Lua lua;

		public LuaState()
		{
			lua = new Lua(true);
			lua.Encoding = Encoding.UTF8;
			L = lua.Handle;
			LuaBridge.AddState(lua);
		}

		// Returns the chunk's results (numbers as double, strings, booleans; anything else as null).
		public object[] DoString(string chunk, string chunkName = "chunk", LuaTable env = null)
		{
			int top = lua.GetTop();
			LuaBridge.PushTraceback(lua);
			if (lua.LoadString(chunk, chunkName) != LuaStatus.OK || lua.PCall(0, -1, top + 1) != LuaStatus.OK)
			{
				string msg = LuaDLL.lua_tostring(L, -1) ?? "Unknown Lua Error";
				lua.SetTop(top);
				throw new LuaScriptException(msg, chunkName);
			}
			object[] results = new object[lua.GetTop() - top - 1];
			for (int i = 0; i < results.Length; i++)
			{
				int index = top + 2 + i;
				switch (lua.Type(index))
				{
					case LuaType.Number:
						results[i] = lua.ToNumber(index);
						break;
					case LuaType.String:
						results[i] = lua.ToString(index, false);
						break;
					case LuaType.Boolean:
						results[i] = lua.ToBoolean(index);
						break;
				}
			}
			lua.SetTop(top);
			return results;
		}
	}
}
