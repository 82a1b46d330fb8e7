// Stand-in for uLua's LuaScriptMgr.RegisterLib and LuaMethod (global namespace, as in uLua): publishes C#
// functions as a global Lua table of functions.
using System;
using KeraLua;
using LuaInterface;

public struct LuaMethod
{
	public string name;
	public LuaCSFunction func;

	public LuaMethod(string str, LuaCSFunction f)
	{
		name = str;
		func = f;
	}
}

public class LuaScriptMgr
{
	// Makes (or reuses) the global table libName and sets regs[i].name in it to a function calling regs[i].func.
	public static void RegisterLib(IntPtr L, string libName, LuaMethod[] regs)
	{
		Lua lua = LuaBridge.Of(L);
		int top = lua.GetTop();
		if (lua.GetGlobal(libName) != LuaType.Table)
		{
			lua.Pop(1);
			lua.NewTable();
			lua.PushCopy(-1);
			lua.SetGlobal(libName);
		}
		foreach (LuaMethod reg in regs)
		{
			LuaBridge.PushWrapped(lua, reg.func);
			lua.SetField(-2, reg.name);
		}
		lua.SetTop(top);
	}
}
