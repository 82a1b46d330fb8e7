// Stand-in for the engine's Collider and BoxCollider (UnityEngine): the shapes Physics.Raycast tests.

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	// A box given by center and size in the collider's local space.
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}
}
