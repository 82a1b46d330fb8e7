using System;
using System.IO;
using LuaInterface;
using ProtocolBuffer;
using Xunit;

// luahelper's calls and marshalling on the one shared Lua state (issue 4). The state is
// process-wide, so every global defined here starts with lt_.
public class LuaTests
{
	static IntPtr L
	{
		get { return luahelper.luaModule.L; }
	}

	static LuaTests()
	{
		luahelper.luaModule.DoString(
			"function lt_echo(...)\n" +
			"  local out = {}\n" +
			"  for i = 1, select('#', ...) do local v = select(i, ...); out[i] = type(v) .. ':' .. tostring(v) end\n" +
			"  return table.concat(out, ' ')\n" +
			"end\n" +
			"function lt_ret(kind) if kind == 'n' then return 2.5 elseif kind == 'b' then return true elseif kind == 's' then return 'str' end end\n" +
			"function lt_deq(a, b)\n" +
			"  if type(a) ~= type(b) then return false end\n" +
			"  if type(a) ~= 'table' then return a == b end\n" +
			"  for k, v in pairs(a) do if not lt_deq(v, b[k]) then return false end end\n" +
			"  for k in pairs(b) do if a[k] == nil then return false end end\n" +
			"  return true\n" +
			"end\n" +
			"lt_src = { 7, -0.5, 'two', false, [123456789] = 123456789.25, [20000001] = -20000001, name = 'lt', flag = true, sub = { 1, deep = { x = 'y', 3 } } }\n" +
			"function lt_same(t) return lt_deq(t, lt_src) end\n" +
			"function lt_cb(x) return x * 2 end\n" +
			"function lt_outer(x) return lt_lib.twice(x) + 1 end\n" +
			"function lt_pcall() local ok, msg = pcall(lt_lib.bad) return (not ok) and msg end\n" +
			"function lt_fail(x) error('lt boom ' .. x) end\n",
			"lt_setup");
		LuaScriptMgr.RegisterLib(L, "lt_lib", new LuaMethod[] {
			// Calls back into Lua through callScript and pushes the result with luahelper.
			new LuaMethod("twice", state => {
				luahelper.luaPushData(state, luahelper.callScript("lt_cb", LuaDLL.lua_tonumber(state, 1)));
				return 1;
			}),
			// luaPushData's own luaL_error for a type it does not support.
			new LuaMethod("bad", state => {
				luahelper.luaPushData(state, new object());
				return 1;
			}),
		});
	}

	// Every C# type luaPushData(IntPtr, object) accepts arrives in Lua as the matching Lua value.
	[Fact]
	public void CallScriptPassesEachArgumentType()
	{
		object r = luahelper.callScript("lt_echo", (byte)5, true, 1.5f, 2.25, -3, 4000000000u, 1L << 40, 9UL, "hi");
		Assert.Equal("number:5 boolean:true number:1.5 number:2.25 number:-3 number:4000000000 number:1099511627776 number:9 string:hi", r);
	}

	// A number comes back as double, a bool as bool, a string as string and nil as null.
	[Fact]
	public void CallScriptReturnsNumberBoolStringNil()
	{
		Assert.Equal(2.5, luahelper.callScript("lt_ret", "n"));
		Assert.Equal(true, luahelper.callScript("lt_ret", "b"));
		Assert.Equal("str", luahelper.callScript("lt_ret", "s"));
		Assert.Null(luahelper.callScript("lt_ret", "none"));
	}

	// A table with number and string keys and number, bool, string and nested-table values,
	// written by luaPushData and read back by callScript(fn, stream), equals the original in Lua.
	[Fact]
	public void TableRoundTripsThroughAStream()
	{
		int top = LuaDLL.lua_gettop(L);
		ByteArray stream = new ByteArray(16);
		LuaDLL.lua_getglobal(L, "lt_src");
		luahelper.luaPushData(L, stream, LuaDLL.lua_gettop(L));
		LuaDLL.lua_settop(L, top);
		Assert.Equal(true, luahelper.callScript("lt_same", stream));
		Assert.True(stream.IsEnd());
	}

