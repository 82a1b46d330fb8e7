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

	private int mApplied = -1;

	void Start()
	{
		Init();
	}

	// The queue the flags and the widget ask for; mRenderQueue when neither does.
	int wantedQueue()
	{
		if(isMax) {
			return 4000;
		} else if(isMin) {
			return 2000;
		} else if(RQ_Widget != null) {
			return 3000 + RQ_Widget.depth + 1;
		}
		return mRenderQueue;
	}

	public void Init()
	{
		mApplied = wantedQueue();
		Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>(true);
		for(int i = 0; i < renderers.Length; i++) {
			Material[] materials = renderers[i].materials;
			for(int j = 0; j < materials.Length; j++) {
				materials[j].renderQueue = mApplied;
			}
		}
	}

	// isMax (Window.setMostFront), isMin or the widget's depth changed after Start: follow them.
	void LateUpdate()
	{
		if(mApplied >= 0 && wantedQueue() != mApplied) {
			Init();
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
