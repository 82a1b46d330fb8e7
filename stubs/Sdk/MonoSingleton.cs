// Stand-in for the YunvaIM voice SDK (namespace YunvaIM): MonoSingleton<T>, a MonoBehaviour singleton whose
// instance is an existing scene component or, on first use, a new GameObject named after T carrying it.
using UnityEngine;

namespace YunvaIM
{
	public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
	{
		static T sInstance;

		public static T instance
		{
			get
			{
				if (sInstance == null) {
					sInstance = Object.FindObjectOfType<T>();
					if (sInstance == null) {
						GameObject go = new GameObject(typeof(T).Name);
						sInstance = go.AddComponent<T>();
					}
				}
				return sInstance;
			}
		}
	}
}
