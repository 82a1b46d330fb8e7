// Stand-in for NGUI 3.x's UIGrid (global namespace): Reposition (also run at start) lays the active
// children out in cells of cellWidth x cellHeight, in child order, from the top-left: along a row
// (Horizontal) or a column (Vertical), starting a new one after maxPerLine children (0 = no limit).
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;

	void Start()
	{
		Reposition();
	}

	public void Reposition()
	{
		Transform t = transform;
		int along = 0;
		int across = 0;
		for (int i = 0; i < t.childCount; i++) {
			Transform child = t.GetChild(i);
			if (hideInactive && !child.gameObject.activeSelf)
				continue;
			float z = child.localPosition.z;
			if (arrangement == Arrangement.Horizontal)
				child.localPosition = new Vector3(cellWidth * along, -cellHeight * across, z);
			else
				child.localPosition = new Vector3(cellWidth * across, -cellHeight * along, z);
			if (++along >= maxPerLine && maxPerLine > 0) {
				along = 0;
				across++;
			}
		}
	}
}
