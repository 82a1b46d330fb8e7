using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The Lua handlers of one window's events (event name to function name), set by
/// baselogic.setWindowEvent, with the click sound and the push animation flag.
/// </summary>
public class uievent : MonoBehaviour
{
	public Dictionary<string, string> mEventSet = new Dictionary<string, string>();
	public string clickAudio = "";
	public bool pushAnimation = false;
	public string onClickEvent;
	public string onPressEvent;
	public string onDragEvent;
	public string onSubmitEvent;
	public string onUpdateEvent;
	private bool mUpdateEvent = false;

	public void enableUpdateEvent()
	{
		mUpdateEvent = true;
	}

	void Update()
	{
		if(mUpdateEvent) {
			baselogic.fireEvent(gameObject, "OnUpdate", baselogic.getUIFullPath(gameObject));
		}
	}
}
