/*
 * Bridges C# and one shared Lua state. It runs script chunks from asset bundles once each, calls
 * global Lua functions with C# arguments and returns their first result. It also converts Lua
 * values to and from a tagged ByteArray format, in which every value is a type-tag byte followed
 * by its payload. A table is encoded as SVT_Table, then key/value pairs tagged the same way,
 * closed by SVT_Table_End. The stream overload of luaPushData and luaPushTable encode stack
 * values, luaPopData and luaPopTable decode them, and callScript uses the decoders to turn a
 * stream into extra call arguments.
 */
using System;
using System.Collections.Generic;
using LuaInterface;
using UnityEngine;
using ProtocolBuffer;

public class luahelper
{
    /// <summary>
    /// Numbers this large or larger (either sign) are written as doubles; smaller ones are narrowed
    /// to float, which holds every whole number below it exactly but fractions only to about seven
    /// significant digits.
    /// </summary>
    static public int DOUBLE_LIMIT = 16777216;
    /// <summary>
    /// The Lua state used by loadScript and callScript through luaModule.L; the methods taking an
    /// IntPtr act on whatever state they are given.
    /// </summary>
    static public LuaState luaModule = new LuaState();
    /// <summary>
    /// Names of script files already run by loadScript; only the key matters.
    /// </summary>
    static public Dictionary<string, bool> sLuaCache = new Dictionary<string, bool>();

