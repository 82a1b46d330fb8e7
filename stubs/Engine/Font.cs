// Stand-in for the engine's Font, FontStyle and CharacterInfo (UnityEngine): a dynamic font placeholder
// that answers GetCharacterInfo with a width per character: round(size / 2) (halves rounded up) for
// narrow characters, size for wide ones (CJK and full-width forms). Size 0 means the font's size, 16.
using System;

namespace UnityEngine
{
	public enum FontStyle
	{
		Normal = 0,
		Bold = 1,
		Italic = 2,
		BoldAndItalic = 3
	}

	public struct CharacterInfo
	{
		public int index;
		public float width;
		public int size;
		public FontStyle style;
	}

	public class Font : Object
	{
		const int defaultSize = 16;
		Material m_Material;

		// A font always has a material with its glyph texture; a blank one is made if none was set.
		public Material material
		{
			get
			{
				if (m_Material == null) {
					m_Material = new Material(Shader.Find("UI/Default Font"));
					m_Material.name = "Font Material";
					m_Material.mainTexture = new Texture2D(256, 256) { name = "Font Texture" };
				}
				return m_Material;
			}
			set { m_Material = value; }
		}

		public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal)
		{
		}

		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
		{
			if (size <= 0)
				size = defaultSize;
			info = new CharacterInfo();
			info.index = ch;
			info.size = size;
			info.style = style;
			info.width = IsWide(ch) ? size : (float)Math.Round(size * 0.5, MidpointRounding.AwayFromZero);
			return true;
		}

		static bool IsWide(char ch)
		{
			return (ch >= 0x1100 && ch <= 0x115F)
				|| (ch >= 0x2E80 && ch <= 0xA4CF)
				|| (ch >= 0xAC00 && ch <= 0xD7A3)
				|| (ch >= 0xF900 && ch <= 0xFAFF)
				|| (ch >= 0xFE30 && ch <= 0xFE4F)
				|| (ch >= 0xFF00 && ch <= 0xFF60)
				|| (ch >= 0xFFE0 && ch <= 0xFFE6);
		}
	}
}
