// Stand-in for NGUI 3.x's SpringPanel (global namespace): moves a panel's local position toward `target`
// over the frames (each frame closing 1 - e^(-strength x deltaTime) of the distance), shifting the panel's
// clipOffset the other way so the clip region stays put; it disables itself on arrival.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
	public Vector3 target = Vector3.zero;
	public float strength = 10f;

	// Starts (or retargets) the spring of the panel object go.
	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null)
			sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.enabled = true;
		return sp;
	}

	void Update()
	{
		Transform t = transform;
		Vector3 before = t.localPosition;
		float k = 1f - Mathf.Exp(-strength * Time.deltaTime);
		Vector3 after = before + (target - before) * k;
		if ((target - after).sqrMagnitude < 0.01f) {
			after = target;
			enabled = false;
		}
		t.localPosition = after;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null) {
			Vector3 moved = after - before;
			panel.clipOffset = new Vector2(panel.clipOffset.x - moved.x, panel.clipOffset.y - moved.y);
		}
	}
}