    /// <summary>
    /// Writes the table at stack position index as tagged pairs followed by SVT_Table_End, without
    /// the leading SVT_Table tag, which the caller writes. index must be positive, because the nil
    /// key and each pair pushed during traversal shift negative positions. Pairs follow lua_next
    /// order, which Lua does not define, so two encodings of one table can differ in order.
    /// </summary>
    static public void luaPushTable(IntPtr lua, ByteArray stream, int index)
    {
        // lua_next starts from a nil key and at each step replaces the key with the next one and
        // pushes its value, so the key sits at -2 and the value at -1.
        LuaDLL.lua_pushnil(lua);
        while (LuaDLL.lua_next(lua, index) != 0)
        {
            LuaTypes valueType = LuaDLL.lua_type(lua, -1);
            LuaTypes keyType = LuaDLL.lua_type(lua, -2);
            // A pair is written only when its value is a number, boolean, string or table; a pair
            // whose value is a function or userdata is left out together with its key.
            if (valueType == LuaTypes.LUA_TNUMBER)
            {
                if (keyType == LuaTypes.LUA_TNUMBER)
                {
                    double fieldIndex = LuaDLL.lua_tonumber(lua, -2);
                    if (Math.Abs(fieldIndex) >= DOUBLE_LIMIT)
                    {
                        stream.PushValue((byte)StreamValueType.SVT_Double);
                        stream.PushValue(fieldIndex);
                    }
                    else
                    {
                        stream.PushValue((byte)StreamValueType.SVT_Float);
                        stream.PushValue((float)fieldIndex);
                    }
                }
                else if (keyType == LuaTypes.LUA_TSTRING)
                {
                    stream.PushValue((byte)StreamValueType.SVT_String);
                    stream.PushValue(LuaDLL.lua_tostring(lua, -2));
                }

                // The value is tagged the same way as a number key: 0.1 is narrowed to float,
                // while 1e9 keeps its double.
                double v = LuaDLL.lua_tonumber(lua, -1);
                if (Math.Abs(v) >= DOUBLE_LIMIT)
                {
                    stream.PushValue((byte)StreamValueType.SVT_Double);
                    stream.PushValue(v);
                }
                else
                {
                    stream.PushValue((byte)StreamValueType.SVT_Float);
                    stream.PushValue((float)v);
                }
            }
            else if (valueType == LuaTypes.LUA_TBOOLEAN)
            {
                if (keyType == LuaTypes.LUA_TNUMBER)
                {
                    double fieldIndex = LuaDLL.lua_tonumber(lua, -2);
                    if (Math.Abs(fieldIndex) >= DOUBLE_LIMIT)
                    {
                        stream.PushValue((byte)StreamValueType.SVT_Double);
                        stream.PushValue(fieldIndex);
                    }
                    else
                    {
                        stream.PushValue((byte)StreamValueType.SVT_Float);
                        stream.PushValue((float)fieldIndex);
                    }
                }
                else if (keyType == LuaTypes.LUA_TSTRING)
                {
                    stream.PushValue((byte)StreamValueType.SVT_String);
                    stream.PushValue(LuaDLL.lua_tostring(lua, -2));
                }
                stream.PushValue((byte)StreamValueType.SVT_Boolean);
                stream.PushValue(LuaDLL.lua_toboolean(lua, -1));
            }
            else if (valueType == LuaTypes.LUA_TSTRING)
            {
                if (keyType == LuaTypes.LUA_TNUMBER)
                {
                    double fieldIndex = LuaDLL.lua_tonumber(lua, -2);
                    if (Math.Abs(fieldIndex) >= DOUBLE_LIMIT)
                    {
                        stream.PushValue((byte)StreamValueType.SVT_Double);
                        stream.PushValue(fieldIndex);
                    }
                    else
                    {
                        stream.PushValue((byte)StreamValueType.SVT_Float);
                        stream.PushValue((float)fieldIndex);
                    }
                }
                else if (keyType == LuaTypes.LUA_TSTRING)
                {
                    stream.PushValue((byte)StreamValueType.SVT_String);
                    stream.PushValue(LuaDLL.lua_tostring(lua, -2));
                }
                stream.PushValue((byte)StreamValueType.SVT_String);
                stream.PushValue(LuaDLL.lua_tostring(lua, -1));
            }
            else if (valueType == LuaTypes.LUA_TTABLE)
            {
                if (keyType == LuaTypes.LUA_TNUMBER)
                {
                    double fieldIndex = LuaDLL.lua_tonumber(lua, -2);
                    if (Math.Abs(fieldIndex) >= DOUBLE_LIMIT)
                    {
                        stream.PushValue((byte)StreamValueType.SVT_Double);
                        stream.PushValue(fieldIndex);
                    }
                    else
                    {
                        stream.PushValue((byte)StreamValueType.SVT_Float);
                        stream.PushValue((float)fieldIndex);
                    }
                }
                else if (keyType == LuaTypes.LUA_TSTRING)
                {
                    stream.PushValue((byte)StreamValueType.SVT_String);
                    stream.PushValue(LuaDLL.lua_tostring(lua, -2));
                }
                stream.PushValue((byte)StreamValueType.SVT_Table);
                // The nested table is the value lua_next just pushed, so lua_gettop gives its
                // positive position. The recursive call writes its pairs and its own SVT_Table_End
                // and leaves the stack as it found it.
                luaPushTable(lua, stream, LuaDLL.lua_gettop(lua));
            }
            // Pops only the value and keeps the key for the next lua_next call; popping the key
            // too would break the traversal.
            LuaDLL.lua_pop(lua, 1);
        }
        stream.PushValue((byte)StreamValueType.SVT_Table_End);
    }

