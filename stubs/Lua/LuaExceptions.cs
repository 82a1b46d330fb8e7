// Stand-in for uLua's LuaInterface exceptions: LuaException, and LuaScriptException for errors raised by Lua code.
using System;

namespace LuaInterface
{
	public class LuaException : Exception
	{
		public LuaException(string message) : base(message)
		{
		}
	}

	public class LuaScriptException : LuaException
	{
		public LuaScriptException(string message, string source) : base(message)
		{
			Source = source;
		}
	}
}
