/*
 * Exposes uinode operations to Lua as the "Node" library: frame, count, quality decoration,
 * colours, highlight and marker children. Each callback takes the window name as Lua argument 1
 * and resolves it through windowfunction.getWindowObject. If the object is missing, the callback
 * logs and returns; otherwise it calls into the object's uinode. setNodeFrame, setItemNode and
 * setPieceItemNode attach a uinode when none is present, but the other callbacks only use
 * GetComponent and expect a uinode to be there already. All callbacks return 0 Lua values.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LuaInterface;

public class nodefunction
{
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    private static int setNodeFrame(IntPtr luaState)
    {
		string name = LuaInterface.LuaDLL.lua_tostring(luaState, 1);
		string Frame = LuaInterface.LuaDLL.lua_tostring(luaState, 2);

		GameObject obj = windowfunction.getWindowObject(name);
		if (null == obj) 
		{
			MonoBehaviour.print("窗口对象 - " + name + "没有找到");
			return 0;
		}

		uinode n = obj.GetComponent<uinode>();
		// Unity's bool conversion makes !n true when GetComponent found no uinode, so one is added
		// here and setNodeFrame works on an object that has never had one.
		if(!n)
		{
			n = obj.AddComponent<uinode>();
		}
		n.setNodeFrame(Frame);
		return 0;
	}

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    private static int setNodeColour(IntPtr luaState)
    {
		string name = LuaInterface.LuaDLL.lua_tostring(luaState, 1);
		// Colour channels are passed straight through as floats with no conversion from 0-255, so
		// Lua must already use whatever scale uinode.setNodeColour expects.
		float r = (float)LuaInterface.LuaDLL.lua_tonumber(luaState, 2);
		float g = (float)LuaInterface.LuaDLL.lua_tonumber(luaState, 3);
		float b = (float)LuaInterface.LuaDLL.lua_tonumber(luaState, 4);
		
		GameObject obj = windowfunction.getWindowObject(name);
		if (null == obj) 
		{
			MonoBehaviour.print("窗口对象 - " + name + "没有找到");
			return 0;
		}
		
		uinode n = obj.GetComponent<uinode>();
		n.setNodeColour(r,g,b);
		return 0;
	}

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    private static int setDisplayFrame(IntPtr luaState)
    {
		string name = LuaInterface.LuaDLL.lua_tostring(luaState, 1);
		string Frame = LuaInterface.LuaDLL.lua_tostring(luaState, 2);
		
		GameObject obj = windowfunction.getWindowObject(name);
		if (null == obj) 
		{
			MonoBehaviour.print("窗口对象 - " + name + "没有找到");
			return 0;
		}
		
		uinode n = obj.GetComponent<uinode>();
		// This is a separate uinode call from setNodeFrame, and unlike that callback it never adds
		// a uinode.
		n.setDisplayFrame(Frame);
		return 0;
	}

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    private static int setNumber(IntPtr luaState)
    {
		string name = LuaInterface.LuaDLL.lua_tostring(luaState, 1);
		// The count is truncated from a Lua double into uint; e.g. 3.9 becomes 3.
		uint number = (uint)(LuaInterface.LuaDLL.lua_tonumber(luaState, 2));
		
		GameObject obj = windowfunction.getWindowObject(name);
		if (null == obj) 
		{
			MonoBehaviour.print("窗口对象 - " + name + "没有找到");
			return 0;
		}
		
		uinode n = obj.GetComponent<uinode>();
		n.setNumber(number);
		return 0;
	}

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    private static int setNodeGroup(IntPtr luaState)
    {
		string name = LuaInterface.LuaDLL.lua_tostring(luaState, 1);
		// The group position is truncated toward zero, so 1.5 selects position 1.
		int groupPos = (int)(LuaInterface.LuaDLL.lua_tonumber(luaState, 2));
		
		GameObject obj = windowfunction.getWindowObject(name);
		if (null == obj) 
		{
			MonoBehaviour.print("窗口对象 - " + name + "没有找到");
			return 0;
		}
		
		uinode n = obj.GetComponent<uinode>();
		n.setNodeGroup(groupPos);
		return 0;
	}

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    private static int resetNode(IntPtr luaState)
    {
		string name = LuaInterface.LuaDLL.lua_tostring(luaState, 1);
		
		GameObject obj = windowfunction.getWindowObject(name);
		if (null == obj) 
		{
			MonoBehaviour.print("窗口对象 - " + name + "没有找到");
			return 0;
		}
		
		uinode n = obj.GetComponent<uinode>();
		// Only uinode.reset runs here; the bindpic, alreadyin and fightstat children keep their
		// visibility, which ResetItemNode additionally clears.
		n.reset();
		return 0;
	}
	
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int setNodeQuality(IntPtr luaState)
	{
		string name = LuaInterface.LuaDLL.lua_tostring(luaState, 1);
		int quality = (int)(LuaInterface.LuaDLL.lua_tonumber(luaState, 2));

		// Quality 0 returns before the lookup and leaves the current quality decoration untouched;
		// 0 is also what a missing or non-numeric argument reads as.
		if(quality == 0)
		{
			return 0;
		}

		GameObject obj = windowfunction.getWindowObject(name);
		if (null == obj) 
		{
			MonoBehaviour.print("窗口对象 - " + name + "没有找到");
			return 0;
		}
		
		uinode n = obj.GetComponent<uinode>();
		// The key string "quality" selects which decoration uinode.setNodeQuality applies; the
		// piece variants below pass "sp_quality" instead.
		n.setNodeQuality(quality,"quality");
		return 0;
	}

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    private static int setNodePieceQuality(IntPtr luaState)
    {
        string name = LuaInterface.LuaDLL.lua_tostring(luaState, 1);
        // There is no zero check here, unlike setNodeQuality, so quality 0 reaches
        // uinode.setNodeQuality with the "sp_quality" key.
        int quality = (int)(LuaInterface.LuaDLL.lua_tonumber(luaState, 2));


        GameObject obj = windowfunction.getWindowObject(name);
        if (null == obj)
        {
            MonoBehaviour.print("窗口对象 - " + name + "没有找到");
            return 0;
        }

        uinode n = obj.GetComponent<uinode>();
        n.setNodeQuality(quality, "sp_quality");
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    private static int setNodeQualityEffectColor(IntPtr luaState)
    {
        string name = LuaInterface.LuaDLL.lua_tostring(luaState, 1);
        float r = (float)LuaInterface.LuaDLL.lua_tonumber(luaState, 2);
        float g = (float)LuaInterface.LuaDLL.lua_tonumber(luaState, 3);
        float b = (float)LuaInterface.LuaDLL.lua_tonumber(luaState, 4);

        GameObject obj = windowfunction.getWindowObject(name);
        if (null == obj)
        {
            MonoBehaviour.print("窗口对象 - " + name + "没有找到");
            return 0;
        }

        uinode n = obj.GetComponent<uinode>();
        // As in setNodeColour, r, g and b go through unscaled as floats, but here they go to the
        // quality effect rather than the node itself.
        n.setNodeQualityEffectColor(r, g, b);
        return 0;
    }
	
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int showNodeRedFrame(IntPtr luaState)
    {
		string name = LuaInterface.LuaDLL.lua_tostring(luaState, 1);
        // lua_toboolean follows Lua truth rules: only nil and false give false, so a 0 passed from
        // Lua turns the red frame on.
        bool bShow = LuaInterface.LuaDLL.lua_toboolean(luaState, 2);
        
        GameObject obj = windowfunction.getWindowObject(name);
        if (null == obj)
        {
            MonoBehaviour.print("窗口对象 - " + name + "没有找到");
            return 0;
        }

        uinode n = obj.GetComponent<uinode>();
        n.showNodeRedFrame(bShow);
        return 0;
	}

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    private static int setNodeHover(IntPtr luaState)
    {
        string name = LuaInterface.LuaDLL.lua_tostring(luaState, 1);

        GameObject obj = windowfunction.getWindowObject(name);
        if (null == obj)
        {
            MonoBehaviour.print("窗口对象 - " + name + "没有找到");
            return 0;
        }

        uinode n = obj.GetComponent<uinode>();
        // The looked-up object itself is passed along, so uinode.setNodeHover receives the same
        // GameObject that owns the component.
        n.setNodeHover(obj);
        return 0;

    }
	
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int setItemNode(IntPtr luaState)
	{
		// Reads eleven Lua arguments in a fixed order: name, frame, count, quality, bind flag,
		// used flag, highlight flag, camp icon string, then r, g and b. Shifting any position
		// misassigns every later value without error, since missing arguments read as null, 0 or
		// false.
		string name = LuaInterface.LuaDLL.lua_tostring(luaState, 1);
		string Frame = LuaInterface.LuaDLL.lua_tostring(luaState, 2);
		uint number = (uint)(LuaInterface.LuaDLL.lua_tonumber(luaState, 3));
		int quality = (int)(LuaInterface.LuaDLL.lua_tonumber(luaState, 4));
		bool bBind = LuaInterface.LuaDLL.lua_toboolean(luaState, 5);
		bool bUsed = LuaInterface.LuaDLL.lua_toboolean(luaState, 6);
		bool isHighlight = LuaInterface.LuaDLL.lua_toboolean(luaState, 7);
		string pvpitemCampIcon = LuaInterface.LuaDLL.lua_tostring(luaState, 8);
		float r = (float)LuaInterface.LuaDLL.lua_tonumber(luaState, 9);
		float g = (float)LuaInterface.LuaDLL.lua_tonumber(luaState, 10);
		float b = (float)LuaInterface.LuaDLL.lua_tonumber(luaState, 11);
		
		GameObject obj = windowfunction.getWindowObject(name);
		if (null == obj) 
		{
			MonoBehaviour.print("窗口对象 - " + name + "没有找到");
			return 0;
		}
		
		uinode uinode = obj.GetComponent<uinode>();
		if(!uinode)
		{
			uinode = obj.AddComponent<uinode>();
		}
		// The uinode setters run before the marker children are touched; quality always uses the
		// "quality" key here and, unlike the setNodeQuality callback, 0 is still forwarded.
		uinode.setNodeFrame(Frame);
		uinode.setNumber(number);
		uinode.setNodeQuality(quality,"quality");
		uinode.showNodeRedFrame(isHighlight);
		uinode.setNodeColour(r,g,b);
		
		//找到下面的bindpic控件设置是否可见
		Transform fatherbindpic = obj.transform.FindChild("bindpic");
		if(fatherbindpic!=null)
		{
            UIWidget bindpic = fatherbindpic.gameObject.GetComponentInChildren<UIWidget>();
			bindpic.enabled = bBind;
			
		}
		//找到下面的alreadyin控件设置是否可见
		Transform fatheralreadyin = obj.transform.FindChild("alreadyin");
		if(fatheralreadyin!=null)
		{
            UIWidget alreadyin = fatheralreadyin.gameObject.GetComponentInChildren<UIWidget>();
			alreadyin.enabled = bUsed;
			
		}

		//增加当前道具是否适用于当前职业标志
		if(!string.IsNullOrEmpty(pvpitemCampIcon))
		{
			Transform fatherpvpitem = obj.transform.FindChild("fightstat");
			if(fatherpvpitem!=null)
			{
                UIWidget fightstat = fatherpvpitem.gameObject.GetComponentInChildren<UIWidget>();
				fightstat.enabled = true;
				// The UISprite is taken from the fightstat child itself, not its descendants,
				// while the widget enabled above may sit on a descendant.
				UISprite sprite = fatherpvpitem.gameObject.GetComponent<UISprite>();
				// The icon string must be "atlas:sprite"; without a ':' the array has one element
				// and spriteinfos[1] throws.
				string[] spriteinfos = pvpitemCampIcon.Split(':');
				sprite.atlas = baselogic.getAtlas(spriteinfos[0]);
				sprite.spriteName = spriteinfos[1];
			}
		}
		else
		{
			Transform fatherpvpitem = obj.transform.FindChild("fightstat");
			if(fatherpvpitem!=null)
			{
                UIWidget fightstat = fatherpvpitem.gameObject.GetComponentInChildren<UIWidget>();
				fightstat.enabled = false;
			}
		}
		
		return 0;
	}

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    private static int setPieceItemNode(IntPtr luaState)
    {
        // Same argument layout and marker handling as setItemNode; the only difference is the
        // "sp_quality" key passed to setNodeQuality below.
        string name = LuaInterface.LuaDLL.lua_tostring(luaState, 1);
        string Frame = LuaInterface.LuaDLL.lua_tostring(luaState, 2);
        uint number = (uint)(LuaInterface.LuaDLL.lua_tonumber(luaState, 3));
        int quality = (int)(LuaInterface.LuaDLL.lua_tonumber(luaState, 4));
        bool bBind = LuaInterface.LuaDLL.lua_toboolean(luaState, 5);
        bool bUsed = LuaInterface.LuaDLL.lua_toboolean(luaState, 6);
        bool isHighlight = LuaInterface.LuaDLL.lua_toboolean(luaState, 7);
        string pvpitemCampIcon = LuaInterface.LuaDLL.lua_tostring(luaState, 8);
        float r = (float)LuaInterface.LuaDLL.lua_tonumber(luaState, 9);
        float g = (float)LuaInterface.LuaDLL.lua_tonumber(luaState, 10);
        float b = (float)LuaInterface.LuaDLL.lua_tonumber(luaState, 11);

        GameObject obj = windowfunction.getWindowObject(name);
        if (null == obj)
        {
            MonoBehaviour.print("窗口对象 - " + name + "没有找到");
            return 0;
        }

        uinode uinode = obj.GetComponent<uinode>();
        if (!uinode)
        {
            uinode = obj.AddComponent<uinode>();
        }
        uinode.setNodeFrame(Frame);
        uinode.setNumber(number);
        uinode.setNodeQuality(quality, "sp_quality");
        uinode.showNodeRedFrame(isHighlight);
        uinode.setNodeColour(r, g, b);

        //找到下面的bindpic控件设置是否可见
        Transform fatherbindpic = obj.transform.FindChild("bindpic");
        // The marker handling from here on repeats setItemNode line for line, so a change to
        // either copy must be made in both.
        if (fatherbindpic != null)
        {
            UIWidget bindpic = fatherbindpic.gameObject.GetComponentInChildren<UIWidget>();
            bindpic.enabled = bBind;

        }
        //找到下面的alreadyin控件设置是否可见
        Transform fatheralreadyin = obj.transform.FindChild("alreadyin");
        if (fatheralreadyin != null)
        {
            UIWidget alreadyin = fatheralreadyin.gameObject.GetComponentInChildren<UIWidget>();
            alreadyin.enabled = bUsed;

        }

        //增加当前道具是否适用于当前职业标志
        if (!string.IsNullOrEmpty(pvpitemCampIcon))
        {
            Transform fatherpvpitem = obj.transform.FindChild("fightstat");
            if (fatherpvpitem != null)
            {
                UIWidget fightstat = fatherpvpitem.gameObject.GetComponentInChildren<UIWidget>();
                fightstat.enabled = true;
                UISprite sprite = fatherpvpitem.gameObject.GetComponent<UISprite>();
                string[] spriteinfos = pvpitemCampIcon.Split(':');
                sprite.atlas = baselogic.getAtlas(spriteinfos[0]);
                sprite.spriteName = spriteinfos[1];
            }
        }
        else
        {
            Transform fatherpvpitem = obj.transform.FindChild("fightstat");
            if (fatherpvpitem != null)
            {
                UIWidget fightstat = fatherpvpitem.gameObject.GetComponentInChildren<UIWidget>();
                fightstat.enabled = false;
            }
        }

        return 0;
    }
	
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int ResetItemNode(IntPtr luaState)
	{
		string name = LuaInterface.LuaDLL.lua_tostring(luaState, 1);
		
		GameObject obj = windowfunction.getWindowObject(name);
		if (null == obj) 
		{
			MonoBehaviour.print("窗口对象 - " + name + "没有找到");
			return 0;
		}
		
		// reset runs first, then bindpic, alreadyin and fightstat are all hidden, which is the
		// marker state setItemNode's false and empty arguments would also produce.
		uinode n = obj.GetComponent<uinode>();
		n.reset();
		
		//找到下面的bindpic控件设置为不可见
		Transform fatherbindpic = obj.transform.FindChild("bindpic");
		if(fatherbindpic!=null)
		{
            UIWidget bindpic = fatherbindpic.gameObject.GetComponentInChildren<UIWidget>();
			bindpic.enabled = false;
			
		}
		//找到下面的alreadyin控件设置为不可见
		Transform fatheralreadyin = obj.transform.FindChild("alreadyin");
		if(fatheralreadyin!=null)
		{
            UIWidget alreadyin = fatheralreadyin.gameObject.GetComponentInChildren<UIWidget>();
			alreadyin.enabled = false;
			
		}
		// fightstat is hidden without looking at any icon state, and its sprite and atlas are left
		// as they were.
		Transform fatherpvpitem = obj.transform.FindChild("fightstat");
		if(fatherpvpitem!=null)
		{
            UIWidget fightstat = fatherpvpitem.gameObject.GetComponentInChildren<UIWidget>();
			fightstat.enabled = false;
		}
		return 0;
	}

    public static void registerFunc()
    {
        // Each string is the Lua-side function name under the "Node" table and is spelled
        // independently of the C# method, so ResetItemNode keeps its capital R in Lua while
        // resetNode does not.
        List<LuaMethod> funcList = new List<LuaMethod>();
        funcList.Add(new LuaMethod("setNodeFrame", new LuaCSFunction(setNodeFrame)));
        funcList.Add(new LuaMethod("setDisplayFrame", new LuaCSFunction(setDisplayFrame)));
        funcList.Add(new LuaMethod("setNumber", new LuaCSFunction(setNumber)));
        funcList.Add(new LuaMethod("setNodeGroup", new LuaCSFunction(setNodeGroup)));
        funcList.Add(new LuaMethod("resetNode", new LuaCSFunction(resetNode)));
		funcList.Add(new LuaMethod("setNodeColour", new LuaCSFunction(setNodeColour)));
		funcList.Add(new LuaMethod("setNodeQuality", new LuaCSFunction(setNodeQuality)));
        funcList.Add(new LuaMethod("setNodePieceQuality", new LuaCSFunction(setNodePieceQuality)));
        funcList.Add(new LuaMethod("setNodeQualityEffectColor", new LuaCSFunction(setNodeQualityEffectColor)));
        funcList.Add(new LuaMethod("showNodeRedFrame", new LuaCSFunction(showNodeRedFrame)));
        funcList.Add(new LuaMethod("setNodeHover", new LuaCSFunction(setNodeHover)));
        funcList.Add(new LuaMethod("setItemNode", new LuaCSFunction(setItemNode)));
		funcList.Add(new LuaMethod("setPieceItemNode", new LuaCSFunction(setPieceItemNode)));
        funcList.Add(new LuaMethod("ResetItemNode", new LuaCSFunction(ResetItemNode)));
        LuaScriptMgr.RegisterLib(luahelper.luaModule.L, "Node", funcList.ToArray());
    }
}