    /// <summary>
    /// Writes the value at stack position fieldIndex as one tagged entry; this is the inverse of
    /// luaPopData. A nil throws LuaScriptException with a message naming the position, and a
    /// function or userdata writes nothing. For a table, fieldIndex must be positive, for the
    /// reason given at luaPushTable.
    /// </summary>
    static public void luaPushData(IntPtr lua, ByteArray stream, int fieldIndex)
    {
        if (true == LuaDLL.lua_isnil(lua, fieldIndex))
        {
            string error = "参数[" + fieldIndex + "]是一个nil值";
            throw new LuaScriptException(error, string.Empty);
        }

        LuaTypes type = LuaDLL.lua_type(lua, fieldIndex);
        if (type == LuaTypes.LUA_TNUMBER)
        {
            double v = LuaDLL.lua_tonumber(lua, fieldIndex);
            // For example, 12.5 goes out as SVT_Float 12.5f, while -20000000 goes out as
            // SVT_Double.
            if (Math.Abs(v) >= DOUBLE_LIMIT)
            {
                stream.PushValue((byte)StreamValueType.SVT_Double);
                stream.PushValue(v);
            }
            else
            {
                stream.PushValue((byte)StreamValueType.SVT_Float);
                stream.PushValue((float)v);
            }
        }
        else if (type == LuaTypes.LUA_TBOOLEAN)
        {
            stream.PushValue((byte)StreamValueType.SVT_Boolean);
            stream.PushValue(LuaDLL.lua_toboolean(lua, fieldIndex));
        }
        else if (type == LuaTypes.LUA_TSTRING)
        {
            stream.PushValue((byte)StreamValueType.SVT_String);
            stream.PushValue(LuaDLL.lua_tostring(lua, fieldIndex));
        }
        else if (type == LuaTypes.LUA_TTABLE)
        {
            stream.PushValue((byte)StreamValueType.SVT_Table);
            luaPushTable(lua, stream, fieldIndex);
        }
    }

    /// <summary>
    /// Pushes a new empty table. Fill it with luaPushField, then call luaEndTable, which pops it
    /// and stores it as a global, replacing any global of that name.
    /// </summary>
    static public void luaBeginTable(IntPtr lua)
    {
        LuaDLL.lua_newtable(lua);
    }

    static public void luaEndTable(IntPtr lua, string tableName)
    {
        LuaDLL.lua_setglobal(lua, tableName);
    }

    /// <summary>
    /// Pushes one C# value onto the Lua stack, choosing the conversion from the runtime type name.
    /// Types not listed, such as Int16, Char or any enum, reach the error branch. A null value
    /// throws NullReferenceException at GetType before anything is pushed.
    /// </summary>
    static public void luaPushData(IntPtr lua, object value)
    {
        string typeName = value.GetType().Name;
        if (typeName == "Byte")
        {
            LuaDLL.lua_pushnumber(lua, Convert.ToByte(value));
        }
        else if (typeName == "Boolean")
        {
            LuaDLL.lua_pushboolean(lua, Convert.ToBoolean(value));
        }
        else if (typeName == "Single")
        {
            LuaDLL.lua_pushnumber(lua, Convert.ToDouble(value));
        }
        else if (typeName == "Double")
        {
            LuaDLL.lua_pushnumber(lua, Convert.ToDouble(value));
        }
        else if (typeName == "Int32")
        {
            LuaDLL.lua_pushnumber(lua, Convert.ToInt32(value));
        }
        else if (typeName == "UInt32")
        {
            LuaDLL.lua_pushnumber(lua, Convert.ToDouble(value));
        }
        else if (typeName == "Int64")
        {
            // Int64 and UInt64 become Lua numbers, so magnitudes above 2^53 are rounded.
            LuaDLL.lua_pushnumber(lua, Convert.ToInt64(value));
        }
        else if (typeName == "UInt64")
        {
            LuaDLL.lua_pushnumber(lua, Convert.ToUInt64(value));
        }
        else if (typeName == "String")
        {
            LuaDLL.lua_pushstring(lua, Convert.ToString(value));
        }
        else
        {
            // Raises a Lua error whose message names the unsupported type.
            LuaDLL.luaL_error(lua, "不支持的数据类型 - " + typeName);
        }
    }

    /// <summary>
    /// Sets t[index] = value on the table at the top of the stack. The key and value are pushed
    /// above it, and lua_settable at -3 assigns them and pops both, leaving the table on top again
    /// for the next field.
    /// </summary>
    static public void luaPushField(IntPtr lua, double index, object value)
    {
        LuaDLL.lua_pushnumber(lua, index);
        luaPushData(lua, value);
        LuaDLL.lua_settable(lua, -3);
    }

    static public void luaPushField(IntPtr lua, string fieldName, object value)
    {
        LuaDLL.lua_pushstring(lua, fieldName);
        luaPushData(lua, value);
        LuaDLL.lua_settable(lua, -3);
    }

