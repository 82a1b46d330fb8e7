// Stand-in for the engine's GameObject (UnityEngine): a named object with a real component list, an active
// flag, layer and tag, lookups by type through its hierarchy, GameObject.Find and SendMessage.
// A GameObject made by GameObject.CreateAsset (and anything parented under it) is an asset (a prefab held by
// a bundle): it gets no engine messages and is not found by Find / FindObjectsOfType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		// Every GameObject made (scene and asset); destroyed ones are dropped at the end of a frame.
		internal static List<GameObject> s_all = new List<GameObject>();

		internal List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		bool m_activeSelf = true;
		internal bool m_isAssetRoot;
		int m_layer;
		string m_tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			SetName(name);
			m_transform = (Transform)CreateComponent(typeof(Transform));
			s_all.Add(this);
		}

		// The root of an asset tree (stand-in only; used by the bundle loader).
		public static GameObject CreateAsset(string name)
		{
			GameObject go = new GameObject(name);
			go.m_isAssetRoot = true;
			return go;
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public Transform transform
		{
			get { return m_transform; }
		}

		public Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		public int layer
		{
			get { return m_layer; }
			set { m_layer = value; }
		}

		public string tag
		{
			get { return m_tag; }
			set { m_tag = value; }
		}

		public bool activeSelf
		{
			get { return m_activeSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_transform; (object)t != null; t = t.m_parent) {
					if (!t.m_gameObject.m_activeSelf)
						return false;
				}
				return true;
			}
		}

		// In the scene unless the root of its hierarchy is an asset root.
		internal bool IsInScene
		{
			get
			{
				Transform t = m_transform;
				while ((object)t.m_parent != null)
					t = t.m_parent;
				return !t.m_gameObject.m_isAssetRoot;
			}
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value)
				return;
			m_activeSelf = value;
			RefreshTree();
		}

		// Brings Awake / OnEnable / OnDisable of every behaviour below this object up to date.
		internal void RefreshTree()
		{
			List<Component> comps = m_components;
			for (int i = 0; i < comps.Count; i++) {
				MonoBehaviour mb = comps[i] as MonoBehaviour;
				if ((object)mb != null)
					mb.RefreshState();
			}
			List<Transform> children = m_transform.m_children;
			for (int i = 0; i < children.Count; i++)
				children[i].m_gameObject.RefreshTree();
		}

		// ---- components ----

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform))
				return m_transform;
			Component c;
			try {
				c = CreateComponent(componentType);
			} catch (Exception e) {
				Debug.LogError("AddComponent(" + componentType + ") failed: " + e);
				return null;
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null)
				mb.RefreshState();
			return c;
		}

		Component CreateComponent(Type type)
		{
			GameObject previous = Component.s_constructingFor;
			Component.s_constructingFor = this;
			Component c;
			try {
				c = (Component)Activator.CreateInstance(type, true);
			} finally {
				Component.s_constructingFor = previous;
			}
			c.m_gameObject = this;
			m_components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null)
				MonoBehaviour.s_all.Add(mb);
			return c;
		}

		public T GetComponent<T>()
		{
			List<Component> comps = m_components;
			for (int i = 0; i < comps.Count; i++) {
				Component c = comps[i];
				if (c is T && !c.m_destroyed)
					return (T)(object)c;
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			List<Component> comps = m_components;
			for (int i = 0; i < comps.Count; i++) {
				Component c = comps[i];
				if (type.IsInstanceOfType(c) && !c.m_destroyed)
					return c;
			}
			return null;
		}

		// Depth first, this object first; only active objects.
		public T GetComponentInChildren<T>()
		{
			if (!activeInHierarchy)
				return default(T);
			return FindInChildren<T>(this);
		}

		static T FindInChildren<T>(GameObject go)
		{
			T own = go.GetComponent<T>();
			if (own != null)
				return own;
			List<Transform> children = go.m_transform.m_children;
			for (int i = 0; i < children.Count; i++) {
				GameObject child = children[i].m_gameObject;
				if (!child.m_activeSelf)
					continue;
				T found = FindInChildren<T>(child);
				if (found != null)
					return found;
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> result = new List<T>();
			GetComponentsInChildren<T>(includeInactive, result);
			return result.ToArray();
		}

		public void GetComponentsInChildren<T>(List<T> results)
		{
			GetComponentsInChildren<T>(false, results);
		}

		// Depth first, this object first; without includeInactive only objects active in the hierarchy.
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
		{
			result.Clear();
			if (!includeInactive && !activeInHierarchy)
				return;
			Collect<T>(this, includeInactive, result);
		}

		static void Collect<T>(GameObject go, bool includeInactive, List<T> into)
		{
			List<Component> comps = go.m_components;
			for (int i = 0; i < comps.Count; i++) {
				Component c = comps[i];
				if (c is T && !c.m_destroyed)
					into.Add((T)(object)c);
			}
			List<Transform> children = go.m_transform.m_children;
			for (int i = 0; i < children.Count; i++) {
				GameObject child = children[i].m_gameObject;
				if (includeInactive || child.m_activeSelf)
					Collect<T>(child, includeInactive, into);
			}
		}

		// ---- lookups and messages ----

		// An active scene object by name, or by path "a/b" (the object b whose parent is a; a leading '/'
		// means a must be a root).
		public static GameObject Find(string name)
		{
			if (name == null)
				return null;
			bool rooted = name.StartsWith("/", StringComparison.Ordinal);
			string[] parts = (rooted ? name.Substring(1) : name).Split('/');
			string last = parts[parts.Length - 1];
			List<GameObject> all = s_all;
			for (int i = 0; i < all.Count; i++) {
				GameObject go = all[i];
				if (go.m_destroyed || go.name != last || !go.activeInHierarchy || !go.IsInScene)
					continue;
				Transform t = go.m_transform;
				bool ok = true;
				for (int p = parts.Length - 2; p >= 0 && ok; p--) {
					t = t.m_parent;
					ok = (object)t != null && t.m_gameObject.name == parts[p];
				}
				if (ok && rooted && (object)t.m_parent != null)
					ok = false;
				if (ok)
					return go;
			}
			return null;
		}

		public void SendMessage(string methodName)
		{
			SendMessageInternal(methodName, null, false);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessageInternal(methodName, value, true);
		}

		void SendMessageInternal(string methodName, object value, bool hasValue)
		{
			if (m_destroyed || !activeInHierarchy)
				return;
			bool received = false;
			Component[] comps = m_components.ToArray();
			for (int i = 0; i < comps.Length; i++) {
				MonoBehaviour mb = comps[i] as MonoBehaviour;
				if ((object)mb == null || mb.m_destroyed)
					continue;
				if (Messages.Send(mb, methodName, value, hasValue))
					received = true;
			}
			if (!received)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// ---- destroying ----

		internal override void DestroyNow()
		{
			if (m_destroyed)
				return;
			List<GameObject> tree = new List<GameObject>();
			CollectAlive(this, tree);
			// OnDisable for everything first, then OnDestroy, as the engine does.
			for (int i = 0; i < tree.Count; i++) {
				Component[] comps = tree[i].m_components.ToArray();
				for (int j = 0; j < comps.Length; j++) {
					MonoBehaviour mb = comps[j] as MonoBehaviour;
					if ((object)mb != null && !mb.m_destroyed)
						mb.DisableForDestroy();
				}
			}
			for (int i = 0; i < tree.Count; i++) {
				Component[] comps = tree[i].m_components.ToArray();
				for (int j = 0; j < comps.Length; j++) {
					MonoBehaviour mb = comps[j] as MonoBehaviour;
					if ((object)mb != null && !mb.m_destroyed)
						mb.CallOnDestroy();
				}
			}
			Transform parent = m_transform.m_parent;
			if ((object)parent != null)
				parent.m_children.Remove(m_transform);
			m_transform.m_parent = null;
			for (int i = 0; i < tree.Count; i++) {
				GameObject go = tree[i];
				for (int j = 0; j < go.m_components.Count; j++)
					go.m_components[j].MarkDestroyed();
				go.m_destroyed = true;
			}
		}

		static void CollectAlive(GameObject go, List<GameObject> into)
		{
			if (go.m_destroyed)
				return;
			into.Add(go);
			List<Transform> children = go.m_transform.m_children;
			for (int i = 0; i < children.Count; i++)
				CollectAlive(children[i].m_gameObject, into);
		}
	}
}
