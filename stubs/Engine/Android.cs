// Stand-in for the engine's Android bridge (UnityEngine.AndroidJavaClass / AndroidJavaObject /
// AndroidJavaException) and for the platform SDK's activity behind it. There is no Java VM here:
// - new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity")
//   gives the SDK activity stand-in; every other Java class (AndroidJavaClass or AndroidJavaObject ctor)
//   throws AndroidJavaException, so the client's own fallbacks run.
// - The activity answers as the platform SDK does, through UnitySendMessage(<receiver>, <message>, <text>)
//   on a following frame (main thread): unityCallSdkLogin -> LoginCallbackToUnity(loginUserData);
//   unityCallSdkAccountSwitch -> AccountSwitchCallbackToUnity(accountSwitchUserData);
//   unityCallSdkQuit -> SyrQuitGameToUnity(""); unityCallSdkPay -> PayCallbackToUnity(paid ? "success" : "fail").
//   Call<string>("unityCallSdkGetChannelLabel") returns channelLabel. Every other call is logged and gives
//   default(T). Every call is recorded in UnityPlayerSdk.calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine
{
	public class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message)
		{
		}
	}

	public class AndroidJavaObject
	{
		// "com.unity3d.player.UnityPlayer" (the class) or the activity; nothing else can exist.
		readonly string javaClass;
		readonly bool isActivity;

		public AndroidJavaObject(string className, params object[] args)
		{
			throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className + " (no Java VM in the stand-in)");
		}

		internal AndroidJavaObject(string className, bool activity)
		{
			javaClass = className;
			isActivity = activity;
		}

		public void Call(string methodName, params object[] args)
		{
			Invoke(methodName, args);
		}

		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			object result = Invoke(methodName, args);
			return result is ReturnType ? (ReturnType)result : default(ReturnType);
		}

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			UnityPlayerSdk.Record(javaClass + "." + methodName, args);
			Debug.Log("AndroidJava: static " + javaClass + "." + methodName + " (stand-in: no answer)");
			return default(ReturnType);
		}

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			if (!isActivity && fieldName == "currentActivity" && typeof(FieldType) == typeof(AndroidJavaObject))
				return (FieldType)(object)UnityPlayerSdk.activity;
			Debug.Log("AndroidJava: static field " + javaClass + "." + fieldName + " (stand-in: default)");
			return default(FieldType);
		}

		private object Invoke(string methodName, object[] args)
		{
			if (isActivity)
				return UnityPlayerSdk.ActivityCall(methodName, args ?? new object[0]);
			UnityPlayerSdk.Record(javaClass + "." + methodName, args);
			Debug.Log("AndroidJava: " + javaClass + "." + methodName + " (stand-in: no answer)");
			return null;
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(Check(className), false)
		{
		}

		private static string Check(string className)
		{
			if (className != UnityPlayerSdk.UnityPlayerClass)
				throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className + " (no Java VM in the stand-in)");
			return className;
		}
	}

	// Stand-in only: the platform SDK's activity and its settings, for the host and the tests.
	public static class UnityPlayerSdk
	{
		internal const string UnityPlayerClass = "com.unity3d.player.UnityPlayer";

		// The name of the scene object carrying AndroidToUnity (the receiver of the SDK's answers).
		public static string receiverName = "AndroidToUnity";
		public static string channelLabel = "default";
		// What the SDK hands back after a login / an account switch (the client's Lua parses it).
		public static string loginUserData = "standin|standin|standin";
		public static string accountSwitchUserData = "standin|standin|standin";
		// Only a test sets this: while it is true, pays answer paid.
		public static bool paid;
		// Every call made on the activity (and on the UnityPlayer class), as "method(arg, arg ...)".
		public static readonly List<string> calls = new List<string>();

		internal static readonly AndroidJavaObject activity = new AndroidJavaObject(UnityPlayerClass + ".currentActivity", true);

		private struct Answer
		{
			public int frame;
			public string message;
			public string text;
		}

		private static readonly List<Answer> answers = new List<Answer>();
		private static GameObject pump;

		// Finds the object by name and sends it the message with the text, now (as the Java side's
		// UnityPlayer.UnitySendMessage does, but without waiting for a frame).
		public static void UnitySendMessage(string objectName, string methodName, string message)
		{
			GameObject go = GameObject.Find(objectName);
			if (go == null) {
				Debug.Log("UnitySendMessage: no object " + objectName + " for " + methodName);
				return;
			}
			go.SendMessage(methodName, message);
		}

		internal static object ActivityCall(string methodName, object[] args)
		{
			Record(methodName, args);
			switch (methodName) {
			case "unityCallSdkGetChannelLabel":
				return channelLabel;
			case "unityCallSdkLogin":
				Later("LoginCallbackToUnity", loginUserData);
				return null;
			case "unityCallSdkAccountSwitch":
				Later("AccountSwitchCallbackToUnity", accountSwitchUserData);
				return null;
			case "unityCallSdkQuit":
				Later("SyrQuitGameToUnity", "");
				return null;
			case "unityCallSdkPay":
				Later("PayCallbackToUnity", paid ? "success" : "fail");
				return null;
			}
			Debug.Log("SDK stand-in: " + Describe(methodName, args));
			return null;
		}

		internal static void Record(string methodName, object[] args)
		{
			calls.Add(Describe(methodName, args));
		}

		private static string Describe(string methodName, object[] args)
		{
			StringBuilder b = new StringBuilder(methodName).Append('(');
			if (args != null) {
				for (int i = 0; i < args.Length; i++) {
					if (i > 0)
						b.Append(", ");
					object a = args[i];
					if (a is bool)
						b.Append((bool)a ? "true" : "false");
					else if (a is IFormattable)
						b.Append(((IFormattable)a).ToString(null, CultureInfo.InvariantCulture));
					else
						b.Append(a);
				}
			}
			return b.Append(')').ToString();
		}

		// Queued for a following frame; delivered from the Update of a hidden scene object.
		private static void Later(string message, string text)
		{
			Answer a;
			a.frame = Time.s_frameCount;
			a.message = message;
			a.text = text;
			answers.Add(a);
			if (pump == null) {
				pump = new GameObject("UnityPlayerSdk (stand-in)");
				pump.AddComponent<UnityPlayerSdkPump>();
			}
		}

		internal static void Deliver()
		{
			for (int i = 0; i < answers.Count; i++) {
				Answer a = answers[i];
				if (a.frame >= Time.s_frameCount)
					continue;
				answers.RemoveAt(i);
				i--;
				UnitySendMessage(receiverName, a.message, a.text);
			}
		}
	}

	internal sealed class UnityPlayerSdkPump : MonoBehaviour
	{
		private void Update()
		{
			UnityPlayerSdk.Deliver();
		}
	}
}
