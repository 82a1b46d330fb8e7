// Stand-in for NGUI 3.x's UICenterOnChild (global namespace): on the object holding a scroll view's items
// (below the UIScrollView, which it registers with as centerOnChild); CenterOn springs the scroll view so
// that the item is at the centre of the clip region, and Recenter (at start and after a drag) centres the
// active item nearest to it.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public float springStrength = 8f;

	UIScrollView mScrollView;
	GameObject mCenteredObject;

	public GameObject centeredObject
	{
		get { return mCenteredObject; }
	}

	void OnEnable()
	{
		UIScrollView sv = FindScrollView();
		if (sv != null)
			sv.centerOnChild = this;
	}

	void Start()
	{
		Recenter();
	}

	UIScrollView FindScrollView()
	{
		if (mScrollView == null)
			mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
		return mScrollView;
	}

	public void CenterOn(Transform target)
	{
		UIScrollView sv = FindScrollView();
		if (target == null || sv == null || sv.panel == null)
			return;
		UIPanel panel = sv.panel;
		Transform pt = panel.transform;
		Vector3 p = NGUIMath.LocalToAncestor(target, pt, Vector3.zero);
		Vector2 c = panel.clipCenter;
		Vector3 offset = new Vector3(sv.canMoveHorizontally ? p.x - c.x : 0f, sv.canMoveVertically ? p.y - c.y : 0f, 0f);
		mCenteredObject = target.gameObject;
		SpringPanel.Begin(panel.cachedGameObject, pt.localPosition - offset, springStrength);
	}

	internal void Recenter()
	{
		UIScrollView sv = FindScrollView();
		if (sv == null || sv.panel == null)
			return;
		Transform pt = sv.panel.transform;
		Vector2 c = sv.panel.clipCenter;
		Transform best = null;
		float bestDist = float.MaxValue;
		Transform t = transform;
		for (int i = 0; i < t.childCount; i++) {
			Transform child = t.GetChild(i);
			if (!child.gameObject.activeInHierarchy)
				continue;
			Vector3 p = NGUIMath.LocalToAncestor(child, pt, Vector3.zero);
			float dx = sv.canMoveHorizontally ? p.x - c.x : 0f;
			float dy = sv.canMoveVertically ? p.y - c.y : 0f;
			float dist = dx * dx + dy * dy;
			if (dist < bestDist) {
				bestDist = dist;
				best = child;
			}
		}
		if (best != null)
			CenterOn(best);
	}
}
