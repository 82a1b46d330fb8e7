/*
 * Exposes Lua functions for a check box built from three NGUI objects: a root found by window
 * name, a child named button that holds the field sprite, and a grandchild button/checkmark that
 * holds the mark sprite. setAtlas and setCheckSize reach the children by appending these fixed
 * paths to the window name, and they stop at the first missing piece. The other functions act only
 * on the root, whose UIToggle holds the checked state and whose UIButton, if present, takes the
 * enabled flag. All six functions are registered under the Lua library name Check.
 */
using System;
using System.Collections.Generic;
using LuaInterface;
using UnityEngine;
public class checkfunction 
{
    [MonoPInvokeCallback(typeof(LuaCSFunction))] 
    static int setAtlas( IntPtr luaState)
    {
	    string winname = LuaDLL.lua_tostring(luaState, 1);
		string atlasname = LuaDLL.lua_tostring(luaState, 2);
		string fieldsprite = LuaDLL.lua_tostring(luaState, 3);
		string checksprite = LuaDLL.lua_tostring(luaState, 4);
		GameObject window = windowfunction.getWindowObject(winname);
		
		if (window == null)
        {
            MonoBehaviour.print("窗口对象 - " + winname + "没有找到");
            return 0;
        }
		/////////////////正常
		GameObject button = windowfunction.getWindowObject(winname + "/button");
		if (button == null)
        {
            MonoBehaviour.print("窗口对象 - " + winname + "/button没有找到");
            return 0;
        }
		
		GameObject mark = windowfunction.getWindowObject(winname + "/button/checkmark");
		if (mark == null)
        {
            MonoBehaviour.print("窗口对象 - " + winname + "/button/checkmark没有找到");
            return 0;
        }
				
		// The root's normal, hover and pressed sprite names are emptied, so its UIButton has no
		// sprites of its own to swap in over the field and mark sprites set below.
		UIButton b = window.GetComponent<UIButton>();		
		if(b != null){
			b.normalSprite = string.Empty;		
			b.hoverSprite = string.Empty;
			b.pressedSprite = string.Empty;
		}
				
		UIAtlas atlas = baselogic.getAtlas(atlasname);
		UISprite fieldsp = button.GetComponent<UISprite>();
		// A null name, as when the third argument is nil, clears the field sprite's atlas and
		// image. Otherwise the field gets the same atlas as the mark and is made pixel perfect.
		if(fieldsprite == null){
			fieldsp.atlas = null;
			fieldsp.spriteName = string.Empty;
		}else{
			fieldsp.atlas = atlas;
			fieldsp.spriteName = fieldsprite;
			fieldsp.MakePixelPerfect();	
		}		
		
		// The mark always uses the atlas from argument 2, even when the field sprite was cleared.
		UISprite sp = mark.GetComponent<UISprite>();	
		sp.atlas = atlas;	
		sp.spriteName = checksprite;		
		sp.MakePixelPerfect();	
						
		/////////////////大小
		GameObject tmpwin = windowfunction.getWindowObject(winname);
		if (tmpwin == null)
        {
            MonoBehaviour.print("窗口对象 - " + winname + "没有找到");
            return 0;
        }
		
		// The root widget takes the mark's size after MakePixelPerfect. For example, a 24 by 24
		// mark image makes the root 24 by 24.
		UIWidget widget = tmpwin.GetComponent<UIWidget>();
		widget.width = sp.width;
		widget.height = sp.height;
		
        return 0;
    }


    [MonoPInvokeCallback(typeof(LuaCSFunction))] 
    static int setDrawType( IntPtr luaState)
    {
	    string winname = LuaDLL.lua_tostring(luaState, 1);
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
    static int setCheck( IntPtr luaState)
    {
	    string winname = LuaDLL.lua_tostring(luaState, 1);		
		bool b = LuaDLL.lua_toboolean(luaState,2);
		GameObject window = windowfunction.getWindowObject(winname);
		if (window == null)
        {
            MonoBehaviour.print("窗口对象 - " + winname + "没有找到");
            return 0;
        }
		
		UIToggle toggle = window.GetComponent<UIToggle>();		
		toggle.value = b;		
				
        return 0;
    }
	
	/*
	setCheckSize(宽, 高)
	*/
    [MonoPInvokeCallback(typeof(LuaCSFunction))] 
    static int setCheckSize( IntPtr luaState)
    {
	    string winname = LuaDLL.lua_tostring(luaState, 1);
		int w = (int)LuaDLL.lua_tonumber(luaState,2);
		int h = (int)LuaDLL.lua_tonumber(luaState,3);
		GameObject window = windowfunction.getWindowObject(winname);
		// All three lookups happen up front. The checks below then run in the order root, button,
		// mark and stop at the first missing one, before anything is resized.
		GameObject button = windowfunction.getWindowObject(winname + "/button");
		GameObject mark = windowfunction.getWindowObject(winname + "/button/checkmark");
		
		if (window == null)
        {
            MonoBehaviour.print("窗口对象 - " + winname + "没有找到");
            return 0;
        }
		
		if (button == null)
        {
            MonoBehaviour.print("窗口对象 - " + winname + "/button没有找到");
            return 0;
        }
		
		if (mark == null)
        {
            MonoBehaviour.print("窗口对象 - " + winname + "/button/checkmark没有找到");
            return 0;
        }
						
		// The collider gets zero depth and the same width and height as the sprites, so the
		// clickable box matches the drawn size.
		window.GetComponent<BoxCollider>().size = new Vector3(w, h, 0);
		
		button.GetComponent<UISprite>().SetDimensions(w,h);
		// Switching both sprites to Sliced lets them fill the new w by h instead of being tied to
		// their image size.
		button.GetComponent<UISprite>().type = UIBasicSprite.Type.Sliced;
		
		mark.GetComponent<UISprite>().SetDimensions(w,h);
		mark.GetComponent<UISprite>().type = UIBasicSprite.Type.Sliced;
			
        return 0;
    }	
		
    [MonoPInvokeCallback(typeof(LuaCSFunction))] 
    static int isCheck( IntPtr luaState)
    {
		string winname = LuaDLL.lua_tostring(luaState, 1);				
		GameObject window = windowfunction.getWindowObject(winname);
		if (window == null)
        {
            MonoBehaviour.print("窗口对象 - " + winname + "没有找到");
            return 0;
        }
		
		UIToggle toggle = window.GetComponent<UIToggle>();		
		// One boolean is pushed and 1 is returned. When the window is missing, zero values are
		// returned and the script sees nil instead of false.
		LuaDLL.lua_pushboolean(luaState, toggle.value);
        return 1;	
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
						
		// A check box without a UIButton is left unchanged and no message is printed, unlike a
		// missing window, which is reported.
		UIButton button = window.GetComponent<UIButton>();
		if(button == null){
			return 0;
		}
		
		// Unlike the Button version of setEnable, no state reset follows enabling.
		button.isEnabled = b;					
        return 0;
    }
	
    public static void registerFunc()
    {	
		List<LuaMethod> methodArray = new List<LuaMethod>();
		methodArray.Add(new LuaMethod("setAtlas",     setAtlas));
		methodArray.Add(new LuaMethod("setDrawType",     setDrawType));
		methodArray.Add(new LuaMethod("setCheck",     setCheck));
		methodArray.Add(new LuaMethod("setCheckSize", setCheckSize));
		methodArray.Add(new LuaMethod("isCheck",     isCheck));
		methodArray.Add(new LuaMethod("setEnable",     setEnable));
		LuaScriptMgr.RegisterLib(luahelper.luaModule.L, "Check", methodArray.ToArray());
    }
}
