// Stand-in for NGUI 3.x's UIFont (global namespace): a font prefab. Bundle content may set `dynamicFont`
// (the engine Font it wraps, e.g. dynamicFont=@WRHT); a UIFont without one is a bitmap font, whose glyphs a
// label measures as half its font size for narrow characters and the full size for wide (CJK) ones.
using UnityEngine;

public class UIFont : MonoBehaviour
{
	public Font dynamicFont;
}
