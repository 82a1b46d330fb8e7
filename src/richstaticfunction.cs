/*
 * Wraps the uirichstatic component for Lua as the "RichStatic" library. Every callback reads the
 * window name from Lua argument 1, looks the object up through windowfunction.getWindowObject,
 * checks for a uirichstatic component and then forwards one call to it. Setters return 0 Lua
 * values. getHeight and getWidth push one number, but on a lookup failure they push nothing and
 * the Lua caller receives nil. registerFunc binds the callbacks under their Lua names and must run
 * after the shared Lua state exists.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using LuaInterface;



public class richstaticfunction
{
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    private static int setText(IntPtr luaState)
    {
		// lua_tostring returns null when argument 1 is neither a string nor a number, and that
		// null name is then handed to the lookup.
		string name = LuaInterface.LuaDLL.lua_tostring(luaState,1);
		string content = LuaInterface.LuaDLL.lua_tostring(luaState,2);

		GameObject obj = windowfunction.getWindowObject(name);
		if (null == obj) 
		{
			MonoBehaviour.print("窗口对象 - " + name + "没有找到");
			return 0;
		}
		
		uirichstatic richstatic = obj.GetComponent<uirichstatic>();
		if (null == richstatic)
		{
			MonoBehaviour.print("窗口对象 - " + name + "类型不是richstatic");
			return 0;
		}
		
		richstatic.setText(content);

		return 0;
	}

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    private static int setContentSize(IntPtr luaState)
    {
		string name = LuaInterface.LuaDLL.lua_tostring(luaState,1);
		// Width and height are truncated toward zero from Lua doubles, so 120.8 becomes 120; a
		// missing argument reads as 0.
		int width = (int)LuaInterface.LuaDLL.lua_tonumber(luaState,2);
		int height = (int)LuaInterface.LuaDLL.lua_tonumber(luaState,3);
				
		GameObject obj = windowfunction.getWindowObject(name);
		if (null == obj) 
		{
			MonoBehaviour.print("窗口对象 - " + name + "没有找到");
			return 0;
		}
		
		uirichstatic richstatic = obj.GetComponent<uirichstatic>();
		if (null == richstatic)
		{
			MonoBehaviour.print("窗口对象 - " + name + "类型不是richstatic");
			return 0;
		}
		
		richstatic.setContentSize(width,height);

		return 0;
	}

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    private static int setStyle(IntPtr luaState)
    {
		string name = LuaInterface.LuaDLL.lua_tostring(luaState,1);
		string style = LuaInterface.LuaDLL.lua_tostring(luaState,2);

		GameObject obj = windowfunction.getWindowObject(name);
		if (null == obj) 
		{
			MonoBehaviour.print("窗口对象 - " + name + "没有找到");
			return 0;
		}
		
		uirichstatic richstatic = obj.GetComponent<uirichstatic>();
		if (null == richstatic)
		{
			MonoBehaviour.print("窗口对象 - " + name + "类型不是richstatic");
			return 0;
		}
		
		richstatic.setStyle(style);

		return 0;
	}

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    private static int appendText(IntPtr luaState)
    {
		string name = LuaInterface.LuaDLL.lua_tostring(luaState,1);
		string content = LuaInterface.LuaDLL.lua_tostring(luaState,2);

		GameObject obj = windowfunction.getWindowObject(name);
		if (null == obj) 
		{
			MonoBehaviour.print("窗口对象 - " + name + "没有找到");
			return 0;
		}
		
		uirichstatic richstatic = obj.GetComponent<uirichstatic>();
		if (null == richstatic)
		{
			MonoBehaviour.print("窗口对象 - " + name + "类型不是richstatic");
			return 0;
		}
		
		// Same lookup and type check as setText, with only the forwarded call differing, so any
		// change to the lookup has to be repeated in every callback.
		richstatic.appendText(content);

		return 0;
	}

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    private static int clear(IntPtr luaState)
    {
		string name = LuaInterface.LuaDLL.lua_tostring(luaState,1);

		GameObject obj = windowfunction.getWindowObject(name);
		if (null == obj) 
		{
			MonoBehaviour.print("窗口对象 - " + name + "没有找到");
			return 0;
		}
		
		uirichstatic richstatic = obj.GetComponent<uirichstatic>();
		if (null == richstatic)
		{
			MonoBehaviour.print("窗口对象 - " + name + "类型不是richstatic");
			return 0;
		}
		
		richstatic.clear();

		return 0;
	}		

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    private static int getHeight (IntPtr luaState)
    {
		string name = LuaInterface.LuaDLL.lua_tostring(luaState,1);
		
		GameObject obj = windowfunction.getWindowObject(name);
		if (null == obj) 
		{
			MonoBehaviour.print("窗口对象 - " + name + "没有找到");
			return 0;
		}
		
		uirichstatic richstatic = obj.GetComponent<uirichstatic>();
		if (null == richstatic)
		{
			MonoBehaviour.print("窗口对象 - " + name + "类型不是richstatic");
			return 0;
		}
		
		// The float is widened back to a Lua number, and returning 1 tells Lua exactly one value
		// was pushed, so local h = RichStatic.getHeight(name) receives it.
		float height = richstatic.getHeight();
		
		LuaInterface.LuaDLL.lua_pushnumber(luaState,height);
		return 1;
	}

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    private static int getWidth (IntPtr luaState)
    {
		string name = LuaInterface.LuaDLL.lua_tostring(luaState,1);
		
		GameObject obj = windowfunction.getWindowObject(name);
		if (null == obj) 
		{
			MonoBehaviour.print("窗口对象 - " + name + "没有找到");
			return 0;
		}
		
		uirichstatic richstatic = obj.GetComponent<uirichstatic>();
		if (null == richstatic)
		{
			MonoBehaviour.print("窗口对象 - " + name + "类型不是richstatic");
			return 0;
		}
		
		// Mirrors getHeight: if the lookup above failed, nothing was pushed and 0 was returned, so
		// the Lua caller gets nil rather than 0 and must check for it.
		float width = richstatic.getWidth();
		
		LuaInterface.LuaDLL.lua_pushnumber(luaState,width);
		return 1;
	}

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    private static int setGrandContent(IntPtr luaState)
    {
		string name = LuaInterface.LuaDLL.lua_tostring(luaState,1);
		string content = LuaInterface.LuaDLL.lua_tostring(luaState,2);
		
		GameObject obj = windowfunction.getWindowObject(name);
		if (null == obj) 
		{
			MonoBehaviour.print("窗口对象 - " + name + "没有找到");
			return 0;
		}
		
		uirichstatic richstatic = obj.GetComponent<uirichstatic>();
		if (null == richstatic)
		{
			MonoBehaviour.print("窗口对象 - " + name + "类型不是richstatic");
			return 0;
		}
		
		// The content is forwarded as a single string, and any parsing of it happens inside
		// uirichstatic.setGrandContent.
		richstatic.setGrandContent(content);

		return 0;
	}
	
    public static void registerFunc()
    {
        List<LuaMethod> funcList = new List<LuaMethod>();
        funcList.Add(new LuaMethod("setText", new LuaCSFunction(setText)));
        funcList.Add(new LuaMethod("appendText", new LuaCSFunction(appendText)));
        funcList.Add(new LuaMethod("setStyle", new LuaCSFunction(setStyle)));
        funcList.Add(new LuaMethod("setContentSize", new LuaCSFunction(setContentSize)));
        funcList.Add(new LuaMethod("clear", new LuaCSFunction(clear)));
		funcList.Add(new LuaMethod("getHeight", new LuaCSFunction(getHeight)));
		funcList.Add(new LuaMethod("getWidth", new LuaCSFunction(getWidth)));
		funcList.Add(new LuaMethod("setGrandContent", new LuaCSFunction(setGrandContent)));
        // "RichStatic" is the table name scripts call through, e.g. RichStatic.setText(name,
        // text), so renaming it or any function string above breaks those scripts.
        LuaScriptMgr.RegisterLib(luahelper.luaModule.L, "RichStatic", funcList.ToArray());
    }
	
}
