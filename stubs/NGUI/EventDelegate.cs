// Stand-in for NGUI 3.x's EventDelegate (global namespace): a call of a named method (no parameters, any
// access level) on a MonoBehaviour, as UIButton.onClick holds them. A target that is gone or disabled is
// skipped.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	MonoBehaviour mTarget;
	string mMethodName;

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
	}

	// Calls the method; false when there is nothing to call.
	bool Execute()
	{
		if (mTarget == null || !mTarget.enabled || string.IsNullOrEmpty(mMethodName))
			return false;
		MethodInfo m = Messages.Find(mTarget.GetType(), mMethodName, 0);
		if (m == null) {
			Debug.LogError("EventDelegate: " + mTarget.GetType().Name + " has no method " + mMethodName + "()");
			return false;
		}
		try {
			m.Invoke(mTarget, null);
		} catch (TargetInvocationException e) {
			ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
		}
		return true;
	}

	// Executes every delegate of the list (a copy, so a delegate may change the list).
	internal static void Execute(List<EventDelegate> list)
	{
		if (list == null)
			return;
		EventDelegate[] all = list.ToArray();
		for (int i = 0; i < all.Length; i++) {
			if (all[i] != null)
				all[i].Execute();
		}
	}
}
