/*
 * Wraps a child named "content" that carries an NGUI UIPanel and UIScrollView, with setters for
 * size, clipping, scroll direction and position, and lookups that return a hierarchy path for the
 * centered item.
 */
using UnityEngine;

public class uiview : MonoBehaviour {
	GameObject content;
	void Awake () 
	{
		// Every other method reads content, so Awake must find the child before any of them run.
		content = transform.FindChild("content").gameObject;
	}
	
	public GameObject getContainer()
	{
		return content;
	}

	public void setContentSize(int width, int height)
	{
		UIWidget w = GetComponent<UIWidget>();
		w.width = width;
		w.height = height;
		
		UIPanel panel = content.GetComponent<UIPanel>();
		// The centre is offset by half the size, so the panel's top-left corner sits at the
		// origin; 400 by 300 gives the centre (200, -150).
		panel.SetRect(width/2f, -height/2f, width, height);
	}
		
	public void setContentCliping(float posX, float posY, float width, float height)
	{
		UIPanel panel = content.GetComponent<UIPanel>();
		panel.SetRect(posX, posY, width, height);
	}
	
	public void setMovement(string type)
	{
		UIScrollView scroll = content.GetComponent<UIScrollView>();
		// Any string other than "horz" or "vert" leaves the movement unchanged.
		if (type == "horz")
		{
			scroll.movement = UIScrollView.Movement.Horizontal;
		}
		if (type == "vert")
		{
			scroll.movement = UIScrollView.Movement.Vertical;
		}
	}
	
	public void setPosition(float posX, float posY, float posZ)
	{
		UIScrollView scroll = content.GetComponent<UIScrollView>();
		Vector3 pos = new Vector3(posX, posY, posZ);
		scroll.MoveRelative(pos);
	}
	public void setPositionWithTween(float posX, float posY, float posZ)
    {
        UIScrollView scroll = content.GetComponent<UIScrollView>();
        Vector3 pos = new Vector3(posX, posY, posZ);
        // Springs the panel to pos as a target with strength 10, whereas setPosition moves it
        // instantly by a relative offset.
        SpringPanel.Begin(scroll.panel.cachedGameObject, pos, 10);
    }
	public void resetPosition()
	{
		UIScrollView scroll = content.GetComponent<UIScrollView>();
		scroll.ResetPosition();
	}
	public void centerOnChild(Transform child)
	{
		UIScrollView scroll = content.GetComponent<UIScrollView>();
		if (scroll.centerOnChild != null)
		{
			scroll.centerOnChild.CenterOn(child);
		}
	}
	public string getViewCenterObj()
	{
		string name = string.Empty;
		UIScrollView scroll = content.GetComponent<UIScrollView>();
		if(scroll.centerOnChild != null && scroll.centerOnChild.centeredObject != null)
		{
			GameObject obj = scroll.centerOnChild.centeredObject;
			name = scroll.centerOnChild.centeredObject.name;
			// Walks up to the root, adding each parent's name in front, so item under grid under
			// root yields "root/grid/item".
			while(obj.transform.parent != null)
			{
				obj = obj.transform.parent.gameObject;
				name = obj.name + "/" + name;
			}
		}
		return name;
	}
	public string getGridCenterObj()
	{
		string name = string.Empty;
		UIScrollView scroll = content.GetComponent<UIScrollView>();
		if(scroll.centerOnChild != null && scroll.centerOnChild.centeredObject != null)
		{
			//在view中心的item,拿到grid
			GameObject obj = scroll.centerOnChild.gameObject.transform.GetChild(0).gameObject;
			name = scroll.centerOnChild.centeredObject.name;
			while(obj.transform.parent != null)
			{
				obj = obj.transform.parent.gameObject;
				name = obj.name + "/" + name;
			}
		}
		return name;
	}
}
