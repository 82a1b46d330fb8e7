// Stand-in for NGUI 3.x's UIRect (global namespace): the common base of widgets and panels.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public GameObject cachedGameObject
	{
		get { return gameObject; }
	}

	public abstract float alpha { get; set; }
}
