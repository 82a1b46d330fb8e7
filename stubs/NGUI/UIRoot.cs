// Stand-in for NGUI 3.x's UIRoot (global namespace): the root of the UI in a fixed-size setup. activeHeight
// is the height of the screen in UI pixels (`manualHeight`, set by the host or bundle content); the root's
// scale is 2 / activeHeight, as NGUI keeps it, so that one UI pixel is 2 / activeHeight world units.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;

	public int activeHeight
	{
		get { return Mathf.Max(2, manualHeight); }
	}

	void Awake()
	{
		UpdateScale();
	}

	void Start()
	{
		UpdateScale();
	}

	void Update()
	{
		UpdateScale();
	}

	void UpdateScale()
	{
		float s = 2f / activeHeight;
		transform.localScale = new Vector3(s, s, s);
	}
}
