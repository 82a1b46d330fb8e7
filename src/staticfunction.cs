/*
 * Exposes NGUI label operations to Lua scripts as a library named "Static". Each callback reads a
 * window name from Lua stack slot 1 and resolves it through windowfunction.getWindowObject to a
 * GameObject. It then fetches that object's UILabel and reads or writes label properties using the
 * remaining stack slots. A callback's return value is the count of values it pushed back to Lua;
 * if a lookup fails, it prints a message and returns 0, so the script receives nothing.
 * registerFunc must run after the Lua state in luahelper.luaModule.L exists and before any script
 * calls a Static function.
 */
using System;
using System.Collections.Generic;

using LuaInterface;

using DG.Tweening;

using UnityEngine;

public class staticfunction
{
    public staticfunction()
    {

    }

    #region static
    /// <summary>
    /// Arguments are the window name, the text and an optional pixel-perfect flag. A nil or
    /// non-string text makes lua_tostring return null, which clears the label instead of throwing.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static private int setText(IntPtr luaState)
    {
        string _windowName = LuaDLL.lua_tostring(luaState, 1);
        string _text = LuaDLL.lua_tostring(luaState, 2);

        GameObject _window = windowfunction.getWindowObject(_windowName);

        if (_window == null)
        {
            MonoBehaviour.print("窗口对象 - " + _windowName + "没有找到");
            return 0;
        }

        UILabel _label = _window.GetComponent<UILabel>();
        if (_label == null)
        {
            MonoBehaviour.print("窗口对象 - " + _windowName + "类型不是edit");
            return 0;
        }

        if (_text != null)
        {
            // The two-character sequence "/n" becomes a real line break, so "a/nb" shows "a" and
            // "b" on separate lines.
            _label.text = _text.Replace("/n", "\n");
        }
        else
        {
            _label.text = string.Empty;
        }

        // The flag is honoured only when exactly three arguments are passed; with a fourth
        // argument present, MakePixelPerfect is skipped.
        if (LuaDLL.lua_gettop(luaState) == 3)
        {
            bool _pixelPerfect = LuaDLL.lua_toboolean(luaState, 3);
            if (_pixelPerfect)
            {
                _label.MakePixelPerfect();
            }
        }

        return 0;
    }

