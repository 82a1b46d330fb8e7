using UnityEngine;

/// <summary>
/// Draws a 3D object (an actor or effect shown on the UI) in the order of a widget: its
/// renderers' render queue follows RQ_Widget's depth, in front of everything with isMax and
/// behind everything with isMin. PPMove keeps a scroll view at its last line.
/// </summary>
public class UISortBehavior : MonoBehaviour
{
	public UIWidget RQ_Widget;
	public bool isMax = false;
	public bool isMin = false;
	public int mRenderQueue = 3000;

	void Start()
	{
		Init();
	}

	public void Init()
	{
		if(isMax) {
			mRenderQueue = 4000;
		} else if(isMin) {
			mRenderQueue = 2000;
		} else if(RQ_Widget != null) {
			mRenderQueue = 3000 + RQ_Widget.depth + 1;
		}
		Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>(true);
		for(int i = 0; i < renderers.Length; i++) {
			Material[] materials = renderers[i].materials;
			for(int j = 0; j < materials.Length; j++) {
				materials[j].renderQueue = mRenderQueue;
			}
		}
	}

	/// <summary>
	/// With bMoveLast, moves the view so that content longer than max pixels shows its end.
	/// </summary>
	public void PPMove(UIScrollView view, float max, bool bMoveLast)
	{
		if(!bMoveLast) {
			return;
		}
		float over = max - view.panel.GetViewSize().y;
		if(over > 0) {
			view.MoveRelative(new Vector3(0, over + view.panel.clipOffset.y, 0));
		}
	}
}
