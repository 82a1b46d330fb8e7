// Stand-in for the engine's ScriptableObject (UnityEngine): the base of data assets (actorfile, effectasset,
// sceneasset, lightmapasset, StringHolder ...). The bundle loader creates them by type name and sets their
// public fields.
namespace UnityEngine
{
	public class ScriptableObject : Object
	{
	}
}
