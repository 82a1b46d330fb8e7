// Stand-in for the engine's Animator, AnimatorStateInfo and RuntimeAnimatorController (UnityEngine):
// no animation is evaluated; the Animator records the state last played or cross-faded and the
// parameters set on it. State hashes are of the full path "Base Layer.<state>", as the engine's
// nameHash is; StringToHash is a CRC-32 of the UTF-8 name.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
	}

	public struct AnimatorStateInfo
	{
		int m_NameHash;

		internal AnimatorStateInfo(int nameHash)
		{
			m_NameHash = nameHash;
		}

		public int nameHash { get { return m_NameHash; } }
	}

	public class Animator : Behaviour
	{
		RuntimeAnimatorController m_Controller;
		int m_StateHash;
		Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
		Dictionary<int, int> m_Ints = new Dictionary<int, int>();

		// Changing the controller starts over: no state played yet, parameters cleared.
		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return m_Controller; }
			set
			{
				m_Controller = value;
				m_StateHash = 0;
				m_Bools.Clear();
				m_Ints.Clear();
			}
		}

		public void Play(string stateName)
		{
			m_StateHash = StateHash(stateName);
		}

		public void CrossFade(string stateName, float transitionDuration)
		{
			m_StateHash = StateHash(stateName);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo(m_StateHash);
		}

		public void SetBool(string name, bool value) { m_Bools[StringToHash(name)] = value; }
		public bool GetBool(string name)
		{
			bool v;
			return m_Bools.TryGetValue(StringToHash(name), out v) && v;
		}

		public void SetInteger(string name, int value) { m_Ints[StringToHash(name)] = value; }
		public int GetInteger(string name)
		{
			int v;
			return m_Ints.TryGetValue(StringToHash(name), out v) ? v : 0;
		}

		static int StateHash(string stateName)
		{
			if (stateName == null)
				return 0;
			return StringToHash(stateName.Contains(".") ? stateName : "Base Layer." + stateName);
		}

		public static int StringToHash(string name)
		{
			if (name == null)
				return 0;
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in Encoding.UTF8.GetBytes(name)) {
				crc ^= b;
				for (int k = 0; k < 8; k++)
					crc = (crc & 1u) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
			}
			return (int)~crc;
		}
	}
}
