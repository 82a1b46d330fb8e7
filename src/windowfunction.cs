/*
 * Exposes window operations to Lua as the "Window" library. Each static callback reads its
 * arguments from the Lua stack and resolves a window path to a GameObject through the shared
 * objCache. It then reads or changes UI widgets, panels, colliders, transforms, user data or
 * DOTween sequences on that object. The int each callback returns is the number of values it
 * pushed back to Lua. Window creation, layout loading and destruction are forwarded to baselogic.
 * runAction tags each tween sequence with an id taken from sActionID, and stopAction later kills
 * by that id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using LuaInterface;
using ProtocolBuffer;

public class windowfunction {
    /// <summary>
    /// Holds cached windows keyed by the hash code of "/" plus the window path, as computed in
    /// getWindowObject. This class only reads it, so an entry must be added under the same key form
    /// before any callback can find that window.
    /// </summary>
    public static Dictionary<int, GameObject> objCache = new Dictionary<int, GameObject>();
    /// <summary>
    /// Supplies the next id handed out by runAction. The counter is shared by all windows and
    /// advances once per successfully built sequence, so the first returns 100 and the next 101.
    /// The value -1 is never an id here, because stopAction treats it as "kill all".
    /// </summary>
    private static UInt32 sActionID = 100;
    public windowfunction() {

    }
    /// <summary>
    /// Set only by setWinShowAll. At the moment it is set, it also drives the alpha of the namelist
    /// panel.
    /// </summary>
    public static bool winShowAll = true;

    /// <summary>
    /// Returns the screen size in UI root units by scaling both axes by activeHeight /
    /// Screen.height. For example, activeHeight 540 on a 1921x1080 screen gives a rate of 0.5. The
    /// width becomes ceil(960.5) = 961 and the height 540, and both are pushed as two results.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int getUISize(IntPtr luaState)
    {
        // The scene must contain a UIRoot for this lookup to succeed.
        UIRoot uiroot = UnityEngine.Object.FindObjectOfType<UIRoot>();
        //计算比例
        float rate = (float)uiroot.activeHeight / Screen.height;
        int width = Mathf.CeilToInt(Screen.width * rate);
        int height = Mathf.CeilToInt(Screen.height * rate);
        LuaDLL.lua_pushnumber(luaState, width);
        LuaDLL.lua_pushnumber(luaState, height);
        return 2;
    }

   /// <summary>
    /// 判断窗口对象是否存在
   /// </summary>
   /// <param name="luaState"></param>
   /// <returns></returns>
   [MonoPInvokeCallback(typeof(LuaCSFunction))]
   static int isExist(IntPtr luaState)
   {
       string name = LuaDLL.lua_tostring(luaState, 1);
       // A window counts as existing only if it is in objCache. Being present in the scene
       // hierarchy is not enough.
       GameObject obj = getWindowObject(name);
       if (obj == null)
       {
           LuaDLL.lua_pushboolean(luaState, false);
           return 1;
       }
       else
       {
           LuaDLL.lua_pushboolean(luaState, true);
           return 1;
       }
   }

    /// <summary>
    /// Lua arguments are the window path, the message and the message name. The method makes sure a
    /// uievent component is present before baselogic.setWindowEvent attaches the event to the
    /// window.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int setWindowEvent(IntPtr luaState) {
        string strName = LuaDLL.lua_tostring(luaState, 1);
        string strMessage = LuaDLL.lua_tostring(luaState, 2);
        string strMsgName = LuaDLL.lua_tostring(luaState, 3);
        GameObject wnd = getWindowObject(strName);
        if (wnd == null){
            MonoBehaviour.print("窗口对象 - " + strName + "没有找到");
            return 0;
        }
        // Checking first means repeated calls on the same window reuse one uievent instead of
        // stacking several.
        if (wnd.GetComponent<uievent>() == null){wnd.AddComponent<uievent>();}
        baselogic.setWindowEvent(wnd, strMessage, strMsgName);
        return 0;
    }

    /// <summary>
    /// Argument 3 is decoded as a number first, then a boolean, then a string. Because Lua's
    /// isnumber also accepts numeric strings, "5" arrives here as the double 5. An unknown style
    /// name, or a nil value, changes nothing harmful: Convert turns null into 0, and an unknown
    /// name simply matches no branch.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int setWindowStyle(IntPtr luaState) {
        string strName = LuaDLL.lua_tostring(luaState, 1);
        string strStyle = LuaDLL.lua_tostring(luaState, 2);
        object val = null;
        if(LuaDLL.lua_isnumber(luaState, 3)){
            val = LuaDLL.lua_tonumber(luaState, 3);
        }
        else if (LuaDLL.lua_isboolean(luaState, 3)) {
            val = LuaDLL.lua_toboolean(luaState, 3);
        }
        else if(LuaDLL.lua_isstring(luaState, 3)){
            val = LuaDLL.lua_tostring(luaState, 3);
        }
        GameObject wnd = getWindowObject(strName);
        if (wnd == null) {
            MonoBehaviour.print("窗口对象 - " + strName + "没有找到");
            return 0;
        }
        if (strStyle == "depth") {
            UIWidget widget = wnd.GetComponent<UIWidget>();
            if(widget == null) {
                MonoBehaviour.print("窗口对象 - " + strName + "不支持该属性");
                return 0;
            }
            // Convert.ToInt32 rounds a double to the nearest even integer on ties, so 2.5 becomes
            // 2 and 3.5 becomes 4. A boolean true becomes 1.
            widget.depth = Convert.ToInt32(val);
        }
        if (strStyle == "alpha") {
            UIWidget widget = wnd.GetComponent<UIWidget>();
            if (widget == null) {
                MonoBehaviour.print("窗口对象 - " + strName + "不支持该属性");
                return 0;
            }
            widget.alpha = Convert.ToSingle(val);
        }
        if (strStyle == "rotation") {
            // Sets the world rotation to a pure z rotation, so any x or y tilt already on the
            // object is discarded.
            wnd.transform.rotation = Quaternion.Euler(0, 0, Convert.ToSingle(val));
        }
        if (strStyle == "scale") {
            // Scales x and y uniformly and sets z to 0. For example, 1.5 gives (1.5, 1.5, 0).
            wnd.transform.localScale = new Vector3(Convert.ToSingle(val), Convert.ToSingle(val), 0);
        }
        return 0;
    }

    /// <summary>
    /// Returns the z Euler angle of the world rotation, which Unity normalises to the range 0 to
    /// 360. A window rotated to -90 through setWindowStyle therefore reads back as 270.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int getRotate(IntPtr luaState) {
        string strName = LuaDLL.lua_tostring(luaState, 1);

        GameObject wnd = getWindowObject(strName);
        if (wnd == null) {
            MonoBehaviour.print("窗口对象 - " + strName + "没有找到");
            return 0;
        }
        LuaDLL.lua_pushnumber(luaState, wnd.transform.rotation.eulerAngles.z);
        return 1;
    }

    /// <summary>
    /// Maps a path such as "a/b" to the key of "/a/b" and looks it up in objCache. It returns null
    /// when the key is absent, and every callback here checks for that. String hash codes are only
    /// stable within one running process, so keys must be built in the same process this way.
    /// </summary>
    public static GameObject getWindowObject(string name) {
        name = "/" + name;
        int strHashCode = name.GetHashCode();
        GameObject obj = null;
        if (objCache.TryGetValue(strHashCode, out obj)) {
            return obj;
        }
        return null;
    }

    [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int setVisible(IntPtr luaState) {
        string strName = LuaDLL.lua_tostring(luaState, 1);
        // lua_toboolean treats nil and false as false and every other value as true, so a missing
        // argument hides the window.
        bool val = LuaDLL.lua_toboolean(luaState, 2);
        GameObject wnd = getWindowObject(strName);
        if (wnd == null) {
            MonoBehaviour.print("窗口对象 - " + strName + "没有找到");
            return 0;
        }
        // Only widget, panel and collider components of the object and its children are toggled
        // (a speakBtn collider stays as it is); the GameObject itself stays active.
        UIWidget[] widgetArray = wnd.GetComponentsInChildren<UIWidget>();
        foreach (UIWidget widget in widgetArray) {
            widget.enabled = val;
        }
        UIPanel[] panelArray = wnd.GetComponentsInChildren<UIPanel>();
        foreach (UIPanel panel in panelArray) {
            panel.enabled = val;
        }

        BoxCollider[] boxArray = wnd.GetComponentsInChildren<BoxCollider>();
        foreach (BoxCollider box in boxArray) {
            // The collider is skipped when "speakBtn" appears anywhere in its name, not only when
            // the name is exactly that.
            if (box.name.IndexOf("speakBtn") == -1)  {
                box.enabled = val;
            }
        }
        return 0;
    }

    /// <summary>
    /// 设置附近玩家列表总开关
    /// </summary>
    /// <param name="luaState"></param>
    /// <returns></returns>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int setWinShowAll(IntPtr luaState)
    {
        // Stores the flag, then shows or hides the fixed "sceneframe/sceneframe/namelist" window
        // through its panel alpha (1 or 0), leaving components enabled. If that window is not
        // cached, only the flag changes.
        bool val = LuaDLL.lua_toboolean(luaState, 1);
        winShowAll = val;
        GameObject namelist = getWindowObject("sceneframe/sceneframe/namelist");
        if (namelist != null)
        {
            UIPanel panel = namelist.GetComponent<UIPanel>();
            panel.alpha = val == true ? 1 : 0;
        }
        return 0;
    }

    /// <summary>
    /// Unlike setVisible, this changes alpha only on the window's own widget and panel, not on its
    /// children's. It also toggles the renderers of child particle systems, mesh renderers and
    /// skinned mesh renderers. An unknown window returns silently without logging.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int setVisibleEx(IntPtr luaState) {
        string strName = LuaDLL.lua_tostring(luaState, 1);
        bool val = LuaDLL.lua_toboolean(luaState, 2);
        float alpha = 1.0f;
        if (val == true) {
            alpha = 1.0f;
        }
        else {
            alpha = 0.0f;
        }

        GameObject wnd = getWindowObject(strName);
        if (wnd == null) {
            return 0;
        }
        UIWidget widget = wnd.GetComponent<UIWidget>();
        if (widget != null) {
            widget.alpha = alpha;
        }
        UIPanel panel = wnd.GetComponent<UIPanel>();
        if (panel != null) {
            panel.alpha = alpha;
        }
        ParticleSystem[] particleArray = wnd.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem item in particleArray)
        {
            // alpha is only ever set to exactly 1.0f or 0.0f above, so the exact float comparison
            // selects the right branch.
            if (alpha == 1.0f)
            {
                item.GetComponent<Renderer>().enabled = true;
            }
            else
            {
                item.GetComponent<Renderer>().enabled = false;
            }
        }

        MeshRenderer[] meshArray = wnd.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer item in meshArray) {
            item.enabled = val;
        }
        SkinnedMeshRenderer[] smeshArray = wnd.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (SkinnedMeshRenderer item in smeshArray) {
            item.enabled = val;
        }
        return 0;
    }


    /// <summary>
    /// Serialises Lua arguments 3 up to the top of the stack into one ByteArray and stores it under
    /// the key on the window's uidata component, adding that component if needed. For example,
    /// setUserData("w", 7, "a", 5) stores two values under key 7, and getUserData("w", 7) returns
    /// "a", 5. A nil third argument removes the key instead.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int setUserData(IntPtr luaState) {
        string strName = LuaDLL.lua_tostring(luaState, 1);
        // The key is truncated toward zero, so 7.9 and 7 address the same slot.
        int key = (int)LuaDLL.lua_tonumber(luaState, 2);
        bool bnil = LuaDLL.lua_isnil(luaState, 3);
        int top = LuaDLL.lua_gettop(luaState);
        GameObject wnd = getWindowObject(strName);
        if (wnd == null) {
            MonoBehaviour.print("窗口对象 - " + strName + "没有找到");
            return 0;
        }
        uidata data = wnd.GetComponent<uidata>();
        if (data == null) {
            data = wnd.AddComponent<uidata>();
        }
        if (!bnil) {
            ByteArray pkg = new ByteArray(128);
            // Packs every value from index 3 through top, keeping their order for getUserData to
            // replay.
            for (int i = 3; i <= top; ++i) {
                luahelper.luaPushData(luaState, pkg, i);
            }   
            data.setData(key, pkg);
        }
        else {
            data.removeData(key);
        }
        return 0;
    }

    /// <summary>
    /// Pushes back every value stored under the key, in the order setUserData packed them. Nothing
    /// is returned when the window has no uidata component or no data under that key.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int getUserData(IntPtr luaState) {
        string strName = LuaDLL.lua_tostring(luaState, 1);
        int key = (int)LuaDLL.lua_tonumber(luaState, 2);
        GameObject wnd = getWindowObject(strName);
        if (wnd == null) {
            MonoBehaviour.print("窗口对象 - " + strName + "没有找到");
            return 0;
        }
        uidata data = wnd.GetComponent<uidata>();
        if (data == null) {
            return 0;
        }
        ByteArray pkg = data.getData(key);
        if(pkg == null) {
            return 0;
        }
        int index = 0;
        // The read loop is bracketed by TransBegin and Rollback around the stored package. Each
        // luaPopData call pushes one value, so index ends up equal to the number of results.
        pkg.TransBegin();
        while (pkg.IsEnd() == false) {
            luahelper.luaPopData(luaState, pkg);
            index++;
        }
        pkg.Rollback();
        return index;
    }

    /// <summary>
    /// Arguments are the window path, a maximum and a move-last flag. All three go to
    /// UISortBehavior.PPMove together with the window's own UIScrollView, so both components are
    /// expected on the window itself.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int keepMoveView(IntPtr luaState) {
        string strName = LuaDLL.lua_tostring(luaState, 1);
        float max = (float)LuaDLL.lua_tonumber(luaState, 2);
        bool bMoveLast = LuaDLL.lua_toboolean(luaState, 3);
          
        GameObject wnd = getWindowObject(strName);
        if (wnd == null) {
            MonoBehaviour.print("窗口对象 - " + strName + "没有找到");
            return 0;
        }

        UIScrollView view = wnd.GetComponent<UIScrollView>();
        UISortBehavior sort = wnd.GetComponent<UISortBehavior>();
        sort.PPMove(view, max, bMoveLast);
        return 0;
    }
    /// <summary>
    /// Destroys each child through baselogic.destroyWindow by its full path. That path is the
    /// parent path, a slash and the child's name, which is the same form getWindowObject resolves.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int destroyChildren(IntPtr luaState) {
        string strName = LuaDLL.lua_tostring(luaState, 1);
        GameObject wnd = getWindowObject(strName);
        if (wnd == null) {
            MonoBehaviour.print("窗口对象 - " + strName + "没有找到");
            return 0;
        }
        Transform trans = wnd.transform;
        int count = trans.childCount;
        // Runs childCount times as counted before any destruction, and always names the current
        // child 0. This relies on each destroy detaching that child, so index 0 moves on. The
        // childCount guard stops the loop once no children remain.
        for (int pos = 0; pos < count; ++pos) {
            if (trans.childCount > 0) {
                string childName = strName + "/" + trans.GetChild(0).gameObject.name;
                baselogic.destroyWindow(childName);
            }
        }
        return 0;
    }

    /// <summary>
    /// 设置裁切框的初始位置
    /// </summary>
    /// <param name="luaState"></param>
    /// <returns></returns>
    [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int setViewInRightPosition(IntPtr luaState) {
        // Sets the panel's clip offset to (0, offsetY) and moves the window to y = -offsetY,
        // keeping its x and z. For example, offsetY 120 gives clipOffset (0, 120) and a local y of
        // -120. The two shifts cancel on screen, so the view starts scrolled by that amount.
        string strName = LuaDLL.lua_tostring(luaState, 1);
        float offsetY = (float)LuaDLL.lua_tonumber(luaState, 2);
        
        GameObject wnd = getWindowObject(strName);
        if (wnd == null) {
            MonoBehaviour.print("窗口对象 - " + strName + "没有找到");
            return 0;
        }
        UIPanel panel = wnd.GetComponent<UIPanel>();
        panel.clipOffset = new Vector2(0, offsetY);
        Vector3 pos = wnd.transform.localPosition;
        pos.y = -offsetY;
        wnd.transform.localPosition = pos;
        return 0;
    }

    /// <summary>
    /// Copies the boolean argument into the isMax flag of the window's UISortBehavior.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int setMostFront(IntPtr luaState) {
        string strName = LuaDLL.lua_tostring(luaState, 1);
        bool bFront = LuaDLL.lua_toboolean(luaState, 2);

        GameObject wnd = getWindowObject(strName);
        if (wnd == null) {
            MonoBehaviour.print("窗口对象 - " + strName + "没有找到");
            return 0;
        }
        UISortBehavior sort = wnd.GetComponent<UISortBehavior>();
        sort.isMax = bFront;
        return 0;
    }
    /// <summary>
    /// Sets the local position. z is read only when exactly four arguments are passed. Otherwise it
    /// becomes 0, so a three-argument call also resets any existing z.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int setPosition(IntPtr luaState) {
        string strName = LuaDLL.lua_tostring(luaState, 1);
        float val1 = (float)LuaDLL.lua_tonumber(luaState, 2);
        float val2 = (float)LuaDLL.lua_tonumber(luaState, 3);
        float val3 = 0;
        if (LuaDLL.lua_gettop(luaState) == 4) {
            val3 = (float)LuaDLL.lua_tonumber(luaState, 4);
        }

        GameObject wnd = getWindowObject(strName);
        if (wnd == null) {
            MonoBehaviour.print("窗口对象 - " + strName + "没有找到");
            return 0;
        }
        wnd.transform.localPosition = new Vector3(val1, val2, val3);
        return 0;
    }
    /// <summary>
    /// Returns only the local x and y, as two results. z is not reported.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int getPosition(IntPtr luaState) {
        string strName = LuaDLL.lua_tostring(luaState, 1);

        GameObject wnd = getWindowObject(strName);
        if (wnd == null) {
            MonoBehaviour.print("窗口对象 - " + strName + "没有找到");
            return 0;
        }
        Vector3 pos = wnd.transform.localPosition;
        LuaDLL.lua_pushnumber(luaState, pos.x);
        LuaDLL.lua_pushnumber(luaState, pos.y);
        return 2;
    }
    /// <summary>
    /// Creates a BoxCollider if none exists, then sets its size from the two arguments truncated to
    /// int, with zero depth. For example, 100.7 and 40.2 give a size of (100, 40, 0).
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int setBoxColSize(IntPtr luaState) {
        string strName = LuaDLL.lua_tostring(luaState, 1);
        int val1 = (int)LuaDLL.lua_tonumber(luaState, 2);
        int val2 = (int)LuaDLL.lua_tonumber(luaState, 3);

        GameObject wnd = getWindowObject(strName);
        if (wnd == null) {
            MonoBehaviour.print("窗口对象 - " + strName + "没有找到");
            return 0;
        }
        if(wnd.GetComponent<BoxCollider>() == null) {wnd.AddComponent<BoxCollider>();}
        wnd.GetComponent<BoxCollider>().size = new Vector3(val1, val2, 0);
        return 0;
    }
    /// <summary>
    /// Enables or disables the window's own BoxCollider. When there is none, the call does nothing.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int setBoxColVisible(IntPtr luaState) {
        string strName = LuaDLL.lua_tostring(luaState, 1);
        bool val1 = LuaDLL.lua_toboolean(luaState, 2);

        GameObject wnd = getWindowObject(strName);
        if (wnd == null) {
            MonoBehaviour.print("窗口对象 - " + strName + "没有找到");
            return 0;
        }
        if (wnd.GetComponent<BoxCollider>() == null) { return 0;}
        wnd.GetComponent<BoxCollider>().enabled = val1;
        return 0;
    }
    /// <summary>
    /// Sets the centre of the window's existing BoxCollider to the int-truncated x and y, with z 0.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int setBoxColCenter(IntPtr luaState) {
        string strName = LuaDLL.lua_tostring(luaState, 1);
        int val1 = (int)LuaDLL.lua_tonumber(luaState, 2);
        int val2 = (int)LuaDLL.lua_tonumber(luaState, 3);

        GameObject wnd = getWindowObject(strName);
        if (wnd == null) {
            MonoBehaviour.print("窗口对象 - " + strName + "没有找到");
            return 0;
        }
        wnd.GetComponent<BoxCollider>().center = new Vector3(val1, val2, 0);
        return 0;
    }

    /// <summary> 
    /// 窗口是否显示 
    /// </summary> 
    /// <param name="luaState"></param> 
    /// <returns></returns> 
    [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int isVisible(IntPtr luaState) {
        // Reports the enabled state of the window's UIWidget, or of its UIPanel if there is no
        // widget. This reflects setVisible, but not setVisibleEx, which changes alpha. With
        // neither component nothing is pushed, so Lua sees nil.
        string strName = LuaDLL.lua_tostring(luaState, 1);
        GameObject wnd = getWindowObject(strName);
        if (wnd == null) {
            MonoBehaviour.print("窗口对象 - " + strName + "没有找到");
            return 0;
        }
        UIWidget widget = wnd.GetComponent<UIWidget>();
        if (widget != null) {
            LuaDLL.lua_pushboolean(luaState, widget.enabled);
            return 1;
        }
        UIPanel panel = wnd.GetComponent<UIPanel>();
        if (panel != null) {
            LuaDLL.lua_pushboolean(luaState, panel.enabled);
            return 1;
        }
        return 0; 
    }




    /// <summary>
    /// Builds one DOTween sequence from a flat argument list: the window path, a loop count, then
    /// command names each followed by their parameters. For example, ("w", 2, "fadein", 0.3,
    /// "delay", 1, "moveby", 0.5, 10, 0) reads fadein at index 3, delay at 5 and moveby at 7. The
    /// loop then ends at index 11. The new sequence id is returned.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int runAction(IntPtr luaState) {
        string strName = LuaDLL.lua_tostring(luaState, 1);
        // The loop count goes through int before uint and is cast back to int for SetLoops. A
        // value of -1 survives the round trip unchanged.
        UInt32 val1 = (UInt32)(int)LuaDLL.lua_tonumber(luaState, 2);

        GameObject wnd = getWindowObject(strName);
        if (wnd == null) {
            MonoBehaviour.print("窗口对象 - " + strName + "没有找到");
            return 0;
        }
        uirunarg actionArg = wnd.GetComponent<uirunarg>();
        if (actionArg == null) {
            actionArg = wnd.AddComponent<uirunarg>();
        }
        // Clears whatever the window's uirunarg held before this run's callback commands are added
        // to it.
        actionArg.clear();
        int top = LuaDLL.lua_gettop(luaState);
        Sequence mySequence = DOTween.Sequence();
        // Parsing starts at index 3, after the path and the loop count. It stops once i reaches
        // top, so a command name in the very last stack slot is not parsed.
        for (int i = 3; i < top; ) {
            string cmd = LuaDLL.lua_tostring(luaState, i);
            int argCount = 0;
            // Parameter: duration. Fades the window's UIWidget from 1 to 0, or its UIPanel if
            // there is no widget. The fade always starts from 1, whatever the current alpha.
            if (cmd == "fadeout") {
                float val2 = (float)LuaDLL.lua_tonumber(luaState, i + 1);

                UIWidget widget = wnd.GetComponent<UIWidget>();
                Tweener tw = null;
                if (widget != null){//创建具有渐变效果的补间动画
                    tw = DOTween.To(delegate(float x) {
                        widget.alpha = x;
                    }, 1, 0, val2);
                }
                else {
                    UIPanel panel = wnd.GetComponent<UIPanel>();
                    tw = DOTween.To(delegate(float x) {
                        panel.alpha = x;
                    },1,0, val2);
                }
                tw = tw.SetEase(Ease.Linear);
                mySequence.Append(tw);
                argCount = 1;
            }
            // Parameter: duration. Fades the widget, or else the panel, from 0 to 1 with linear
            // easing.
            if (cmd == "fadein") {
                float val2 = (float)LuaDLL.lua_tonumber(luaState, i + 1);

                UIWidget widget = wnd.GetComponent<UIWidget>();
                Tweener tw = null;
                if (widget != null) {//创建具有渐变效果的补间动画
                    tw = DOTween.To(delegate(float x) {
                        widget.alpha = x;
                    }, 0, 1, val2);
                }
                else {
                    UIPanel panel = wnd.GetComponent<UIPanel>();
                    tw = DOTween.To(delegate(float x) {
                        panel.alpha = x;
                    }, 0, 1, val2);
                }
                tw = tw.SetEase(Ease.Linear);
                mySequence.Append(tw);

                argCount = 1;
            }
            // Parameters: duration, then target alpha. The start value is the widget's alpha at
            // the time the sequence is built, not when this step begins playing.
            if (cmd == "fadeto") {
                float val2 = (float)LuaDLL.lua_tonumber(luaState, i + 1);
                float val3 = (float)LuaDLL.lua_tonumber(luaState, i + 2);

                UIWidget widget = wnd.GetComponent<UIWidget>();
                Tweener tw = null;
                if (widget != null) {//创建具有渐变效果的补间动画
                    tw = DOTween.To(delegate(float x) {
                        widget.alpha = x;
                    }, widget.alpha, val3, val2);
                }
      
                tw = tw.SetEase(Ease.Linear);
                mySequence.Append(tw);
                argCount = 2;
            }
            // Parameter: seconds. Adds a pause before the next step of the sequence.
            if (cmd == "delay") {
                float val2 = (float)LuaDLL.lua_tonumber(luaState, i + 1);
                mySequence.AppendInterval(val2);
                argCount = 1;
            }
            // Parameters: duration, then the uniform scale applied to x and y. z is tweened to 0.
            // The two following variants differ only in easing, using elastic-out and sine-in.
            if (cmd == "scaleto") {
                float val2 = (float)LuaDLL.lua_tonumber(luaState, i + 1);
                float val3 = (float)LuaDLL.lua_tonumber(luaState, i + 2);
                Tweener tw = wnd.transform.DOScale(new Vector3(val3,val3,0), val2);
                mySequence.Append(tw);
                argCount = 2;
            }
            if (cmd == "elasticout:scaleto") {
                float val2 = (float)LuaDLL.lua_tonumber(luaState, i + 1);
                float val3 = (float)LuaDLL.lua_tonumber(luaState, i + 2);
                Tweener tw = wnd.transform.DOScale(new Vector3(val3, val3, 0), val2);
                tw = tw.SetEase(Ease.OutElastic);
                mySequence.Append(tw);
                argCount = 2;
            }
            if (cmd == "sineIn:scaleto") {
                float val2 = (float)LuaDLL.lua_tonumber(luaState, i + 1);
                float val3 = (float)LuaDLL.lua_tonumber(luaState, i + 2);
                Tweener tw = wnd.transform.DOScale(new Vector3(val3, val3, 0), val2);
                tw = tw.SetEase(Ease.InSine, 0);
                mySequence.Append(tw);
                argCount = 2;
            }

            // Parameters: duration, x, y in local space, with z tweened to 0. The moveto variants
            // below differ only in easing.
            if (cmd == "sineinout:moveto") {
                float val2 = (float)LuaDLL.lua_tonumber(luaState, i + 1);
                float val3 = (float)LuaDLL.lua_tonumber(luaState, i + 2);
                float val4 = (float)LuaDLL.lua_tonumber(luaState, i + 3);
                Tweener tw = wnd.transform.DOLocalMove(new Vector3(val3, val4, 0), val2, false);
                tw = tw.SetEase(Ease.InOutSine, 0);
                mySequence.Append(tw);
                argCount = 3;
            }
            // Parameters: a target window path and a duration. The target's world x and y are
            // captured now, when the sequence is built. The window then moves there in world space
            // with sine-in easing and z tweened to 0.
            if (cmd == "global:moveto") {
                string val5 = LuaDLL.lua_tostring(luaState, i + 1);
                float val2 = (float)LuaDLL.lua_tonumber(luaState, i + 2);
                GameObject global = getWindowObject(val5);
                float val3 = global.transform.position.x;
                float val4 = global.transform.position.y;
                Tweener tw = wnd.transform.DOMove(new Vector3(val3, val4, 0), val2, false);
                tw = tw.SetEase(Ease.InSine, 0);
                mySequence.Append(tw);
                argCount = 2;
            }
            if (cmd == "sinein:moveto") {
                float val2 = (float)LuaDLL.lua_tonumber(luaState, i + 1);
                float val3 = (float)LuaDLL.lua_tonumber(luaState, i + 2);
                float val4 = (float)LuaDLL.lua_tonumber(luaState, i + 3);
                Tweener tw = wnd.transform.DOLocalMove(new Vector3(val3, val4, 0), val2, false);
                tw = tw.SetEase(Ease.InSine, 0);
                mySequence.Append(tw);
                argCount = 3;
            }
            if (cmd == "sineout:moveto") {
                float val2 = (float)LuaDLL.lua_tonumber(luaState, i + 1);
                float val3 = (float)LuaDLL.lua_tonumber(luaState, i + 2);
                float val4 = (float)LuaDLL.lua_tonumber(luaState, i + 3);
                Tweener tw = wnd.transform.DOLocalMove(new Vector3(val3, val4, 0), val2, false);
                tw = tw.SetEase(Ease.OutSine, 0);
                mySequence.Append(tw);
                argCount = 3;
            }
            // SetRelative makes (x, y) an offset from the position at which the step starts. A
            // window at (10, 20) given moveby values 0.5, 5, -5 ends at (15, 15).
            if (cmd == "sineout:moveby") {
                float val2 = (float)LuaDLL.lua_tonumber(luaState, i + 1);
                float val3 = (float)LuaDLL.lua_tonumber(luaState, i + 2);
                float val4 = (float)LuaDLL.lua_tonumber(luaState, i + 3);
                Tweener tw = wnd.transform.DOLocalMove(new Vector3(val3, val4, 0), val2, false);
                tw = tw.SetEase(Ease.OutSine, 0);
                tw.SetRelative();
                mySequence.Append(tw);
                argCount = 3;
            }
            if (cmd == "sinein:moveby") {
                float val2 = (float)LuaDLL.lua_tonumber(luaState, i + 1);
                float val3 = (float)LuaDLL.lua_tonumber(luaState, i + 2);
                float val4 = (float)LuaDLL.lua_tonumber(luaState, i + 3);
                Tweener tw = wnd.transform.DOLocalMove(new Vector3(val3, val4, 0), val2, false);
                tw = tw.SetEase(Ease.InSine, 0);
                tw.SetRelative();
                mySequence.Append(tw);
                argCount = 3;
            }
            if (cmd == "sineinout:moveby") {
                float val2 = (float)LuaDLL.lua_tonumber(luaState, i + 1);
                float val3 = (float)LuaDLL.lua_tonumber(luaState, i + 2);
                float val4 = (float)LuaDLL.lua_tonumber(luaState, i + 3);
                Tweener tw = wnd.transform.DOLocalMove(new Vector3(val3, val4, 0), val2, false);
                tw = tw.SetEase(Ease.InOutSine, 0);
                tw.SetRelative();
                mySequence.Append(tw);
                argCount = 3;
            }

            // Parameters: duration, then a z angle. RotateMode.Fast takes the shortest way round,
            // so rotating from 0 to 270 turns by -90. Variants ending in "by" add SetRelative to
            // make the angle an offset instead.
            if (cmd == "rotateto") {
                float val2 = (float)LuaDLL.lua_tonumber(luaState, i + 1);
                float val3 = (float)LuaDLL.lua_tonumber(luaState, i + 2);
                Tweener tw = wnd.transform.DORotate(new Vector3(0, 0, val3), val2, RotateMode.Fast);
                tw = tw.SetEase(Ease.Linear, 0);
                mySequence.Append(tw);
                argCount = 2;
            }
            if (cmd == "rotateby") {
                float val2 = (float)LuaDLL.lua_tonumber(luaState, i + 1);
                float val3 = (float)LuaDLL.lua_tonumber(luaState, i + 2);
                Tweener tw = wnd.transform.DORotate(new Vector3(0, 0, val3), val2, RotateMode.Fast);
                tw = tw.SetEase(Ease.Linear, 0);
                tw.SetRelative();
                mySequence.Append(tw);
                argCount = 2;
            }
            if (cmd == "sinein:rotateto") {
                float val2 = (float)LuaDLL.lua_tonumber(luaState, i + 1);
                float val3 = (float)LuaDLL.lua_tonumber(luaState, i + 2);
                Tweener tw = wnd.transform.DORotate(new Vector3(0, 0, val3), val2, RotateMode.Fast);
                tw = tw.SetEase(Ease.InSine, 0);
                mySequence.Append(tw);
                argCount = 2;
            }
            if (cmd == "sinein:rotateby") {
                float val2 = (float)LuaDLL.lua_tonumber(luaState, i + 1);
                float val3 = (float)LuaDLL.lua_tonumber(luaState, i + 2);
                Tweener tw = wnd.transform.DORotate(new Vector3(0, 0, val3), val2, RotateMode.Fast);
                tw = tw.SetEase(Ease.InSine, 0);
                tw.SetRelative();
                mySequence.Append(tw);
                argCount = 2;
            }
            if (cmd == "sineout:rotateto") {
                float val2 = (float)LuaDLL.lua_tonumber(luaState, i + 1);
                float val3 = (float)LuaDLL.lua_tonumber(luaState, i + 2);
                Tweener tw = wnd.transform.DORotate(new Vector3(0, 0, val3), val2, RotateMode.Fast);
                tw = tw.SetEase(Ease.OutSine, 0);
                mySequence.Append(tw);
                argCount = 2;
            }
            if (cmd == "sineout:rotateby") {
                float val2 = (float)LuaDLL.lua_tonumber(luaState, i + 1);
                float val3 = (float)LuaDLL.lua_tonumber(luaState, i + 2);
                Tweener tw = wnd.transform.DORotate(new Vector3(0, 0, val3), val2, RotateMode.Fast);
                tw = tw.SetEase(Ease.OutSine, 0);
                tw.SetRelative();
                mySequence.Append(tw);
                argCount = 2;
            }
            if (cmd == "sineinout:rotateto") {
                float val2 = (float)LuaDLL.lua_tonumber(luaState, i + 1);
                float val3 = (float)LuaDLL.lua_tonumber(luaState, i + 2);
                Tweener tw = wnd.transform.DORotate(new Vector3(0, 0, val3), val2, RotateMode.Fast);
                tw = tw.SetEase(Ease.InOutSine, 0);
                mySequence.Append(tw);
                argCount = 2;
            }
            if (cmd == "sineinout:rotateby") {
                float val2 = (float)LuaDLL.lua_tonumber(luaState, i + 1);
                float val3 = (float)LuaDLL.lua_tonumber(luaState, i + 2);
                Tweener tw = wnd.transform.DORotate(new Vector3(0, 0, val3), val2, RotateMode.Fast);
                tw = tw.SetEase(Ease.InOutSine, 0);
                tw.SetRelative();
                mySequence.Append(tw);
                argCount = 2;
            }

            if (cmd == "moveto") {
                float val2 = (float)LuaDLL.lua_tonumber(luaState, i + 1);
                float val3 = (float)LuaDLL.lua_tonumber(luaState, i + 2);
                float val4 = (float)LuaDLL.lua_tonumber(luaState, i + 3);
                Tweener tw = wnd.transform.DOLocalMove(new Vector3(val3, val4, 0), val2, false);
                tw = tw.SetEase(Ease.Linear, 0);
                mySequence.Append(tw);
                argCount = 3;
            }
            if (cmd == "moveby") {
                float val2 = (float)LuaDLL.lua_tonumber(luaState, i + 1);
                float val3 = (float)LuaDLL.lua_tonumber(luaState, i + 2);
                float val4 = (float)LuaDLL.lua_tonumber(luaState, i + 3);
                Tweener tw = wnd.transform.DOLocalMove(new Vector3(val3, val4, 0), val2, false);
                tw = tw.SetEase(Ease.Linear, 0);
                tw.SetRelative();
                mySequence.Append(tw);
                argCount = 3;
            }
            // Parameters: a callback name, then exactly one value. That value is serialised into a
            // ByteArray, and actionArg.add registers it with the name and returns the callback the
            // sequence fires.
            if (cmd == "callback") {
                string val2 = LuaDLL.lua_tostring(luaState, i + 1);
                ByteArray funArg = new ByteArray(128);
                luahelper.luaPushData(luaState, funArg, i + 2);
                mySequence.AppendCallback(actionArg.add(val2, funArg));
                argCount = 2;
            }

            // A name that no branch matched leaves argCount at 0, and a Lua error is raised naming
            // the command.
            if (argCount == 0) {
                LuaDLL.luaL_error(luaState, "不支持动作命令 - " + cmd);
                return 0;
            }
            // Skips the command name plus the argCount parameters it consumed, so argCount must
            // match the number of values each branch reads.
            i = i + argCount + 1;
        }
        // The id is taken only after every command has parsed, so an unsupported command ends the
        // call before an id is consumed.
        UInt32 actionID = sActionID++;
        // LoopType.Yoyo plays every other loop backwards. A count of 2 therefore plays the steps
        // forward once, then in reverse.
        mySequence.SetLoops((int)val1, LoopType.Yoyo);
        mySequence.SetId(actionID);
        LuaDLL.lua_pushnumber(luaState, actionID);
        return 1;
    }
    [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int stopAction(IntPtr luaState) {
        string strName = LuaDLL.lua_tostring(luaState, 1);
        int val1 = (int)LuaDLL.lua_tonumber(luaState, 2);

        GameObject wnd = getWindowObject(strName);
        if (wnd == null) {
            MonoBehaviour.print("窗口对象 - " + strName + "没有找到");
            return 0;
        }
        // -1 kills every DOTween tween in the game without completing them, not only this
        // window's. Other values kill only the sequence with that id (cast back to the uint
        // runAction tagged it with). The window still has to exist for either to happen.
        if (val1 == -1) {
            DOTween.KillAll(false);
        }
        else {
            DOTween.Kill((UInt32)val1);
        }
        return 0;
    }

    /// <summary>
    /// Times 10000 lookups of one fixed path and logs the Seconds and Milliseconds components of
    /// the span. A run of 1.25 s logs "1 250".
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int test(IntPtr luaState) {
        DateTime tm1 = DateTime.Now;
        tm1 = DateTime.Now;
        for (int i = 0; i < 10000; i++) {
            GameObject wnd = getWindowObject("sceneframe/sceneframe/headframe/headxpbar/prestatic");
        }
        TimeSpan span = DateTime.Now - tm1;
        Debug.Log("transform - " + span.Seconds + " " + span.Milliseconds);
        return 0;
    }

    /// <summary>
    /// The third argument is optional. With exactly three arguments it is passed to
    /// baselogic.loadLayout as the third value; otherwise the window name is passed again in its
    /// place. For example, loadLayout("bag", file) passes "bag" twice.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int loadLayout(IntPtr luaState) {
        string strName = LuaDLL.lua_tostring(luaState, 1);
        string strFile = LuaDLL.lua_tostring(luaState, 2);
        int args = LuaDLL.lua_gettop(luaState);
        if (args == 3) {
            string strIndex = LuaDLL.lua_tostring(luaState, 3);
            baselogic.loadLayout(strName, strFile, strIndex);
        }
        else {
            baselogic.loadLayout(strName, strFile, strName);
        }
        return 0;
    }

    /// <summary>
    /// Forwards the path, layout, x, y, depth and parent to baselogic.createWindow and returns the
    /// string it gives back to Lua.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int createWindow(IntPtr luaState) {
        string strName = LuaDLL.lua_tostring(luaState, 1);
        string layout = LuaDLL.lua_tostring(luaState, 2);
        float posx = (float)LuaDLL.lua_tonumber(luaState, 3);
        float posy = (float)LuaDLL.lua_tonumber(luaState, 4);
        int depth = (int)LuaDLL.lua_tonumber(luaState, 5);
        string par = LuaDLL.lua_tostring(luaState, 6);
        layout = baselogic.createWindow(strName, layout, posx, posy, depth, par);
        LuaDLL.lua_pushstring(luaState, layout);
        return 1;
    }
    /// <summary>
    /// Reads 17 positional arguments and checks only that the name is non-empty. They are passed in
    /// a different order than read: the parent goes first, and grid comes before scale.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int createMultiItemNode(IntPtr luaState) {
        string name = LuaDLL.lua_tostring(luaState, 1);
        float x = (float)LuaDLL.lua_tonumber(luaState, 2);
        float y = (float)LuaDLL.lua_tonumber(luaState, 3);
        int depth = (int)LuaDLL.lua_tonumber(luaState, 4);
        string par = LuaDLL.lua_tostring(luaState, 5);
        float originalX = (float)LuaDLL.lua_tonumber(luaState, 6);
        float originalY = (float)LuaDLL.lua_tonumber(luaState, 7);
        int xNum = (int)LuaDLL.lua_tonumber(luaState, 8);
        int yNum = (int)LuaDLL.lua_tonumber(luaState, 9);
        int number = (int)LuaDLL.lua_tonumber(luaState, 10);
        string item = LuaDLL.lua_tostring(luaState, 11);
        string withMethod = LuaDLL.lua_tostring(luaState, 12);
        int scale = (int)LuaDLL.lua_tonumber(luaState, 13);
        bool grid = LuaDLL.lua_toboolean(luaState, 14);
        string showMethod = LuaDLL.lua_tostring(luaState, 15);
        string click = LuaDLL.lua_tostring(luaState, 16);
        string relate = LuaDLL.lua_tostring(luaState, 17);

        if (string.IsNullOrEmpty(name)) {
            MonoBehaviour.print("参数2不能为空");
            return 0;
        }
        baselogic.loadMultiItemNode(par, name, x, y, depth, originalX, originalY, xNum, yNum, number, item, withMethod, grid, scale, showMethod, click, relate);
        return 0;
    }
    /// <summary>
    /// Same pattern with eleven arguments. Here the two original positions are read as strings, not
    /// numbers, and passed on as such.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int createOneItemNode(IntPtr luaState) {
        string name = LuaDLL.lua_tostring(luaState, 1);
        float x = (float)LuaDLL.lua_tonumber(luaState, 2);
        float y = (float)LuaDLL.lua_tonumber(luaState, 3);
        int depth = (int)LuaDLL.lua_tonumber(luaState, 4);
        string par = LuaDLL.lua_tostring(luaState, 5);
        string originalX = LuaDLL.lua_tostring(luaState, 6);
        string originalY = LuaDLL.lua_tostring(luaState, 7);
        int scale = (int)LuaDLL.lua_tonumber(luaState, 8);
        string item = LuaDLL.lua_tostring(luaState, 9);
        string withMethod = LuaDLL.lua_tostring(luaState, 10);
        string showMethod = LuaDLL.lua_tostring(luaState, 11);

        if (string.IsNullOrEmpty(name)) {
            MonoBehaviour.print("参数2不能为空");
            return 0;
        }
        baselogic.loadOneItemNode(par, name, x, y, depth, originalX, originalY, scale, item, withMethod, showMethod);
        return 0;
    }
    /// <summary>
    /// Moves the window to the scene root. Its cache entries are removed while the old path still
    /// applies and rebuilt after reparenting, so later lookups use the new hierarchy. Swapping
    /// these steps would leave stale keys behind.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int cleanParent(IntPtr luaState) {
        string strName = LuaDLL.lua_tostring(luaState, 1);
        GameObject wnd = getWindowObject(strName);
        if (wnd == null) {
            MonoBehaviour.print("窗口对象 - " + strName + "没有找到");
            return 0;
        }
        baselogic.removeUICache(wnd);
        wnd.transform.parent = null;
        baselogic.buildUICache(wnd);
        return 1;
    }

    /// <summary>
    /// No cache check is made here. The name goes straight to baselogic.destroyWindow.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int destroyWindow(IntPtr luaState) {
        string strName = LuaDLL.lua_tostring(luaState, 1);
        baselogic.destroyWindow(strName);
        return 0;
    }
    /// <summary>
    /// Reads the depth of the window's own UIWidget. setWindowDepth writes it. Both do nothing when
    /// there is no widget, and the getter then pushes nothing.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int getWindowDepth(IntPtr luaState) {
        string strName = LuaDLL.lua_tostring(luaState, 1);
        GameObject wnd = getWindowObject(strName);
        if (wnd == null) {
            MonoBehaviour.print("窗口对象 - " + strName + "没有找到");
            return 0;
        }
        UIWidget widget = wnd.GetComponent<UIWidget>();
        if(widget == null) 
        {
            return 0;
        }
        LuaDLL.lua_pushnumber(luaState, widget.depth);
        return 1;
    }
    [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int setWindowDepth(IntPtr luaState) {
        string strName = LuaDLL.lua_tostring(luaState, 1);
        int depth = (int)LuaDLL.lua_tonumber(luaState, 2);
        GameObject wnd = getWindowObject(strName);
        if (wnd == null) {
            MonoBehaviour.print("窗口对象 - " + strName + "没有找到");
            return 0;
        }
        UIWidget widget = wnd.GetComponent<UIWidget>();
        if (widget == null) return 0;
        widget.depth = depth;
        return 0;
    }

    /// <summary>
    /// Panel depth counterpart of the widget depth pair, using the window's UIPanel. Both do
    /// nothing when the window has no panel.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int getPanelDepth(IntPtr luaState) {
        string strName = LuaDLL.lua_tostring(luaState, 1);
        GameObject wnd = getWindowObject(strName);
        if (wnd == null) {
            MonoBehaviour.print("窗口对象 - " + strName + "没有找到");
            return 0;
        }
        UIPanel panel = wnd.GetComponent<UIPanel>();
        if (panel == null) return 0;
        LuaDLL.lua_pushnumber(luaState, panel.depth);
        return 1;
    }
    [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int setPanelDepth(IntPtr luaState) {
        string strName = LuaDLL.lua_tostring(luaState, 1);
        int depth = (int)LuaDLL.lua_tonumber(luaState, 2);
        GameObject wnd = getWindowObject(strName);
        if (wnd == null) {
            MonoBehaviour.print("窗口对象 - " + strName + "没有找到");
            return 0;
        }
        UIPanel panel = wnd.GetComponent<UIPanel>();
        if (panel == null) return 0;
        panel.depth = depth;
        return 0;
    }
    /// <summary>
    /// Makes sure the window has a uievent component, then sets its pushAnimation flag from the
    /// boolean argument.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int enablePushAnim(IntPtr luaState) {
        string strName = LuaDLL.lua_tostring(luaState, 1);
        bool bPush = LuaDLL.lua_toboolean(luaState, 2);
        GameObject wnd = getWindowObject(strName);
        if (wnd == null) {
            MonoBehaviour.print("窗口对象 - " + strName + "没有找到");
            return 0; 
        }
        if(wnd.GetComponent<uievent>() == null) {
            wnd.AddComponent<uievent>();
        }
        uievent evt = wnd.GetComponent<uievent>();
        evt.pushAnimation = bPush;
        return 0; 
    }

    /// <summary>
    /// Registers every callback under the Lua table "Window" on luahelper.luaModule.L, using the
    /// method names as Lua names. That Lua state must exist before this runs, and a new callback is
    /// callable from Lua only once it is added to this list.
    /// </summary>
    public static void registerFunc() {
        List<LuaMethod> funcList = new List<LuaMethod>();
        funcList.Add(new LuaMethod("test", new LuaInterface.LuaCSFunction(test)));

        funcList.Add(new LuaMethod("getUISize", new LuaInterface.LuaCSFunction(getUISize)));
        funcList.Add(new LuaMethod("isExist", new LuaInterface.LuaCSFunction(isExist)));
        funcList.Add(new LuaMethod("setWindowEvent", new LuaInterface.LuaCSFunction(setWindowEvent)));
        funcList.Add(new LuaMethod("setWindowStyle", new LuaInterface.LuaCSFunction(setWindowStyle)));
        funcList.Add(new LuaMethod("getRotate", new LuaInterface.LuaCSFunction(getRotate)));
        funcList.Add(new LuaMethod("setVisible", new LuaInterface.LuaCSFunction(setVisible)));
        funcList.Add(new LuaMethod("setVisibleEx", new LuaInterface.LuaCSFunction(setVisibleEx)));
        funcList.Add(new LuaMethod("setPosition", new LuaInterface.LuaCSFunction(setPosition)));
        funcList.Add(new LuaMethod("getPosition", new LuaInterface.LuaCSFunction(getPosition)));
        funcList.Add(new LuaMethod("setBoxColSize", new LuaInterface.LuaCSFunction(setBoxColSize)));
        funcList.Add(new LuaMethod("setBoxColVisible", new LuaInterface.LuaCSFunction(setBoxColVisible)));
        funcList.Add(new LuaMethod("setBoxColCenter", new LuaInterface.LuaCSFunction(setBoxColCenter)));

        funcList.Add(new LuaMethod("setUserData", new LuaInterface.LuaCSFunction(setUserData)));
        funcList.Add(new LuaMethod("cleanParent", new LuaInterface.LuaCSFunction(cleanParent)));
        funcList.Add(new LuaMethod("getUserData", new LuaInterface.LuaCSFunction(getUserData)));
        funcList.Add(new LuaMethod("isVisible", new LuaInterface.LuaCSFunction(isVisible)));
        funcList.Add(new LuaMethod("runAction", new LuaInterface.LuaCSFunction(runAction)));
        funcList.Add(new LuaMethod("stopAction", new LuaInterface.LuaCSFunction(stopAction)));

        funcList.Add(new LuaMethod("getWindowDepth", new LuaInterface.LuaCSFunction(getWindowDepth)));
        funcList.Add(new LuaMethod("setWindowDepth", new LuaInterface.LuaCSFunction(setWindowDepth)));
        funcList.Add(new LuaMethod("setPanelDepth", new LuaInterface.LuaCSFunction(setPanelDepth)));
        funcList.Add(new LuaMethod("getPanelDepth", new LuaInterface.LuaCSFunction(getPanelDepth)));
        funcList.Add(new LuaMethod("enablePushAnim", new LuaInterface.LuaCSFunction(enablePushAnim)));

        funcList.Add(new LuaMethod("setWinShowAll", new LuaInterface.LuaCSFunction(setWinShowAll)));

        funcList.Add(new LuaMethod("loadLayout", new LuaInterface.LuaCSFunction(loadLayout)));
        funcList.Add(new LuaMethod("createWindow", new LuaInterface.LuaCSFunction(createWindow)));
        funcList.Add(new LuaMethod("createMultiItemNode", new LuaInterface.LuaCSFunction(createMultiItemNode)));
        funcList.Add(new LuaMethod("createOneItemNode", new LuaInterface.LuaCSFunction(createOneItemNode)));
        funcList.Add(new LuaMethod("destroyWindow", new LuaInterface.LuaCSFunction(destroyWindow)));
        funcList.Add(new LuaMethod("keepMoveView", new LuaInterface.LuaCSFunction(keepMoveView)));
        funcList.Add(new LuaMethod("setMostFront", new LuaInterface.LuaCSFunction(setMostFront)));
        funcList.Add(new LuaMethod("setViewInRightPosition", new LuaInterface.LuaCSFunction(setViewInRightPosition)));
        funcList.Add(new LuaMethod("destroyChildren", new LuaInterface.LuaCSFunction(destroyChildren)));

        LuaScriptMgr.RegisterLib(luahelper.luaModule.L, "Window", funcList.ToArray());
    }
}
