// Stand-in for the YunvaIM voice SDK (namespace YunvaIM): EventListenerManager, the SDK's notification listeners.
using System;
using System.Collections.Generic;

namespace YunvaIM
{
	public class EventListenerManager
	{
		static readonly Dictionary<ProtocolEnum, List<Action<object>>> listeners = new Dictionary<ProtocolEnum, List<Action<object>>>();

		public static void AddListener(ProtocolEnum protocolEnum, Action<object> callback)
		{
			List<Action<object>> list;
			if (!listeners.TryGetValue(protocolEnum, out list)) {
				list = new List<Action<object>>();
				listeners[protocolEnum] = list;
			}
			list.Add(callback);
		}

		internal static void Notify(ProtocolEnum protocolEnum, object data)
		{
			List<Action<object>> list;
			if (!listeners.TryGetValue(protocolEnum, out list)) return;
			foreach (Action<object> callback in list.ToArray()) callback(data);
		}
	}
}
