/*
 * Exposes scroll-view controls to Lua as the "View" library, registered by registerFunc on
 * luahelper.luaModule.L. Each static callback reads its arguments off the Lua stack, resolves the
 * window path through windowfunction.getWindowObject, and then calls a uiview component or adjusts
 * the NGUI UIPanel, UIScrollView and SpringPanel on that object directly. A lookup failure prints
 * a message and returns 0, so the Lua caller receives no values, which it sees as nil. The only
 * state shared between calls is what lives on those components, such as initPos, which
 * setClipOffset writes and getViewInitPos and isZero read.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using LuaInterface;
using System;

public class viewfunction
{
    public viewfunction() { }

    /// <summary>
    /// The attribute lets this static method be handed to native Lua as a callback under
    /// ahead-of-time compilation; the returned int is the number of values left on the Lua stack
    /// for the caller.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    private static int setContentSize(IntPtr luaState)
    {
        string path = LuaDLL.lua_tostring(luaState, 1);
        // lua_tonumber yields 0 for a non-numeric argument, and the int cast truncates, so a width
        // of 120.7 becomes 120.
        int width = (int)LuaDLL.lua_tonumber(luaState, 2);
        int height = (int)LuaDLL.lua_tonumber(luaState, 3);
        GameObject targetObj = windowfunction.getWindowObject(path);
        if (targetObj == null)
        {
            MonoBehaviour.print("窗口对象 - " + path + "没有找到");
            return 0;
        }

        uiview obj = targetObj.GetComponent<uiview>();
        if (obj == null)
        {
            MonoBehaviour.print("窗口对象 - " + path + "类型不是uiview");
            return 0;
        }

        obj.setContentSize(width, height);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    private static int setMovement(IntPtr luaState)
    {
        string path = LuaDLL.lua_tostring(luaState, 1);
        // The movement string goes to uiview.setMovement unchanged, with no checking here.
        string movement = LuaDLL.lua_tostring(luaState, 2);
        GameObject targetObj = windowfunction.getWindowObject(path);
        if (targetObj == null)
        {
            MonoBehaviour.print("窗口对象 - " + path + "没有找到");
            return 0;
        }

        uiview obj = targetObj.GetComponent<uiview>();
        if (obj == null)
        {
            MonoBehaviour.print("窗口对象 - " + path + "类型不是uiview");
            return 0;
        }

        obj.setMovement(movement);
        return 0;
    }

    //设置滑动框的位置
    [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    private static int setPosition(IntPtr luaState)
    {
        string path = LuaDLL.lua_tostring(luaState, 1);
        float posX = (float)LuaDLL.lua_tonumber(luaState, 2);
        float posY = (float)LuaDLL.lua_tonumber(luaState, 3);
        GameObject targetObj = windowfunction.getWindowObject(path);
        if (targetObj == null)
        {
            MonoBehaviour.print("窗口对象 - " + path + "没有找到");
            return 0;
        }

        uiview obj = targetObj.GetComponent<uiview>();
        if (obj == null)
        {
            MonoBehaviour.print("窗口对象 - " + path + "类型不是uiview");
            return 0;
        }

        // The child named "content" must exist under the view, because its offset is needed to
        // convert the requested position.
        GameObject contentObj = windowfunction.getWindowObject(path + "/content");
        if (contentObj == null)
        {
            MonoBehaviour.print("窗口对象 - " + path + "/content没有找到");
            return 0;
        }

        // Converts the requested position so that it is measured from the content's current local
        // offset; for example, a request of (100, 50) with content at (30, -10) becomes (70, 60)
        // before it reaches uiview.setPosition.
        posX = posX - contentObj.transform.localPosition.x;
        posY = posY - contentObj.transform.localPosition.y;

        obj.setPosition(posX, posY, 0f);
        return 0;
    }

    //设置滑动框的位置
    [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    private static int setPositionWithTween(IntPtr luaState)
    {
        string path = LuaDLL.lua_tostring(luaState, 1);
        float posX = (float)LuaDLL.lua_tonumber(luaState, 2);
        float posY = (float)LuaDLL.lua_tonumber(luaState, 3);
        GameObject targetObj = windowfunction.getWindowObject(path);
        if (targetObj == null)
        {
            MonoBehaviour.print("窗口对象 - " + path + "没有找到");
            return 0;
        }

        uiview obj = targetObj.GetComponent<uiview>();
        if (obj == null)
        {
            MonoBehaviour.print("窗口对象 - " + path + "类型不是uiview");
            return 0;
        }

        // The content child must exist for the call to proceed, but unlike setPosition its offset
        // is not subtracted, so the coordinates go to setPositionWithTween as given.
        GameObject contentObj = windowfunction.getWindowObject(path + "/content");
        if (contentObj == null)
        {
            MonoBehaviour.print("窗口对象 - " + path + "/content没有找到");
            return 0;
        }

        obj.setPositionWithTween(posX, posY, 0f);
        return 0;
    }

    //重置滑动框的位置
    [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    private static int resetPosition(IntPtr luaState)
    {
        string path = LuaDLL.lua_tostring(luaState, 1);
        GameObject targetObj = windowfunction.getWindowObject(path);
        if (targetObj == null)
        {
            MonoBehaviour.print("窗口对象 - " + path + "没有找到");
            return 0;
        }

        uiview obj = targetObj.GetComponent<uiview>();
        if (obj == null)
        {
            MonoBehaviour.print("窗口对象 - " + path + "类型不是uiview");
            return 0;
        }

        obj.resetPosition();
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    private static int centerOnChild(IntPtr luaState)
    {
        string path = LuaDLL.lua_tostring(luaState, 1);
        // The child is resolved as its own full window path, not relative to the view's path, so
        // Lua must pass the complete path.
        string childPath = LuaDLL.lua_tostring(luaState, 2);
        GameObject targetObj = windowfunction.getWindowObject(path);
        if (targetObj == null)
        {
            MonoBehaviour.print("窗口对象 - " + path + "没有找到");
            return 0;
        }
        GameObject childObj = windowfunction.getWindowObject(childPath);
        if (childObj == null)
        {
            MonoBehaviour.print("窗口对象 - " + childPath + "没有找到");
            return 0;
        }

        uiview obj = targetObj.GetComponent<uiview>();
        if (obj == null)
        {
            MonoBehaviour.print("窗口对象 - " + path + "类型不是uiview");
            return 0;
        }

        obj.centerOnChild(childObj.transform);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    private static int getViewCenterObj(IntPtr luaState)
    {
        string path = LuaDLL.lua_tostring(luaState, 1);
        GameObject targetObj = windowfunction.getWindowObject(path);
        if (targetObj == null)
        {
            MonoBehaviour.print("窗口对象 - " + path + "没有找到");
            return 0;
        }

        uiview obj = targetObj.GetComponent<uiview>();
        if (obj == null)
        {
            MonoBehaviour.print("窗口对象 - " + path + "类型不是uiview");
            return 0;
        }

        // On success one string is returned to Lua; both lookup failures above return nothing,
        // which the caller sees as nil.
        LuaDLL.lua_pushstring(luaState, obj.getViewCenterObj());
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    private static int getGridCenterObj(IntPtr luaState)
    {
        string path = LuaDLL.lua_tostring(luaState, 1);
        GameObject targetObj = windowfunction.getWindowObject(path);
        if (targetObj == null)
        {
            MonoBehaviour.print("窗口对象 - " + path + "没有找到");
            return 0;
        }

        uiview obj = targetObj.GetComponent<uiview>();
        if (obj == null)
        {
            MonoBehaviour.print("窗口对象 - " + path + "类型不是uiview");
            return 0;
        }

        LuaDLL.lua_pushstring(luaState, obj.getGridCenterObj());
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    private static int setContentCliping(IntPtr luaState)
    {
        string path = LuaDLL.lua_tostring(luaState, 1);
        GameObject targetObj = windowfunction.getWindowObject(path);
        if (targetObj == null)
        {
            MonoBehaviour.print("窗口对象 - " + path + "没有找到");
            return 0;
        }

        uiview obj = targetObj.GetComponent<uiview>();
        if (obj == null)
        {
            MonoBehaviour.print("窗口对象 - " + path + "类型不是uiview");
            return 0;
        }

        // The clip rectangle arguments are read only after both lookups succeed; a missing
        // argument reads as 0.
        float posX = (float)LuaDLL.lua_tonumber(luaState, 2);
        float posY = (float)LuaDLL.lua_tonumber(luaState, 3);
        float width = (float)LuaDLL.lua_tonumber(luaState, 4);
        float height = (float)LuaDLL.lua_tonumber(luaState, 5);
        obj.setContentCliping(posX, posY, width, height);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    private static int setClipOffset(IntPtr luaState)
    {
        string path = LuaDLL.lua_tostring(luaState, 1);
        GameObject targetobj = windowfunction.getWindowObject(path);
        if (targetobj == null)
        {
            MonoBehaviour.print("窗口对象 - " + path + "没有找到");
            return 0;
        }
        //停止弹性
        SpringPanel sp = targetobj.GetComponent<SpringPanel>();
        if (sp != null)
        {
            sp.enabled = false;
        }

        UIPanel UiPanel = targetobj.GetComponent<UIPanel>();
        float offsetx = (float)LuaDLL.lua_tonumber(luaState, 2);
        float offsety = (float)LuaDLL.lua_tonumber(luaState, 3);
        // A nil or absent fourth argument leaves this false, so initPos is changed only when Lua
        // passes true.
        bool modifyinitpos = false;
        if (!LuaDLL.lua_isnil(luaState, 4))
        {
            modifyinitpos = LuaDLL.lua_toboolean(luaState, 4);
        }
        Vector2 setoffset = new Vector2(offsetx, offsety);
        // The transform moves by the negative of the clip offset, so their sum stays fixed and the
        // clip window keeps the same place in the parent while the content under it shifts; offset
        // (0, 200) gives localPosition (0, -200) and clipOffset (0, 200).
        UiPanel.transform.localPosition = -setoffset;
        UiPanel.clipOffset = setoffset;
        if (modifyinitpos)
        {
            UIScrollView scrollView = targetobj.GetComponent<UIScrollView>();
            if (scrollView != null)
            {
                // initPos is set to the same value just given to the panel's localPosition,
                // recording this offset as the view's starting position for getViewInitPos and
                // isZero.
                scrollView.initPos = new Vector3(-offsetx, -offsety, 0);
            }
        }

        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    private static int getViewInitPos(IntPtr luaState)
    {
        string path = LuaDLL.lua_tostring(luaState, 1);
        GameObject targetObj = windowfunction.getWindowObject(path);
        if (targetObj == null)
        {
            MonoBehaviour.print("窗口对象 - " + path + "没有找到");
            return 0;
        }

        UIScrollView obj = targetObj.GetComponent<UIScrollView>();
        // The x and y of initPos are pushed in that order as two return values.
        LuaDLL.lua_pushnumber(luaState, obj.initPos.x);
        LuaDLL.lua_pushnumber(luaState, obj.initPos.y);
        return 2;
    }

    //判断当前ui是否是原始页
    [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    private static int isZero(IntPtr luaState)
    {
        string path = LuaDLL.lua_tostring(luaState, 1);
        GameObject targetobj = windowfunction.getWindowObject(path);
        if (targetobj == null)
        {
            MonoBehaviour.print("窗口对象 - " + path + "没有找到");
            return 0;
        }

        // Only the vertical axis is tested, and the result is true in either of two cases: the
        // view is already at its starting position, or it is springing back towards it.
        bool isfirst = false;
        UIPanel Uip = targetobj.GetComponent<UIPanel>();
        UIScrollView Uis = targetobj.GetComponent<UIScrollView>();
        // After setClipOffset(0, 200, true), clipOffset.y is 200 and initPos.y is -200, so the sum
        // is 0, and anything within 15 of that counts as the start page.
        if (Mathf.Abs(Uip.clipOffset.y + Uis.initPos.y) < 15) //offset
        {
            isfirst = true;
        }
        else                                           //弹回的规定的位置
        {
            SpringPanel sp = targetobj.GetComponent<SpringPanel>();
            if (sp != null)
            {
                if (sp.enabled)
                {
                    // The spring target is a panel position, so it is compared with initPos
                    // directly rather than summed; a target of -195 against an initPos of -200
                    // differs by 5, which is under the tolerance of 10, so the view counts as
                    // returning to its start.
                    if (Mathf.Abs(sp.target.y - Uis.initPos.y) < 10)
                    {
                        isfirst = true;
                    }
                }
            }
        }
        LuaDLL.lua_pushboolean(luaState, isfirst);
        return 1;
    }

    public static void registerFunc()
    {
        // Each Lua-visible name matches its C# method name, so a Lua script calls these functions
        // by those same names under View.
        List<LuaMethod> list = new List<LuaMethod>();
        list.Add(new LuaMethod("setContentSize", new LuaCSFunction(viewfunction.setContentSize)));
        list.Add(new LuaMethod("setMovement", new LuaCSFunction(viewfunction.setMovement)));
        list.Add(new LuaMethod("setPosition", new LuaCSFunction(viewfunction.setPosition)));
        list.Add(new LuaMethod("setPositionWithTween", new LuaCSFunction(viewfunction.setPositionWithTween)));
        list.Add(new LuaMethod("resetPosition", new LuaCSFunction(viewfunction.resetPosition)));
        list.Add(new LuaMethod("centerOnChild", new LuaCSFunction(viewfunction.centerOnChild)));
        list.Add(new LuaMethod("getViewCenterObj", new LuaCSFunction(viewfunction.getViewCenterObj)));
        list.Add(new LuaMethod("getGridCenterObj", new LuaCSFunction(viewfunction.getGridCenterObj)));
        list.Add(new LuaMethod("setContentCliping", new LuaCSFunction(viewfunction.setContentCliping)));
        list.Add(new LuaMethod("setClipOffset", new LuaCSFunction(viewfunction.setClipOffset)));
        list.Add(new LuaMethod("getViewInitPos", new LuaCSFunction(viewfunction.getViewInitPos)));
        list.Add(new LuaMethod("isZero", new LuaCSFunction(viewfunction.isZero)));

        // Scripts can reach these functions only after this registration has run on the shared Lua
        // state.
        LuaScriptMgr.RegisterLib(luahelper.luaModule.L, "View", list.ToArray());
    }
}
