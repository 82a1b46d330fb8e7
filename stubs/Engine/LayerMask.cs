// Stand-in for the engine's LayerMask (UnityEngine): a layer bit mask, and the project's layer names.
// Built-in layers as in the engine; the project's user layers (from its layer settings) get fixed numbers:
// 8 = scene (ground and obstacles), 9 = actor (objects that can be tapped; the hit test's mask 0x200,
// and the ground probes use ~0x200), 10 = CG, 11 = uicg.

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] names = new string[32];

		static LayerMask()
		{
			names[0] = "Default";
			names[1] = "TransparentFX";
			names[2] = "Ignore Raycast";
			names[4] = "Water";
			names[5] = "UI";
			names[8] = "scene";
			names[9] = "actor";
			names[10] = "CG";
			names[11] = "uicg";
		}

		int m_Mask;

		public int value
		{
			get { return m_Mask; }
			set { m_Mask = value; }
		}

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask m = new LayerMask();
			m.m_Mask = intVal;
			return m;
		}

		// -1 for an unknown name, as the engine does.
		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < names.Length; i++)
				if (names[i] != null && names[i] == layerName)
					return i;
			return -1;
		}
	}
}
