// Stand-in for the engine's TextAsset (UnityEngine): a text file held in an asset bundle. The bundle loader
// (AssetBundle.cs) fills it from a `@asset TextAsset <name> <<DELIM` block.

namespace UnityEngine
{
	public class TextAsset : Object
	{
		private string content = "";

		public string text { get { return content; } }

		internal void SetText(string value)
		{
			content = value ?? "";
		}
	}
}