	// Lua -> registered C# -> callScript -> Lua and back; the stack is as before.
	[Fact]
	public void RegisteredFunctionCallsBackIntoLua()
	{
		int top = LuaDLL.lua_gettop(L);
		Assert.Equal(11.0, luahelper.callScript("lt_outer", 5));
		Assert.Equal(top, LuaDLL.lua_gettop(L));
	}

	// A runtime error in a called function and a syntax error in a script bundle both surface as
	// LuaScriptException with Lua's message.
	[Fact]
	public void ScriptErrorsThrowLuaScriptException()
	{
		LuaScriptException e = Assert.Throws<LuaScriptException>(() => luahelper.callScript("lt_fail", "x1"));
		Assert.Contains("lt boom x1", e.Message);
		WriteBundle("lt_syntax", "local = = 1");
		e = Assert.Throws<LuaScriptException>(() => luahelper.loadScript("lt_syntax"));
		Assert.Contains("lt_syntax", e.Message);
	}

	// luaL_error inside a registered function is a Lua error that a script's pcall catches with
	// its message.
	[Fact]
	public void ErrorInRegisteredFunctionIsCaughtByPcall()
	{
		string msg = luahelper.callScript("lt_pcall") as string;
		Assert.NotNull(msg);
		Assert.Contains("不支持的数据类型 - Object", msg);
	}

	// loadScript runs a bundle's chunk the first time only.
	[Fact]
	public void LoadScriptRunsABundleOnce()
	{
		WriteBundle("lt_once", "lt_count = (lt_count or 0) + 1");
		luahelper.loadScript("lt_once");
		luahelper.loadScript("lt_once");
		Assert.Equal(1.0, luahelper.luaModule.DoString("return lt_count")[0]);
	}

	// A thousand calls from an empty stack, half of them failing in Lua, leave the stack where
	// it was and Lua still working.
	[Fact]
	public void ManyCallsKeepTheStackBalanced()
	{
		int top = LuaDLL.lua_gettop(L);
		for (int i = 0; i < 1000; i++) {
			if (i % 2 == 0) {
				Assert.Equal((double)i * 2, luahelper.callScript("lt_cb", i));
			} else {
				Assert.Throws<LuaScriptException>(() => luahelper.callScript("lt_fail", i));
			}
			Assert.Equal(top, LuaDLL.lua_gettop(L));
		}
		Assert.Equal(11.0, luahelper.callScript("lt_outer", 5));
	}

	// A stream of hundreds of values, and a table nested a hundred deep, reach the function whole.
	[Fact]
	public void ALongStreamReachesTheFunction()
	{
		luahelper.luaModule.DoString(
			"function x22sum(...) local s = 0 for i = 1, select('#', ...) do s = s + select(i, ...) end return select('#', ...) .. ' ' .. s end\n" +
			"function x22depth(t) local n = 0 while t[1] do n, t = n + 1, t[1] end return n end\n" +
			"x22deep = {} local t = x22deep for i = 1, 100 do t[1] = {} t = t[1] end", "x22");
		ByteArray stream = new ByteArray(16);
		for (int i = 1; i <= 400; i++) {
			stream.PushValue((byte)StreamValueType.SVT_Float);
			stream.PushValue((float)i);
		}
		Assert.Equal("400 80200", luahelper.callScript("x22sum", stream));
		LuaDLL.lua_getglobal(L, "x22deep");
		luahelper.luaPushData(L, stream, LuaDLL.lua_gettop(L));
		LuaDLL.lua_pop(L, 1);
		Assert.Equal(100.0, luahelper.callScript("x22depth", stream));
	}

	static void WriteBundle(string name, string chunk)
	{
		Harness.Paths();
		string dir = Path.Combine(baselogic.writePath, "assetbundles", "script");
		Directory.CreateDirectory(dir);
		File.WriteAllText(Path.Combine(dir, name + ".assetbundle"), "@asset TextAsset entry <<END_OF_LUA\n" + chunk + "\nEND_OF_LUA\n");
	}
}
