// Stand-in for NGUI 3.x's NGUITools (global namespace): AddChild and PlaySound.
using UnityEngine;

public static class NGUITools
{
	static AudioSource s_soundSource;

	// A new empty object under parent (no parent: at the scene root), on the parent's layer.
	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject();
		Attach(go, parent);
		return go;
	}

	// A copy of prefab under parent (no parent: at the scene root), on the parent's layer.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go != null)
			Attach(go, parent);
		return go;
	}

	static void Attach(GameObject go, GameObject parent)
	{
		if (parent == null)
			return;
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}

	// Plays the clip at that volume through the AudioSource of a hidden object ("NGUI Sound") and returns
	// that source; nothing is played (null) without a clip or at a volume of 0.01 or less.
	public static AudioSource PlaySound(AudioClip clip, float volume)
	{
		if (clip == null || volume <= 0.01f)
			return null;
		if (s_soundSource == null) {
			GameObject go = new GameObject("NGUI Sound");
			s_soundSource = go.AddComponent<AudioSource>();
		}
		s_soundSource.Stop();
		s_soundSource.clip = clip;
		s_soundSource.volume = volume;
		s_soundSource.Play();
		return s_soundSource;
	}

	// The first component of that type on go or above it.
	internal static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null)
			return null;
		for (Transform t = go.transform; t != null; t = t.parent) {
			T c = t.gameObject.GetComponent<T>();
			if (c != null)
				return c;
		}
		return null;
	}
}