    /// <summary>
    /// Reads pairs up to SVT_Table_End and builds them into a new table left on top of the stack.
    /// The caller must already have consumed the SVT_Table tag. Each key is read by its tag into
    /// one of three locals, then the value by its own tag, and the pair is stored with
    /// luaPushField.
    /// </summary>
    static public void luaPopTable(IntPtr lua, ByteArray stream)
    {
        // Reserves slots for the table, a key and a value; a nested table reserves its own.
        if (!LuaDLL.lua_checkstack(lua, 3))
        {
            throw new LuaException("Lua stack overflow");
        }
        luaBeginTable(lua);
        byte keyType = (byte)StreamValueType.SVT_None;
        stream.PopValue(ref keyType);
        while (keyType != (byte)StreamValueType.SVT_Table_End)
        {
            string stringKey = string.Empty;
            double doubleKey = 0;
            float floatKey = 0;
            if (keyType == (byte)StreamValueType.SVT_Double)
            {
                stream.PopValue(ref doubleKey);
            }
            else if (keyType == (byte)StreamValueType.SVT_Float)
            {
                stream.PopValue(ref floatKey);
            }
            else if (keyType == (byte)StreamValueType.SVT_String)
            {
                stream.PopValue(ref stringKey);
            }

            byte valueType = (byte)StreamValueType.SVT_None;
            stream.PopValue(ref valueType);
            if (valueType == (byte)StreamValueType.SVT_Double)
            {
                double value = 0;
                stream.PopValue(ref value);
                if (keyType == (byte)StreamValueType.SVT_String)
                {
                    luaPushField(lua, stringKey, value);
                }
                else if (keyType == (byte)StreamValueType.SVT_Double)
                {
                    luaPushField(lua, doubleKey, value);
                }
                else if (keyType == (byte)StreamValueType.SVT_Float)
                {
                    // A float key is widened back to double, so key 3f written by luaPushTable
                    // comes back as the Lua number 3.
                    luaPushField(lua, floatKey, value);
                }
            }
            else if (valueType == (byte)StreamValueType.SVT_Float)
            {
                // A float value is boxed as Single and luaPushData widens it to double, so it
                // arrives in Lua with float precision only.
                float value = 0;
                stream.PopValue(ref value);
                if (keyType == (byte)StreamValueType.SVT_String)
                {
                    luaPushField(lua, stringKey, value);
                }
                else if (keyType == (byte)StreamValueType.SVT_Double)
                {
                    luaPushField(lua, doubleKey, value);
                }
                else if (keyType == (byte)StreamValueType.SVT_Float)
                {
                    luaPushField(lua, floatKey, value);
                }
            }
            else if (valueType == (byte)StreamValueType.SVT_Boolean)
            {
                bool value = false;
                stream.PopValue(ref value);
                if (keyType == (byte)StreamValueType.SVT_String)
                {
                    luaPushField(lua, stringKey, value);
                }
                else if (keyType == (byte)StreamValueType.SVT_Double)
                {
                    luaPushField(lua, doubleKey, value);
                }
                else if (keyType == (byte)StreamValueType.SVT_Float)
                {
                    luaPushField(lua, floatKey, value);
                }
            }
            else if (valueType == (byte)StreamValueType.SVT_String)
            {
                string value = string.Empty;
                stream.PopValue(ref value);
                if (keyType == (byte)StreamValueType.SVT_String)
                {
                    luaPushField(lua, stringKey, value);
                }
                else if (keyType == (byte)StreamValueType.SVT_Double)
                {
                    luaPushField(lua, doubleKey, value);
                }
                else if (keyType == (byte)StreamValueType.SVT_Float)
                {
                    luaPushField(lua, floatKey, value);
                }
            }
            else if (valueType == (byte)StreamValueType.SVT_Table)
            {
                // A nested table cannot go through luaPushField. The key is pushed first, the
                // recursive call leaves the built table above it, and lua_settable at -3 stores it
                // in the outer table and pops both.
                if (keyType == (byte)StreamValueType.SVT_String)
                {
                    LuaDLL.lua_pushstring(lua, stringKey);
                }
                else if (keyType == (byte)StreamValueType.SVT_Double)
                {
                    LuaDLL.lua_pushnumber(lua, doubleKey);
                }
                else if (keyType == (byte)StreamValueType.SVT_Float)
                {
                    LuaDLL.lua_pushnumber(lua, floatKey);
                }
                luaPopTable(lua, stream);
                LuaDLL.lua_settable(lua, -3);
            }
            // The loop ends when this tag is SVT_Table_End, so an empty table is encoded as
            // SVT_Table directly followed by SVT_Table_End.
            stream.PopValue(ref keyType);
        }
    }

