// Stand-in for the engine's Mesh and CombineInstance (UnityEngine): a mesh is a placeholder that knows
// its number of submeshes; CombineMeshes gives one submesh per combine instance (or one in all when
// mergeSubMeshes is true).

namespace UnityEngine
{
	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public int subMeshIndex { get; set; }
	}

	public class Mesh : Object
	{
		public int subMeshCount { get; set; } = 1;

		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			int n = combine != null ? combine.Length : 0;
			subMeshCount = mergeSubMeshes ? 1 : n;
		}
	}
}
