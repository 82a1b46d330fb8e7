/*
 * Exposes Lua functions for a generic NGUI sprite object, registered as the library Frame. Each
 * callback reads positional arguments, finds the object by window name, and prints a message and
 * returns if it is missing. Most of them then act on that object's UISprite: atlas and sprite
 * name, draw type, flip, size, fill amount, aspect lock, colour and collider. getFrameSizeEx is
 * the only function that returns values to Lua. The animation functions instead look for a
 * uianimate or UITweener on the object or below it, and they do nothing when none exists.
 */
using System;
using System.Collections.Generic;
using LuaInterface;
using UnityEngine;
public class framefunction 
{
    [MonoPInvokeCallback(typeof(LuaCSFunction))] 
    static int setAtlas( IntPtr luaState)
    {
	    string winname = LuaDLL.lua_tostring(luaState, 1);
		string atlasname = LuaDLL.lua_tostring(luaState, 2);
		string spritename = LuaDLL.lua_tostring(luaState, 3);
		bool makepixelperfect = false;
		// The optional fourth argument is read only when exactly four arguments are passed. With
		// three or five arguments, makepixelperfect stays false.
		if(LuaDLL.lua_gettop(luaState) == 4)
			makepixelperfect = LuaDLL.lua_toboolean(luaState, 4);
		GameObject window = windowfunction.getWindowObject(winname);
		if (window == null)
        {
            MonoBehaviour.print("窗口对象 - " + winname + "没有找到");
            return 0;
        }
						
		UISprite sprite = window.GetComponent<UISprite>();		
		UIAtlas atlas = baselogic.getAtlas(atlasname);
		sprite.atlas = atlas;			
		sprite.spriteName = spritename;	
		
		// Without this call the sprite keeps its current width and height and shows the new image
		// within them.
		if(makepixelperfect){
			sprite.MakePixelPerfect();	
		}
        	
        return 0;
    }
	
    [MonoPInvokeCallback(typeof(LuaCSFunction))] 
    static int setAtlasEx( IntPtr luaState)
    {
	    string winname = LuaDLL.lua_tostring(luaState, 1);
		string atlasspritename = LuaDLL.lua_tostring(luaState, 2);
		bool makepixelperfect = false;
		if(LuaDLL.lua_gettop(luaState) == 3)
			makepixelperfect = LuaDLL.lua_toboolean(luaState, 3);
		GameObject window = windowfunction.getWindowObject(winname);
		if (window == null)
        {
            MonoBehaviour.print("窗口对象 - " + winname + "没有找到");
            return 0;
        }
		
		// The second argument packs the atlas and sprite as "atlas:sprite". For example,
		// "ui:btn_ok" splits into atlas ui and sprite btn_ok, and in "a:b:c" only a and b are
		// used.
		string[] spriteinfos = atlasspritename.Split(':');
						
		UISprite sprite = window.GetComponent<UISprite>();		
		UIAtlas atlas = baselogic.getAtlas(spriteinfos[0]);
		// An unknown atlas name returns quietly, without a message, and the sprite is left
		// untouched.
		if(atlas == null){
			
			return 0;
		}
		sprite.atlas = atlas;			
		sprite.spriteName = spriteinfos[1];	
		
		if(makepixelperfect){
			sprite.MakePixelPerfect();	
		}
        	
        return 0;
    }
	
    [MonoPInvokeCallback(typeof(LuaCSFunction))] 
    static int setDrawType( IntPtr luaState)
    {
	    string winname = LuaDLL.lua_tostring(luaState, 1);
		// The number is truncated and used as the raw value of UIBasicSprite.Type, so scripts pass
		// the member's number.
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
		// This is converted the same way as the draw type: the truncated number becomes the raw
		// value of UIBasicSprite.Flip.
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
    static int setFrameSize( IntPtr luaState)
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
						
		UISprite sprite = window.GetComponent<UISprite>();		
		sprite.SetDimensions(w,h);			
			
        return 0;
    }
	
