/*
 * Exposes two C# callbacks to Lua as the "Lucky" library. Each one resolves a window object from
 * the name in Lua argument 1, fetches its uilucky component and forwards the remaining arguments
 * to that component. registerFunc must run once the Lua state in luahelper.luaModule.L exists, and
 * before any script calls Lucky.addItem or Lucky.startLucky.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LuaInterface;

public class luckyfunction
{
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    private static int addItem(IntPtr luaState)
    {
		string name = LuaInterface.LuaDLL.lua_tostring(luaState, 1);
		// Lua numbers arrive as doubles and the cast truncates them, so 12.9 becomes item 12.
		uint itemId = (uint)LuaInterface.LuaDLL.lua_tonumber(luaState, 2);
		string popText = LuaInterface.LuaDLL.lua_tostring(luaState, 3);
		
		// A missing window, or one without uilucky, is only logged; the callback still returns 0,
		// so Lua gets no result and no error.
		GameObject parent = windowfunction.getWindowObject(name);
		if (null == parent) 
		{
			MonoBehaviour.print("窗口对象 - " + name + "没有找到");
			return 0;
		}

		uilucky lucky = parent.GetComponent<uilucky>();
		
		if (null == lucky)
		{
			MonoBehaviour.print("窗口对象 - " + name + "类型错误");
			return 0;
		}
		
		//将parent对象保存，供之后的动效来用
		lucky.setParentName(name);
		
		lucky.addItem(itemId, popText);

        return 0;
	}

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    private static int startLucky(IntPtr luaState)
    {
		string name = LuaInterface.LuaDLL.lua_tostring(luaState,1);
		int state = (int)LuaInterface.LuaDLL.lua_tonumber(luaState,2);
		int kind = (int)LuaInterface.LuaDLL.lua_tonumber(luaState, 3);
        int disccount = (int)LuaInterface.LuaDLL.lua_tonumber(luaState, 4);
        GameObject parent = windowfunction.getWindowObject(name);
		if (null == parent) 
		{
			MonoBehaviour.print("窗口对象 - " + name + "没有找到");
			return 0;
		}

		uilucky lucky = parent.GetComponent<uilucky>();
		if (null == lucky)
		{
			MonoBehaviour.print("窗口对象 - " + name + "类型错误");
			return 0;
		}
		
		lucky.startLucky(state, kind,disccount);

		return 0;
    }

    public static void registerFunc()
    {
        List<LuaMethod> funcList = new List<LuaMethod>();
        funcList.Add(new LuaMethod("addItem", new LuaCSFunction(addItem)));
        funcList.Add(new LuaMethod("startLucky", new LuaCSFunction(startLucky)));
        LuaScriptMgr.RegisterLib(luahelper.luaModule.L, "Lucky", funcList.ToArray());
    }
}
