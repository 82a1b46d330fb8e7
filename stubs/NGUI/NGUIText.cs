// Stand-in for NGUI 3.x's NGUIText (global namespace): the text alignment enum (NGUI's member order: scripts
// pass numbers) and the stand-in's own text measuring used by UILabel: NGUI markup removal and line
// wrapping by glyph widths.
using System;
using System.Collections.Generic;
using System.Text;

public static class NGUIText
{
	public enum Alignment
	{
		Automatic,
		Left,
		Center,
		Right,
		Justified,
	}

	static readonly string[] s_tags = {
		"-", "b", "i", "u", "s", "c", "/b", "/i", "/u", "/s", "/c", "sub", "sup", "/sub", "/sup", "/url",
	};

	// The text as printed when NGUI markup is on: [RRGGBB], [RRGGBBAA], [-], [b] [i] [u] [s] [c] [sub] [sup],
	// [url=...] and their closing tags are not drawn.
	internal static string StripSymbols(string text)
	{
		if (string.IsNullOrEmpty(text) || text.IndexOf('[') < 0)
			return text;
		StringBuilder sb = new StringBuilder(text.Length);
		int i = 0;
		while (i < text.Length) {
			if (text[i] == '[') {
				int close = text.IndexOf(']', i + 1);
				if (close > i && IsSymbol(text.Substring(i + 1, close - i - 1))) {
					i = close + 1;
					continue;
				}
			}
			sb.Append(text[i]);
			i++;
		}
		return sb.ToString();
	}

	static bool IsSymbol(string inner)
	{
		for (int i = 0; i < s_tags.Length; i++)
			if (inner == s_tags[i])
				return true;
		if (inner.StartsWith("url=", StringComparison.Ordinal))
			return true;
		if (inner.Length != 6 && inner.Length != 8)
			return false;
		for (int i = 0; i < inner.Length; i++)
			if (!Uri.IsHexDigit(inner[i]))
				return false;
		return true;
	}

	// Lays the text out in lines no wider than maxWidth (a '\n' always starts a line; a line breaks after
	// its last blank, or else before the character that does not fit) and keeps at most maxLines lines.
	// Returns the number of lines kept; widest is the width of the widest of them.
	internal static int Wrap(string text, Func<char, float> glyphWidth, float maxWidth, int maxLines, out float widest)
	{
		widest = 0f;
		if (string.IsNullOrEmpty(text))
			return 0;
		int lines = 0;
		float kept = 0f;
		List<char> chars = new List<char>();
		List<float> widths = new List<float>();
		float lineWidth = 0f;
		for (int i = 0; i <= text.Length && lines < maxLines; i++) {
			if (i == text.Length || text[i] == '\n') {
				lines++;
				kept = Math.Max(kept, lineWidth);
				chars.Clear();
				widths.Clear();
				lineWidth = 0f;
				continue;
			}
			char c = text[i];
			if (c == '\r')
				continue;
			float w = glyphWidth(c);
			bool dropped = false;
			while (chars.Count > 0 && lineWidth + w > maxWidth && lines < maxLines) {
				int blank = chars.LastIndexOf(' ');
				if (c == ' ' || blank <= 0) {
					// the line ends here; a blank at the break is not printed
					lines++;
					kept = Math.Max(kept, lineWidth);
					chars.Clear();
					widths.Clear();
					lineWidth = 0f;
					dropped = c == ' ';
				} else {
					// the last word moves down to the next line
					float head = 0f;
					for (int k = 0; k < blank; k++)
						head += widths[k];
					lines++;
					kept = Math.Max(kept, head);
					chars.RemoveRange(0, blank + 1);
					widths.RemoveRange(0, blank + 1);
					lineWidth = 0f;
					for (int k = 0; k < widths.Count; k++)
						lineWidth += widths[k];
				}
			}
			if (lines >= maxLines)
				break;
			if (dropped)
				continue;
			chars.Add(c);
			widths.Add(w);
			lineWidth += w;
		}
		widest = kept;
		return lines;
	}

	// Wide (CJK and full-width) characters.
	internal static bool IsWide(char c)
	{
		return c >= 0x1100 && !(c >= 0xD800 && c <= 0xDFFF) && !(c >= 0xFF61 && c <= 0xFFDC);
	}
}
