// Stand-in for uLua's LuaInterface.LuaDLL: the Lua C API calls src uses, with uLua's (Lua 5.1) meaning,
// handed on to the real Lua 5.4 of KeraLua.
using System;
using System.Globalization;
using KeraLua;

namespace LuaInterface
{
	public static class LuaDLL
	{
		public static int lua_gettop(IntPtr luaState)
		{
			return LuaBridge.Of(luaState).GetTop();
		}

		// A new top below the stack base outside any registered function would make Lua 5.4 abort the process.
		public static void lua_settop(IntPtr luaState, int newTop)
		{
			Lua lua = LuaBridge.Of(luaState);
			if (newTop < 0 && !LuaBridge.InCall && lua.GetTop() + newTop + 1 < 0)
			{
				throw new LuaException("lua_settop(" + newTop + ") with " + lua.GetTop() + " values on the stack: the new top is below the stack base");
			}
			lua.SetTop(newTop);
		}

		public static void lua_pop(IntPtr luaState, int amount)
		{
			lua_settop(luaState, -amount - 1);
		}

		public static bool lua_checkstack(IntPtr luaState, int extra)
		{
			return LuaBridge.Of(luaState).CheckStack(extra);
		}

		public static void lua_newtable(IntPtr luaState)
		{
			LuaBridge.Of(luaState).NewTable();
		}

		public static void lua_getglobal(IntPtr luaState, string name)
		{
			LuaBridge.Of(luaState).GetGlobal(name);
		}

		public static void lua_setglobal(IntPtr luaState, string name)
		{
			LuaBridge.Of(luaState).SetGlobal(name);
		}

		public static void lua_settable(IntPtr luaState, int index)
		{
			LuaBridge.Of(luaState).SetTable(index);
		}

		public static int lua_next(IntPtr luaState, int index)
		{
			return LuaBridge.Of(luaState).Next(index) ? 1 : 0;
		}

		public static int lua_pcall(IntPtr luaState, int nArgs, int nResults, int errfunc)
		{
			return (int)LuaBridge.Of(luaState).PCall(nArgs, nResults, errfunc);
		}

		public static LuaTypes lua_type(IntPtr luaState, int index)
		{
			return (LuaTypes)(int)LuaBridge.Of(luaState).Type(index);
		}

		public static bool lua_isnil(IntPtr luaState, int index)
		{
			return LuaBridge.Of(luaState).Type(index) == LuaType.Nil;
		}

		public static bool lua_isboolean(IntPtr luaState, int index)
		{
			return LuaBridge.Of(luaState).Type(index) == LuaType.Boolean;
		}

		// A number, or a string convertible to one.
		public static bool lua_isnumber(IntPtr luaState, int index)
		{
			return LuaBridge.Of(luaState).IsNumber(index);
		}

		// A string, or a number (always convertible to one).
		public static bool lua_isstring(IntPtr luaState, int index)
		{
			return LuaBridge.Of(luaState).IsStringOrNumber(index);
		}

		// 0 for anything that is neither a number nor a numeric string.
		public static double lua_tonumber(IntPtr luaState, int index)
		{
			return LuaBridge.Of(luaState).ToNumber(index);
		}

		public static bool lua_toboolean(IntPtr luaState, int index)
		{
			return LuaBridge.Of(luaState).ToBoolean(index);
		}

		// null for anything that is neither a string nor a number. Numbers are written as Lua 5.1 does ("%.14g":
		// 3 and 3.0 both give "3"), and the stack slot keeps its number.
		public static string lua_tostring(IntPtr luaState, int index)
		{
			Lua lua = LuaBridge.Of(luaState);
			LuaType t = lua.Type(index);
			if (t == LuaType.String)
			{
				return lua.ToString(index, false);
			}
			if (t != LuaType.Number)
			{
				return null;
			}
			if (lua.IsInteger(index))
			{
				return lua.ToInteger(index).ToString(CultureInfo.InvariantCulture);
			}
			double d = lua.ToNumber(index);
			if (double.IsNaN(d))
			{
				return BitConverter.DoubleToInt64Bits(d) < 0 ? "-nan" : "nan";
			}
			if (double.IsInfinity(d))
			{
				return d > 0 ? "inf" : "-inf";
			}
			return d.ToString("G14", CultureInfo.InvariantCulture).Replace('E', 'e');
		}

		public static void lua_pushnil(IntPtr luaState)
		{
			LuaBridge.Of(luaState).PushNil();
		}

		public static void lua_pushboolean(IntPtr luaState, bool value)
		{
			LuaBridge.Of(luaState).PushBoolean(value);
		}

		// Whole numbers go in as Lua 5.4 integers, so that Lua prints them as Lua 5.1 did ("3", not "3.0").
		public static void lua_pushnumber(IntPtr luaState, double number)
		{
			Lua lua = LuaBridge.Of(luaState);
			if (number >= -9223372036854775808.0 && number < 9223372036854775808.0 && Math.Floor(number) == number)
			{
				lua.PushInteger((long)number);
			}
			else
			{
				lua.PushNumber(number);
			}
		}

		public static void lua_pushstring(IntPtr luaState, string str)
		{
			LuaBridge.Of(luaState).PushString(str);
		}

		// Inside a registered function the message becomes a Lua error raised at the script line that called it;
		// anywhere else it throws LuaScriptException. It never returns.
		public static int luaL_error(IntPtr luaState, string message)
		{
			if (LuaBridge.InCall)
			{
				throw new LuaBridge.ErrorSignal(message);
			}
			throw new LuaScriptException(message, string.Empty);
		}
	}
}
