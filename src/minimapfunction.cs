/*
 * Exposes a registerFunc entry point that registers no Lua functions.
 */
using UnityEngine;

using LuaInterface;


public  class minimapfunction
{
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	public static void registerFunc()
	{

	}
}
