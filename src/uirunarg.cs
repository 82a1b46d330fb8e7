/*
 * Turns a script function name and a byte stream into a DOTween callback that calls
 * luahelper.callScript with them and the host object's name when the tween fires.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using ProtocolBuffer;
class runarg
{
	public string mName;
	public string mFuncName;
	public ByteArray mStream;
	public void tweenCallback()
	{
		luahelper.callScript(mFuncName, mStream, mName);
	}
}
public class uirunarg : MonoBehaviour {
	ArrayList mRunArg = new ArrayList();
	
	void Awake () {
	}
	public TweenCallback add(string funcName, ByteArray stream)
	{
		runarg arg = new runarg();
		arg.mName = gameObject.name;
		arg.mFuncName = funcName;
		arg.mStream = stream;
		// The list keeps each arg referenced until clear is called.
		mRunArg.Add(arg);
		return new TweenCallback(arg.tweenCallback);
	}
	public void clear()
	{
		mRunArg.Clear();
	}
}