    [MonoPInvokeCallback(typeof(LuaCSFunction))] 
    static int setProgress( IntPtr luaState)
    {
	    string winname = LuaDLL.lua_tostring(luaState, 1);
		// The amount is narrowed from double to float and goes straight to fillAmount, with no
		// clamping in this method.
		float amount = (float)LuaDLL.lua_tonumber(luaState,2);
		GameObject window = windowfunction.getWindowObject(winname);
		if (window == null)
        {
            MonoBehaviour.print("窗口对象 - " + winname + "没有找到");
            return 0;
        }
						
		UISprite sprite = window.GetComponent<UISprite>();		
		sprite.fillAmount = amount;				
			
        return 0;
    }
	
    [MonoPInvokeCallback(typeof(LuaCSFunction))] 
    static int setAspect( IntPtr luaState)
    {
	    string winname = LuaDLL.lua_tostring(luaState, 1);
		string type = LuaDLL.lua_tostring(luaState,2);
		GameObject window = windowfunction.getWindowObject(winname);
		if (window == null)
        {
            MonoBehaviour.print("窗口对象 - " + winname + "没有找到");
            return 0;
        }
						
		UISprite sprite = window.GetComponent<UISprite>();		
		// Matching is exact and case-sensitive. Any other string, such as "width", leaves
		// keepAspectRatio as it was.
		if(type == "WIDTH")
			sprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
		if(type == "HEIGHT")
			sprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
			
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))] 
    static int setFrameSizeEx( IntPtr luaState)
    {
	    string winname = LuaDLL.lua_tostring(luaState, 1);
		string type = LuaDLL.lua_tostring(luaState, 2);
		int size = (int)LuaDLL.lua_tonumber(luaState,3);
		GameObject window = windowfunction.getWindowObject(winname);
		if (window == null)
        {
            MonoBehaviour.print("窗口对象 - " + winname + "没有找到");
            return 0;
        }
						
		UISprite sprite = window.GetComponent<UISprite>();		
		// Only one side changes per call, chosen by "WIDTH" or "HEIGHT", and size is truncated, so
		// ("WIDTH", 99.9) sets the width to 99. Any other string changes nothing.
		if(type == "WIDTH"){
			sprite.width = size;
		}
		if(type == "HEIGHT"){
			sprite.height = size;
		}
			
			
        return 0;
    }
	
    [MonoPInvokeCallback(typeof(LuaCSFunction))] 
    static int getFrameSizeEx( IntPtr luaState)
    {
	    string winname = LuaDLL.lua_tostring(luaState, 1);		
		GameObject window = windowfunction.getWindowObject(winname);
		if (window == null)
        {
            MonoBehaviour.print("窗口对象 - " + winname + "没有找到");
            return 0;
        }
						
		UISprite sprite = window.GetComponent<UISprite>();		

		// Width is pushed first, so a script receives w, h = Frame.getFrameSizeEx(name). On a
		// missing window nothing is pushed and both values are nil.
		LuaDLL.lua_pushnumber(luaState, sprite.width);
		LuaDLL.lua_pushnumber(luaState, sprite.height);
		return 2;			
			
        
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))] 
    static int addCollider( IntPtr luaState)
    {
		string winname = LuaDLL.lua_tostring(luaState, 1);
		GameObject window = windowfunction.getWindowObject(winname);
		if (window == null)
        {
            MonoBehaviour.print("窗口对象 - " + winname + "没有找到");
            return 0;
        }
        
        // A new BoxCollider is added on every call. ResizeCollider then sizes the collider to the
        // sprite's current dimensions.
        window.AddComponent<BoxCollider>();
        UISprite sprite = window.GetComponent<UISprite>();
        sprite.ResizeCollider();
        return 0;
    }
	
    [MonoPInvokeCallback(typeof(LuaCSFunction))] 
    static int setColour( IntPtr luaState)
    {
		string winname = LuaDLL.lua_tostring(luaState, 1);
		float r = (float)LuaDLL.lua_tonumber(luaState,2) ;
		float g = (float)LuaDLL.lua_tonumber(luaState,3);
		float b = (float)LuaDLL.lua_tonumber(luaState,4);
		GameObject window = windowfunction.getWindowObject(winname);
		if (window == null)
        {
            MonoBehaviour.print("窗口对象 - " + winname + "没有找到");
            return 0;
        }
        
        UISprite sprite = window.GetComponent<UISprite>();
        // Unity colour channels run from 0 to 1, so a script holding 0 to 255 values must first
        // divide them by 255. The three-argument Color constructor sets alpha to 1.
        sprite.color = new Color(r,g,b);
        return 0;
    }
	
    [MonoPInvokeCallback(typeof(LuaCSFunction))] 
    static int playUIAnimate( IntPtr luaState)
    {
		string winname = LuaDLL.lua_tostring(luaState, 1);
		GameObject window = windowfunction.getWindowObject(winname);
		if (window == null)
        {
            MonoBehaviour.print("窗口对象 - " + winname + "没有找到");
            return 0;
        }
		
		// GetComponentInChildren checks the object itself and then its children, and it takes the
		// first uianimate it finds. The boolean test on a Unity object is false for a null or
		// destroyed component.
		uianimate ani = window.GetComponentInChildren<uianimate>();
		if(ani){
			ani.Play();
		}		
		
        return 0;
    }
	
    [MonoPInvokeCallback(typeof(LuaCSFunction))] 
    static int playTween( IntPtr luaState)
    {
		string winname = LuaDLL.lua_tostring(luaState, 1);
		bool b = LuaDLL.lua_toboolean(luaState, 2);
		GameObject window = windowfunction.getWindowObject(winname);
		if (window == null)
        {
            MonoBehaviour.print("窗口对象 - " + winname + "没有找到");
            return 0;
        }
		
		UITweener tween = window.GetComponentInChildren<UITweener>();
		if(tween != null){
			// Setting enabled to true lets the tweener receive its updates and run, and false
			// halts it where it is.
			tween.enabled = b;
		}		
		
        return 0;
    }
	
	
    [MonoPInvokeCallback(typeof(LuaCSFunction))] 
    static int stopUIAnimate( IntPtr luaState)
    {
		string winname = LuaDLL.lua_tostring(luaState, 1);
		// The frame defaults to 1 and is replaced only when exactly two arguments arrive. For
		// example, stopUIAnimate(name, 5) passes 5 to Stop.
		int frame = 1;
		if(LuaDLL.lua_gettop(luaState) == 2)
			frame = (int)LuaDLL.lua_tonumber(luaState,2);
		GameObject window = windowfunction.getWindowObject(winname);
		if (window == null)
        {
            MonoBehaviour.print("窗口对象 - " + winname + "没有找到");
            return 0;
        }
		
		uianimate ani = window.GetComponentInChildren<uianimate>();
		if(ani){
			ani.Stop(frame);
		}		
		
        return 0;
    }
	
    public static void registerFunc()
    {	
		List<LuaMethod> methodArray = new List<LuaMethod>();
		methodArray.Add(new LuaMethod("setAtlas",     setAtlas));
		methodArray.Add(new LuaMethod("setAtlasEx",     setAtlasEx));
		methodArray.Add(new LuaMethod("setDrawType",     setDrawType));
		methodArray.Add(new LuaMethod("setFlip",     setFlip));
		methodArray.Add(new LuaMethod("setFrameSize",     setFrameSize));
		methodArray.Add(new LuaMethod("setProgress",     setProgress));
		methodArray.Add(new LuaMethod("setAspect",     setAspect));
		methodArray.Add(new LuaMethod("setColour",     setColour));
		methodArray.Add(new LuaMethod("setFrameSizeEx", setFrameSizeEx));
		methodArray.Add(new LuaMethod("getFrameSizeEx", getFrameSizeEx));
		methodArray.Add(new LuaMethod("addCollider", addCollider));
		methodArray.Add(new LuaMethod("playUIAnimate", playUIAnimate));
		methodArray.Add(new LuaMethod("stopUIAnimate", stopUIAnimate));
		methodArray.Add(new LuaMethod("playTween", playTween));
		// All fourteen callbacks above are registered under the library name Frame, so a script
		// calls, for example, Frame.setProgress(name, 0.5).
		LuaScriptMgr.RegisterLib(luahelper.luaModule.L, "Frame", methodArray.ToArray());
    }
}
