// Stand-in for the engine's Renderer, MeshRenderer, SkinnedMeshRenderer, TrailRenderer and SkinQuality
// (UnityEngine): holders of what is set on them; nothing is drawn. As in the engine, reading
// materials gives this renderer its own copies of the shared materials (made once).

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] m_Materials = new Material[0];

		public bool enabled { get; set; } = true;
		public bool castShadows { get; set; } = true;
		public bool receiveShadows { get; set; } = true;

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				Material[] a = m_Materials.Length == 0 ? new Material[1] : (Material[])m_Materials.Clone();
				a[0] = value;
				m_Materials = a;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; }
		}

		public Material[] materials
		{
			get
			{
				// a new array each time: the array may be shared with a copy made by Instantiate
				Material[] a = new Material[m_Materials.Length];
				for (int i = 0; i < a.Length; i++)
					a[i] = OwnCopy(m_Materials[i]);
				m_Materials = a;
				return (Material[])a.Clone();
			}
			set { sharedMaterials = value; }
		}

		Material OwnCopy(Material m)
		{
			if (m == null || m.instanceOwner == this)
				return m;
			Material copy = new Material(m);
			copy.name = m.name + " (Instance)";
			copy.instanceOwner = this;
			return copy;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public enum SkinQuality
	{
		Auto = 0,
		Bone1 = 1,
		Bone2 = 2,
		Bone4 = 4
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Transform[] bones { get; set; } = new Transform[0];
		public Mesh sharedMesh { get; set; }
		public SkinQuality quality { get; set; } = SkinQuality.Auto;
	}

	public class TrailRenderer : Renderer
	{
	}
}
