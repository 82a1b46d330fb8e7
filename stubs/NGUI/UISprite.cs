// Stand-in for NGUI 3.x's UISprite (global namespace): a widget showing one sprite of an atlas.
// MakePixelPerfect takes the sprite's size from the atlas (plus its padding), as NGUI does for simple and
// filled sprites and for sliced ones without a border; tiled sprites keep their size.
using UnityEngine;

public class UISprite : UIBasicSprite
{
	UIAtlas mAtlas;
	string mSpriteName = "";

	// Setting an atlas on a sprite without a name picks the atlas's first sprite.
	public UIAtlas atlas
	{
		get { return mAtlas; }
		set
		{
			mAtlas = value;
			if (string.IsNullOrEmpty(mSpriteName) && mAtlas != null && mAtlas.spriteList != null
				&& mAtlas.spriteList.Count > 0 && mAtlas.spriteList[0] != null)
				mSpriteName = mAtlas.spriteList[0].name;
		}
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value ?? ""; }
	}

	UISpriteData GetAtlasSprite()
	{
		return mAtlas == null ? null : mAtlas.GetSprite(mSpriteName);
	}

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (mType == Type.Tiled)
			return;
		UISpriteData sp = GetAtlasSprite();
		if (sp == null)
			return;
		if (mType == Type.Simple || mType == Type.Filled || !sp.hasBorder) {
			int w = sp.width + sp.paddingLeft + sp.paddingRight;
			int h = sp.height + sp.paddingTop + sp.paddingBottom;
			if (w != mWidth || h != mHeight) {
				SetDimensionsRaw(w, h);
				OnDimensionsChanged();
			}
		}
	}
}
