// Stand-in for the engine's RenderSettings, LightmapSettings and LightmapData (UnityEngine): plain holders.

namespace UnityEngine
{
	/// <summary>
	/// Setting fog, ambientLight or skybox here changes no rendering in this stub, whereas the
	/// engine applies these values when it draws.
	/// </summary>
	public sealed class RenderSettings
	{
		public static bool fog { get; set; }
		public static Color fogColor { get; set; }
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; } = 300f;
		public static Color ambientLight { get; set; }
		public static float haloStrength { get; set; }
		public static float flareStrength { get; set; }
		public static float flareFadeSpeed { get; set; } = 3f;
		public static Material skybox { get; set; }
	}

	public sealed class LightmapData
	{
		public Texture2D lightmapFar { get; set; }
		public Texture2D lightmapNear { get; set; }
	}

	public sealed class LightmapSettings
	{
		public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
	}
}
