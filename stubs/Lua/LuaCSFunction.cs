// Stand-in for uLua's LuaInterface.LuaCSFunction delegate and the MonoPInvokeCallback attribute
// (which only marks callbacks for AOT marshalling; it does nothing here).
using System;

namespace LuaInterface
{
	public delegate int LuaCSFunction(IntPtr luaState);

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class MonoPInvokeCallbackAttribute : Attribute
	{
		public MonoPInvokeCallbackAttribute(Type t)
		{
		}
	}
}
