/*
 * Exposes Lua functions for an edit box, an object carrying both a UIInput and a UILabel,
 * registered as the library Edit. Each function looks the object up by window name, and it prints
 * a message and returns if the object or a component it needs is absent. setText writes through
 * both components, getText reads back UIInput.value, and setEditSize resizes only the label.
 */
using System;
using System.Collections.Generic;
using LuaInterface;
using UnityEngine;
public class editfunction 
{
    [MonoPInvokeCallback(typeof(LuaCSFunction))] 
    static int setText( IntPtr luaState)
    {
	    string winname = LuaDLL.lua_tostring(luaState, 1);
		string txtlabel = LuaDLL.lua_tostring(luaState, 2);
		GameObject window = windowfunction.getWindowObject(winname);
		if (window == null)
        {
            MonoBehaviour.print("窗口对象 - " + winname + "没有找到");
            return 0;
        }
						
		UILabel label = window.GetComponent<UILabel>();
		if(label == null){
			MonoBehaviour.print("窗口对象 - " + winname + "类型不是edit");
			return 0;
		}
		
		UIInput input = window.GetComponent<UIInput>();
		if(input == null){
			MonoBehaviour.print("窗口对象 - " + winname + "类型不是edit");
			return 0;
		}
		
		// Both the input's value and the label's text are set, so a later getText call reads back
		// the same string that is displayed.
		input.value = txtlabel;
		label.text = txtlabel;	
						
        return 0;
    }
	
    [MonoPInvokeCallback(typeof(LuaCSFunction))] 
    static int getText( IntPtr luaState)
    {
	    string winname = LuaDLL.lua_tostring(luaState, 1);		

		GameObject window = windowfunction.getWindowObject(winname);
		if (window == null)
        {
            MonoBehaviour.print("窗口对象 - " + winname + "没有找到");
            return 0;
        }
						
		UIInput input = window.GetComponent<UIInput>();
		if(input == null){
			MonoBehaviour.print("窗口对象 - " + winname + "类型不是edit");
			return 0;
		}
		
		// One string is pushed and 1 is returned. On any of the early exits nothing is pushed, so
		// Lua gets nil.
		LuaDLL.lua_pushstring(luaState, input.value);		
		return 1;
        
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))] 
    static int setEditSize( IntPtr luaState)
    {
	    string winname = LuaDLL.lua_tostring(luaState, 1);
		int w = (int)LuaDLL.lua_tonumber(luaState,2);
		int h = (int)LuaDLL.lua_tonumber(luaState,3);
		GameObject window = windowfunction.getWindowObject(winname);
		if (window == null)
        {
            MonoBehaviour.print("窗口对象 - " + winname + "没有找到");
            return 0;
        }
						
		UILabel label = window.GetComponent<UILabel>();
		if(label == null){
			MonoBehaviour.print("窗口对象 - " + winname + "类型不是edit");
			return 0;
		}
		
		// Only the label is resized, and the sizes are truncated, so 200.5 becomes 200.
		label.SetDimensions(w,h);		
			
        return 0;
    }
	
    public static void registerFunc()
    {	
		List<LuaMethod> methodArray = new List<LuaMethod>();
		methodArray.Add(new LuaMethod("setText",     setText));
		methodArray.Add(new LuaMethod("getText",     getText));
		methodArray.Add(new LuaMethod("setEditSize",     setEditSize));
		LuaScriptMgr.RegisterLib(luahelper.luaModule.L, "Edit", methodArray.ToArray());
    }
}