    /// <summary>
    /// Reads one tagged entry and pushes it as one Lua value, the inverse of the stream-writing
    /// luaPushData. A table entry is the SVT_Table tag followed directly by its pairs. A tag that
    /// matches no branch pushes nothing.
    /// </summary>
    static public void luaPopData(IntPtr lua, ByteArray stream)
    {
        // Reserves the slot for the entry, so any number of entries can be pushed.
        if (!LuaDLL.lua_checkstack(lua, 1))
        {
            throw new LuaException("Lua stack overflow");
        }
        byte valueType = (byte)StreamValueType.SVT_None;
        stream.PopValue(ref valueType);
        if (valueType == (byte)StreamValueType.SVT_Double)
        {
            double value = 0.0;
            stream.PopValue(ref value);
            LuaDLL.lua_pushnumber(lua, value);
        }
        else if (valueType == (byte)StreamValueType.SVT_Float)
        {
            float value = 0.0f;
            stream.PopValue(ref value);
            LuaDLL.lua_pushnumber(lua, value);
        }
        else if (valueType == (byte)StreamValueType.SVT_Boolean)
        {
            bool value = false;
            stream.PopValue(ref value);
            LuaDLL.lua_pushboolean(lua, value);
        }
        else if (valueType == (byte)StreamValueType.SVT_String)
        {
            string value = string.Empty;
            stream.PopValue(ref value);
            LuaDLL.lua_pushstring(lua, value);
        }
        else if (valueType == (byte)StreamValueType.SVT_Table)
        {
            luaPopTable(lua, stream);
        }
    }

    /// <summary>
    /// Runs a script chunk from its asset bundle once per file name; later calls with a name
    /// already in sLuaCache return without loading or running anything.
    /// </summary>
    static public void loadScript(string fileName)
    {
        TextAsset script = null;

        if (sLuaCache.ContainsKey(fileName) == true)
        {
            return;
        }

        AssetBundle bundle = baselogic.getFileAssetBundles("/assetbundles/script/" + fileName + ".assetbundle");
        script = bundle.mainAsset as TextAsset;
        // Unload(false) frees the bundle but keeps assets already loaded from it, so script.text
        // is still readable below.
        bundle.Unload(false);

        // If the main asset is missing or is not a TextAsset, this raises a Lua error on
        // luaModule.L and returns. The name is not cached, so a later call tries again.
        if (script == null)
        {
            LuaDLL.luaL_error(luaModule.L, "lua文件 - " + fileName + "加载失败");
            return;
        }

        // The name is recorded before the chunk runs, so a chunk that fails inside DoString still
        // counts as loaded and is not run again.
        sLuaCache.Add(fileName, true);
        luaModule.DoString(script.text, fileName, null);
    }

    /// <summary>
    /// Calls the global function funcName with args and returns its first result: a number as a
    /// boxed double, a boolean as bool, a string as string, and nil or any other type as null. For
    /// example, a Lua function returning 7 gives (double)7, so callers must unbox it as double. The
    /// stack ends at its starting depth after both success and error.
    /// </summary>
    static public object callScript(string funcName, params object[] args)
    {
        int nTop = LuaDLL.lua_gettop(luaModule.L);
        int len = args.Length;
        if (!LuaDLL.lua_checkstack(luaModule.L, args.Length + 6))
        {
            LuaDLL.lua_pop(luaModule.L, 1);
            throw new LuaException("Lua stack overflow");
        }

