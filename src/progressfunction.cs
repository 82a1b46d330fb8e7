/*
 * Gives Lua a "Progress" library whose single function, setPercent, finds a named window object
 * and writes a number onto its UIProgressBar value.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LuaInterface;

public class progressfunction
{
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    private static int setPercent(IntPtr luaState)
    {
		string name = LuaInterface.LuaDLL.lua_tostring(luaState,1);
        float percent = (float)LuaInterface.LuaDLL.lua_tonumber(luaState,2);
        GameObject obj = windowfunction.getWindowObject(name);
		if (null == obj) 
		{
			MonoBehaviour.print("窗口对象 - " + name + "没有找到");
			return 0;
		}
		
		UIProgressBar progress = obj.GetComponent<UIProgressBar>();
		if (null == progress)
		{
			MonoBehaviour.print("窗口对象 - " + name + "类型不是edit");
			return 0;
		}
		
		// The Lua number is narrowed to float and assigned with no scaling or clamping in this
		// method, so 50 arrives as 50, not 0.5.
		progress.value = percent;

        return 0;
	}

    public static void registerFunc()
    {
        List<LuaMethod> funcList = new List<LuaMethod>();
        funcList.Add(new LuaMethod("setPercent", new LuaCSFunction(setPercent)));
        LuaScriptMgr.RegisterLib(luahelper.luaModule.L, "Progress", funcList.ToArray());
    }
}
