// Stand-in for NGUI 3.x's UIAtlas and UISpriteData (global namespace): an atlas is a list of named sprite
// rectangles (the texture itself is not modelled). Bundle content fills the public list `spriteList`:
//     + UIAtlas spriteList=[{name=btn x=0 y=0 width=64 height=32} {name=icon width=40 height=40}]
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class UISpriteData
{
	public string name = "Sprite";
	public int x = 0;
	public int y = 0;
	public int width = 0;
	public int height = 0;

	public int borderLeft = 0;
	public int borderRight = 0;
	public int borderTop = 0;
	public int borderBottom = 0;

	public int paddingLeft = 0;
	public int paddingRight = 0;
	public int paddingTop = 0;
	public int paddingBottom = 0;

	internal bool hasBorder
	{
		get { return (borderLeft | borderRight | borderTop | borderBottom) != 0; }
	}
}

public class UIAtlas : MonoBehaviour
{
	public List<UISpriteData> spriteList = new List<UISpriteData>();

	// The sprite of that exact name, or null.
	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name) || spriteList == null)
			return null;
		for (int i = 0; i < spriteList.Count; i++) {
			UISpriteData s = spriteList[i];
			if (s != null && s.name == name)
				return s;
		}
		return null;
	}
}
