// Stand-in for NGUI 3.x's UILabel (global namespace): a text widget. It holds what is set on it and computes
// printedSize from the font's glyph widths (Font.GetCharacterInfo at the label's font size) and the text:
// width = the widest printed line, height = lines x (fontSize + spacingY). NGUI markup is not printed when
// supportEncoding is on. Overflow as in NGUI: ShrinkContent wraps at the width and lowers the font size
// until the lines fit the height; ClampContent wraps at the width and drops the lines that do not fit the
// height; ResizeFreely does not wrap and takes the printed size as its size; ResizeHeight wraps at the
// width and takes the printed height. The enums keep NGUI's member order (scripts pass numbers).
using System;
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Effect
	{
		None,
		Shadow,
		Outline,
	}

	public enum Overflow
	{
		ShrinkContent,
		ClampContent,
		ResizeFreely,
		ResizeHeight,
	}

	Font mTrueTypeFont;
	UIFont mFont;
	string mText = "";
	int mFontSize = 16;
	Effect mEffectStyle = Effect.None;
	Overflow mOverflow = Overflow.ShrinkContent;
	NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;
	int mSpacingY = 0;
	bool mEncoding = true;
	Vector2 mPrinted = Vector2.zero;

	public string text
	{
		get { return mText; }
		set
		{
			mText = value ?? "";
			Process();
		}
	}

	// A label prints with either a dynamic (true type) font or a bitmap font: setting one clears the other.
	public Font trueTypeFont
	{
		get
		{
			if (mTrueTypeFont != null)
				return mTrueTypeFont;
			return mFont != null ? mFont.dynamicFont : null;
		}
		set
		{
			mTrueTypeFont = value;
			if (value != null)
				mFont = null;
			Process();
		}
	}

	public UIFont bitmapFont
	{
		get { return mFont; }
		set
		{
			mFont = value;
			if (value != null)
				mTrueTypeFont = null;
			Process();
		}
	}

	// 0..256, as NGUI keeps it.
	public int fontSize
	{
		get { return mFontSize; }
		set
		{
			mFontSize = Mathf.Clamp(value, 0, 256);
			Process();
		}
	}

	public Effect effectStyle
	{
		get { return mEffectStyle; }
		set { mEffectStyle = value; }
	}

	public Overflow overflowMethod
	{
		get { return mOverflow; }
		set
		{
			mOverflow = value;
			Process();
		}
	}

	public NGUIText.Alignment alignment
	{
		get { return mAlignment; }
		set { mAlignment = value; }
	}

	public int spacingY
	{
		get { return mSpacingY; }
		set
		{
			mSpacingY = value;
			Process();
		}
	}

	public bool supportEncoding
	{
		get { return mEncoding; }
		set
		{
			mEncoding = value;
			Process();
		}
	}

	public Vector2 printedSize
	{
		get
		{
			Process();
			return mPrinted;
		}
	}

	protected override void OnDimensionsChanged()
	{
		Process();
	}

	// Grows the rectangle so that the text fits without wrapping (a ResizeHeight label keeps its width).
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (mOverflow != Overflow.ResizeFreely) {
			Func<char, float> glyph = GlyphWidths(mFontSize);
			string s = PrintedText();
			if (glyph != null && !string.IsNullOrEmpty(s)) {
				float maxWidth = mOverflow == Overflow.ResizeHeight ? mWidth : float.MaxValue;
				float widest;
				int lines = NGUIText.Wrap(s, glyph, maxWidth, int.MaxValue, out widest);
				int w = Mathf.Max(mWidth, Mathf.CeilToInt(widest));
				int h = Mathf.Max(mHeight, Mathf.CeilToInt(lines * (float)(mFontSize + mSpacingY)));
				SetDimensionsRaw(w, h);
			}
		}
		Process();
	}

	string PrintedText()
	{
		return mEncoding ? NGUIText.StripSymbols(mText) : mText;
	}

	// The glyph width function at the given size, or null when the label has no font.
	Func<char, float> GlyphWidths(int size)
	{
		Font f = trueTypeFont;
		if (f != null) {
			return delegate(char c) {
				CharacterInfo info;
				return f.GetCharacterInfo(c, out info, size, FontStyle.Normal) ? info.width : 0f;
			};
		}
		if (mFont != null) {
			float narrow = Mathf.Round(size * 0.5f);
			return delegate(char c) {
				return NGUIText.IsWide(c) ? size : narrow;
			};
		}
		return null;
	}

	int MaxLines(int size)
	{
		int lineHeight = size + mSpacingY;
		if (lineHeight <= 0)
			return int.MaxValue;
		return Mathf.Max(1, (mHeight + mSpacingY) / lineHeight);
	}

	// Lays the text out as the overflow method says and updates printedSize (and the size, for the
	// resizing methods).
	void Process()
	{
		string s = PrintedText();
		Func<char, float> glyph = GlyphWidths(mFontSize);
		if (glyph == null || string.IsNullOrEmpty(s)) {
			mPrinted = Vector2.zero;
			return;
		}
		Font f = trueTypeFont;
		if (f != null)
			f.RequestCharactersInTexture(s, mFontSize, FontStyle.Normal);
		float widest;
		int lines;
		int size = mFontSize;
		switch (mOverflow) {
		case Overflow.ResizeFreely:
			lines = NGUIText.Wrap(s, glyph, float.MaxValue, int.MaxValue, out widest);
			mPrinted = new Vector2(widest, lines * (float)(size + mSpacingY));
			SetDimensionsRaw(Mathf.CeilToInt(mPrinted.x), Mathf.CeilToInt(mPrinted.y));
			break;
		case Overflow.ResizeHeight:
			lines = NGUIText.Wrap(s, glyph, mWidth, int.MaxValue, out widest);
			mPrinted = new Vector2(widest, lines * (float)(size + mSpacingY));
			SetDimensionsRaw(mWidth, Mathf.CeilToInt(mPrinted.y));
			break;
		case Overflow.ClampContent:
			lines = NGUIText.Wrap(s, glyph, mWidth, MaxLines(size), out widest);
			mPrinted = new Vector2(widest, lines * (float)(size + mSpacingY));
			break;
		default:
			for (;;) {
				lines = NGUIText.Wrap(s, glyph, mWidth, int.MaxValue, out widest);
				if (lines <= MaxLines(size) || size <= 1)
					break;
				size--;
				glyph = GlyphWidths(size);
			}
			lines = NGUIText.Wrap(s, glyph, mWidth, MaxLines(size), out widest);
			mPrinted = new Vector2(widest, lines * (float)(size + mSpacingY));
			break;
		}
	}
}
