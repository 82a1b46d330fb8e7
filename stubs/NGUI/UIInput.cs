// Stand-in for NGUI 3.x's UIInput (global namespace): a text input holding its value (there is no
// keyboard: a test sets value, then UICamera.Submit(go) sends OnSubmit).
using UnityEngine;

public class UIInput : MonoBehaviour
{
	string mValue = "";

	public string value
	{
		get { return mValue; }
		set { mValue = value ?? ""; }
	}
}