    /// <summary>
    /// Pushes one value, the label text; on a failed lookup nothing is pushed, so the Lua call
    /// yields nil.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static private int getText(IntPtr luaState)
    {
        string _windowName = LuaDLL.lua_tostring(luaState, 1);

        GameObject _window = windowfunction.getWindowObject(_windowName);

        if (_window == null)
        {
            MonoBehaviour.print("窗口对象 - " + _windowName + "没有找到");
            return 0;
        }

        UILabel _label = _window.GetComponent<UILabel>();
        if (_label == null)
        {
            MonoBehaviour.print("窗口对象 - " + _windowName + "类型不是static");
            return 0;
        }
        LuaDLL.lua_pushstring(luaState, _label.text);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static private int setFontSize(IntPtr luaState)
    {
        string _windowName = LuaDLL.lua_tostring(luaState, 1);
        // lua_tonumber returns a double and the cast truncates, so a size of 18.7 becomes 18.
        int _size = (int)LuaDLL.lua_tonumber(luaState, 2);

        GameObject _window = windowfunction.getWindowObject(_windowName);

        if (_window == null)
        {
            MonoBehaviour.print("窗口对象 - " + _windowName + "没有找到");
            return 0;
        }

        UILabel _label = _window.GetComponent<UILabel>();
        if (_label == null)
        {
            MonoBehaviour.print("窗口对象 - " + _windowName + "类型不是edit");
            return 0;
        }

        _label.fontSize = _size;

        return 0;
    }

    /// <summary>
    /// Arguments 2 to 4 are red, green and blue in Unity's 0 to 1 range. The three-component Color
    /// constructor sets alpha to 1, so any existing transparency on the label is lost.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static private int setColour(IntPtr luaState)
    {
        string _windowName = LuaDLL.lua_tostring(luaState, 1);
        float _red = (float)LuaDLL.lua_tonumber(luaState, 2);
        float _green = (float)LuaDLL.lua_tonumber(luaState, 3);
        float _blue = (float)LuaDLL.lua_tonumber(luaState, 4);

        GameObject _window = windowfunction.getWindowObject(_windowName);

        if (_window == null)
        {
            MonoBehaviour.print("窗口对象 - " + _windowName + "没有找到");
            return 0;
        }

        UILabel _label = _window.GetComponent<UILabel>();
        if (_label == null)
        {
            MonoBehaviour.print("窗口对象 - " + _windowName + "类型不是edit");
            return 0;
        }

        _label.color = new Color(_red, _green, _blue);

        return 0;
    }


    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static private int setColorWithChidren(IntPtr luaState)
    {
        string _windowName = LuaDLL.lua_tostring(luaState, 1);
        float _red = (float)LuaDLL.lua_tonumber(luaState, 2);
        float _green = (float)LuaDLL.lua_tonumber(luaState, 3);
        float _blue = (float)LuaDLL.lua_tonumber(luaState, 4);

        GameObject _window = windowfunction.getWindowObject(_windowName);

        if (_window == null)
        {
            MonoBehaviour.print("窗口对象 - " + _windowName + "没有找到");
            return 0;
        }

        // Collects labels on the window object and its active descendants; inactive children are
        // skipped. When no labels are found, the loop runs zero times and nothing changes.
        UILabel[] _labels = _window.GetComponentsInChildren<UILabel>();
        if (_labels == null)
        {
            MonoBehaviour.print("窗口对象 - " + _windowName + "类型不是edit");
            return 0;
        }

        for (int _i = 0; _i < _labels.Length; _i++)
        {
            // Every label gets the same colour, with alpha 1 as in setColour.
            _labels[_i].color = new Color(_red, _green, _blue);
        }

        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static private int setAlign(IntPtr luaState)
    {
        string _windowName = LuaDLL.lua_tostring(luaState, 1);
        // The number is truncated, cast to uint and then to NGUIText.Alignment. Scripts therefore
        // pass the enum's underlying integer, and its meaning follows the enum's declaration
        // order.
        uint _align = (uint)LuaDLL.lua_tonumber(luaState, 2);

        GameObject _window = windowfunction.getWindowObject(_windowName);

        if (_window == null)
        {
            MonoBehaviour.print("窗口对象 - " + _windowName + "没有找到");
            return 0;
        }

        UILabel _label = _window.GetComponent<UILabel>();
        if (_label == null)
        {
            MonoBehaviour.print("窗口对象 - " + _windowName + "类型不是edit");
            return 0;
        }

        _label.alignment = (NGUIText.Alignment)_align;

        return 0;
    }


    /// <summary>
    /// Arguments 2 and 3 are width and height, each truncated to int before being applied.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static private int setStaticSize(IntPtr luaState)
    {
        string _windowName = LuaDLL.lua_tostring(luaState, 1);
        int _width = (int)LuaDLL.lua_tonumber(luaState, 2);
        int _height = (int)LuaDLL.lua_tonumber(luaState, 3);

        GameObject _window = windowfunction.getWindowObject(_windowName);

        if (_window == null)
        {
            MonoBehaviour.print("窗口对象 - " + _windowName + "没有找到");
            return 0;
        }

        UILabel _label = _window.GetComponent<UILabel>();
        if (_label == null)
        {
            MonoBehaviour.print("窗口对象 - " + _windowName + "类型不是edit");
            return 0;
        }

        // 设置显示范围
        _label.SetDimensions(_width, _height);

        return 0;
    }

    /// <summary>
    /// Returns the widget's assigned dimensions rather than the space the text actually uses;
    /// getPrintedSize reports the latter.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static private int getStaticSize(IntPtr luaState)
    {
        string _windowName = LuaDLL.lua_tostring(luaState, 1);

        GameObject _window = windowfunction.getWindowObject(_windowName);

        if (_window == null)
        {
            MonoBehaviour.print("窗口对象 - " + _windowName + "没有找到");
            return 0;
        }

        UILabel _label = _window.GetComponent<UILabel>();
        if (_label == null)
        {
            MonoBehaviour.print("窗口对象 - " + _windowName + "类型不是static");
            return 0;
        }

        // Width is pushed before height, so a script reads them as "local w, h =
        // Static.getStaticSize(name)".
        LuaDLL.lua_pushnumber(luaState, _label.width);
        LuaDLL.lua_pushnumber(luaState, _label.height);

        return 2;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static private int getPrintedSize(IntPtr luaState)
    {
        string _windowName = LuaDLL.lua_tostring(luaState, 1);

        GameObject _window = windowfunction.getWindowObject(_windowName);

        if (_window == null)
        {
            MonoBehaviour.print("窗口对象 - " + _windowName + "没有找到");
            return 0;
        }

        UILabel _label = _window.GetComponent<UILabel>();
        if (_label == null)
        {
            MonoBehaviour.print("窗口对象 - " + _windowName + "类型不是static");
            return 0;
        }
        // printedSize is the area the rendered text occupies. The x and y values come back in that
        // order.
        LuaDLL.lua_pushnumber(luaState, _label.printedSize.x);
        LuaDLL.lua_pushnumber(luaState, _label.printedSize.y);

        return 2;
    }

    /// <summary>
    /// Font names are matched against two fixed strings, and the fonts are shared objects held in
    /// static fields on baselogic.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static private int setStaticFont(IntPtr luaState)
    {
        string _windowName = LuaDLL.lua_tostring(luaState, 1);
        string _fontName = LuaDLL.lua_tostring(luaState, 2);

        GameObject _window = windowfunction.getWindowObject(_windowName);

        if (_window == null)
        {
            MonoBehaviour.print("窗口对象 - " + _windowName + "没有找到");
            return 0;
        }

        UILabel _label = _window.GetComponent<UILabel>();
        if (_label == null)
        {
            MonoBehaviour.print("窗口对象 - " + _windowName + "类型不是static");
            return 0;
        }

        // Any name other than the two recognised ones leaves the current font unchanged and logs
        // nothing.
        if (_fontName == "zlFnt")
        {
            _label.bitmapFont = baselogic.mZLFont;
        }

        else if (_fontName == "zl2Fnt")
        {
            _label.bitmapFont = baselogic.mZL2Font;
        }

        return 0;
    }


    /// <summary>
    /// Builds the name-to-callback table. Each Lua-side name matches its C# method name, so a
    /// script calls, for example, Static.setText(name, text).
    /// </summary>
    public static void registerFunc()
    {
        List<LuaMethod> _lib = new List<LuaMethod>();
        _lib.Add(new LuaMethod("setText", new LuaCSFunction(setText)));
        _lib.Add(new LuaMethod("setFontSize", new LuaCSFunction(setFontSize)));
        _lib.Add(new LuaMethod("setColour", new LuaCSFunction(setColour)));
        _lib.Add(new LuaMethod("setColorWithChidren", new LuaCSFunction(setColorWithChidren)));
        _lib.Add(new LuaMethod("setAlign", new LuaCSFunction(setAlign)));
        _lib.Add(new LuaMethod("setStaticSize", new LuaCSFunction(setStaticSize)));
        _lib.Add(new LuaMethod("getText", new LuaCSFunction(getText)));
        _lib.Add(new LuaMethod("getStaticSize", new LuaCSFunction(getStaticSize)));
        _lib.Add(new LuaMethod("getPrintedSize", new LuaCSFunction(getPrintedSize)));
        _lib.Add(new LuaMethod("setStaticFont", new LuaCSFunction(setStaticFont)));

        // Registers the table on the shared state in luahelper.luaModule.L, so this call needs
        // that state to be initialized first.
        LuaScriptMgr.RegisterLib(luahelper.luaModule.L, "Static", _lib.ToArray());
    }
    #endregion
}
