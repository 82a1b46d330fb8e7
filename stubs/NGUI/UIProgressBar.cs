// Stand-in for NGUI 3.x's UIProgressBar (global namespace): holds its value, kept within 0..1.
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set { mValue = Mathf.Clamp01(value); }
	}
}
