/*
 * Exposes Lua-callable functions that restyle an NGUI button found by window name: its atlas and
 * state sprites, draw type, flip, size and enabled flag. Each callback reads its arguments by
 * position from the Lua stack and looks the object up through windowfunction.getWindowObject. If
 * no object is found it prints a message and returns early; otherwise it changes the UISprite or
 * UIButton on that same object. Scripts can reach these functions only after registerFunc has run,
 * under the library name Button.
 */
using System;
using System.Collections.Generic;
using LuaInterface;
using UnityEngine;
public class buttonfunction 
{
    /// <summary>
    /// The attribute lets this static method be handed to native Lua as a callback under
    /// ahead-of-time compilation. The int it returns is the number of values pushed back to Lua,
    /// which is zero for every path here.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))] 
    static int setAtlas( IntPtr luaState)
    {
	    string winname = LuaDLL.lua_tostring(luaState, 1);
		string atlasname = LuaDLL.lua_tostring(luaState, 2);
		string normalsprite = LuaDLL.lua_tostring(luaState, 3);
		string pressedsprite = LuaDLL.lua_tostring(luaState, 4);
		string disablesprite = LuaDLL.lua_tostring(luaState, 5);
		GameObject window = windowfunction.getWindowObject(winname);
		if (window == null)
        {
            MonoBehaviour.print("窗口对象 - " + winname + "没有找到");
            return 0;
        }
						
		UISprite sprite = window.GetComponent<UISprite>();		
		UIAtlas atlas = baselogic.getAtlas(atlasname);
		sprite.atlas = atlas;						
		
		UIButton button = window.GetComponent<UIButton>();
		// These are sprite names inside the atlas assigned above, stored on the UIButton for its
		// normal, pressed and disabled states.
		button.normalSprite = normalsprite;
		button.pressedSprite = pressedsprite;
		button.disabledSprite = disablesprite;
		// This runs after the atlas and state sprites are set, so the sprite is resized to match
		// its current image.
		sprite.MakePixelPerfect();	
        	
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))] 
    static int setEnable( IntPtr luaState)
    {
	    string winname = LuaDLL.lua_tostring(luaState, 1);
		bool b = LuaDLL.lua_toboolean(luaState,2);
		GameObject window = windowfunction.getWindowObject(winname);
		if (window == null)
        {
            MonoBehaviour.print("窗口对象 - " + winname + "没有找到");
            return 0;
        }
						
		UIButton button = window.GetComponent<UIButton>();
		if(button == null){
			return 0;
		}
		
		button.isEnabled = b;		
		// Re-enabling only flips isEnabled, so SetState forces the visual state back to Normal.
		// Disabling skips this step.
		if(b){
			button.SetState(UIButtonColor.State.Normal, true);
		}
					
        return 0;
    }
	
    [MonoPInvokeCallback(typeof(LuaCSFunction))] 
    static int setDrawType( IntPtr luaState)
    {
	    string winname = LuaDLL.lua_tostring(luaState, 1);
		// lua_tonumber returns a double. The cast truncates it and the result is used as the raw
		// enum value, so scripts pass the member's number rather than its name.
		uint type = (uint)LuaDLL.lua_tonumber(luaState,2);
		GameObject window = windowfunction.getWindowObject(winname);
		if (window == null)
        {
            MonoBehaviour.print("窗口对象 - " + winname + "没有找到");
            return 0;
        }
						
		UISprite sprite = window.GetComponent<UISprite>();		
		sprite.type = (UIBasicSprite.Type)type;		
			
        return 0;
    }
	
    [MonoPInvokeCallback(typeof(LuaCSFunction))] 
    static int setFlip( IntPtr luaState)
    {
	    string winname = LuaDLL.lua_tostring(luaState, 1);
		uint f = (uint)LuaDLL.lua_tonumber(luaState,2);
		GameObject window = windowfunction.getWindowObject(winname);
		if (window == null)
        {
            MonoBehaviour.print("窗口对象 - " + winname + "没有找到");
            return 0;
        }
						
		UISprite sprite = window.GetComponent<UISprite>();		
		sprite.flip = (UIBasicSprite.Flip) f;		
			
        return 0;
    }
	
    [MonoPInvokeCallback(typeof(LuaCSFunction))] 
    static int setButtonSize( IntPtr luaState)
    {
	    string winname = LuaDLL.lua_tostring(luaState, 1);
		// Fractional sizes are truncated toward zero, so 120.9 becomes 120.
		int w = (int)LuaDLL.lua_tonumber(luaState,2);
		int h = (int)LuaDLL.lua_tonumber(luaState,3);
		GameObject window = windowfunction.getWindowObject(winname);
		if (window == null)
        {
            MonoBehaviour.print("窗口对象 - " + winname + "没有找到");
            return 0;
        }
						
		UISprite sprite = window.GetComponent<UISprite>();				
		sprite.SetDimensions(w,h);			
			
        return 0;
    }
	
    public static void registerFunc()
    {	
		List<LuaMethod> methodArray = new List<LuaMethod>();
		methodArray.Add(new LuaMethod("setAtlas",     setAtlas));
		methodArray.Add(new LuaMethod("setDrawType",     setDrawType));
		methodArray.Add(new LuaMethod("setFlip",     setFlip));
		methodArray.Add(new LuaMethod("setButtonSize",     setButtonSize));
		methodArray.Add(new LuaMethod("setEnable",     setEnable));
		// The Lua-facing names match the entries above, so a script calls, for example,
		// Button.setEnable(name, false).
		LuaScriptMgr.RegisterLib(luahelper.luaModule.L, "Button", methodArray.ToArray());
    }
}