        // If funcName is not callable, nil sits here and lua_pcall fails, which surfaces as
        // LuaScriptException.
        LuaDLL.lua_getglobal(luaModule.L, funcName);
        for (int i = 0; i < len; i++)
        {
            luaPushData(luaModule.L, args[i]);
        }

        // Requests exactly one result with no message handler, so extra results are dropped and a
        // missing one becomes nil.
        int ret = LuaDLL.lua_pcall(luaModule.L, len, 1, 0);
        if (ret != 0)
        {
            string msg = LuaDLL.lua_tostring(luaModule.L, -1);
            // Restores the stack to its depth before the call.
            LuaDLL.lua_settop(luaModule.L, nTop);
            // lua_tostring gives null when the error object is neither a string nor a number, for
            // example a table passed to error().
            if (msg == null) msg = "Unknown Lua Error";
            throw new LuaScriptException(msg, string.Empty);
        }

        object retObj = null;
        LuaTypes type = LuaDLL.lua_type(luaModule.L, -1);
        // Each check reads the result at -1 before lua_settop discards it; a table or function
        // result matches none and stays null.
        if (type == LuaTypes.LUA_TNUMBER)
        {
            retObj = LuaDLL.lua_tonumber(luaModule.L, -1);
        }
        if (type == LuaTypes.LUA_TBOOLEAN)
        {
            retObj = LuaDLL.lua_toboolean(luaModule.L, -1);
        }
        if (type == LuaTypes.LUA_TSTRING)
        {
            retObj = LuaDLL.lua_tostring(luaModule.L, -1);
        }
        if (LuaDLL.lua_isnil(luaModule.L, -1))
        {
            retObj = null;
        }
        LuaDLL.lua_settop(luaModule.L, nTop);

        return retObj;
    }

    /// <summary>
    /// Works like the other overload, but after args every remaining entry in stream is decoded
    /// with luaPopData and passed as a further argument. For example, args (1, "a") and a stream
    /// holding a float 2 and a boolean true call the function with 1, "a", 2, true. A null stream
    /// adds no arguments.
    /// </summary>
    static public object callScript(string funcName, ByteArray stream, params object[] args)
    {
        int nTop = LuaDLL.lua_gettop(luaModule.L);
        int len = args.Length;
        if (!LuaDLL.lua_checkstack(luaModule.L, args.Length + 6))
        {
            LuaDLL.lua_pop(luaModule.L, 1);
            throw new LuaException("Lua stack overflow");
        }

        LuaDLL.lua_getglobal(luaModule.L, funcName);
        for (int i = 0; i < len; i++)
        {
            luaPushData(luaModule.L, args[i]);
        }

        if (null != stream)
        {
            // Reads until the stream is exhausted, so from its current position it must hold only
            // complete entries; len grows by one for each entry read.
            while (false == stream.IsEnd())
            {
                luaPopData(luaModule.L, stream);
                len++;
            }
        }

        int ret = LuaDLL.lua_pcall(luaModule.L, len, 1, 0);
        if (ret != 0)
        {
            string msg = LuaDLL.lua_tostring(luaModule.L, -1);
            LuaDLL.lua_settop(luaModule.L, nTop);
            if (msg == null) msg = "Unknown Lua Error";
            throw new LuaScriptException(msg, string.Empty);
        }

        object retObj = null;
        LuaTypes type = LuaDLL.lua_type(luaModule.L, -1);
        if (type == LuaTypes.LUA_TNUMBER)
        {
            retObj = LuaDLL.lua_tonumber(luaModule.L, -1);
        }
        if (type == LuaTypes.LUA_TBOOLEAN)
        {
            retObj = LuaDLL.lua_toboolean(luaModule.L, -1);
        }
        if (type == LuaTypes.LUA_TSTRING)
        {
            retObj = LuaDLL.lua_tostring(luaModule.L, -1);
        }
        if (LuaDLL.lua_isnil(luaModule.L, -1))
        {
            retObj = null;
        }
        LuaDLL.lua_settop(luaModule.L, nTop);

        return retObj;
    }
}
