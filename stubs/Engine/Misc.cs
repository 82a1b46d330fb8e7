// Stand-in for the engine's Resources, UnityException and NetworkReachability (UnityEngine).
using System;

namespace UnityEngine
{
	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork
	}

	public class UnityException : Exception
	{
		public UnityException()
		{
		}

		public UnityException(string message) : base(message)
		{
		}

		public UnityException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}

	public sealed class Resources
	{
		// Nothing to unload here: a finished operation.
		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.isDone = true;
			return op;
		}
	}
}
