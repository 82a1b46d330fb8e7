// Stand-in for the engine's Material and Shader (UnityEngine): art placeholders. A Material keeps the
// shader and the properties set on it (mainTexture is "_MainTex", color is "_Color"); Shader.Find
// answers from a registry by name, so one name always gives the same Shader.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> registry = new Dictionary<string, Shader>();

		public static Shader Find(string name)
		{
			if (name == null)
				return null;
			Shader s;
			if (!registry.TryGetValue(name, out s) || s == null) {
				s = new Shader();
				s.name = name;
				registry[name] = s;
			}
			return s;
		}
	}

	public class Material : Object
	{
		Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
		int m_RenderQueue = -1;

		// the renderer that made this material as its own copy (see Renderer.materials)
		internal Renderer instanceOwner;

		public Material()
		{
		}

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			if (source == null)
				return;
			name = source.name;
			shader = source.shader;
			m_Colors = new Dictionary<string, Color>(source.m_Colors);
			m_Floats = new Dictionary<string, float>(source.m_Floats);
			m_Textures = new Dictionary<string, Texture>(source.m_Textures);
			m_Vectors = new Dictionary<string, Vector4>(source.m_Vectors);
			m_RenderQueue = source.m_RenderQueue;
		}

		public Shader shader { get; set; }

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		// 2000 (the engine's geometry queue) until set
		public int renderQueue
		{
			get { return m_RenderQueue >= 0 ? m_RenderQueue : 2000; }
			set { m_RenderQueue = value; }
		}

		public void SetColor(string propertyName, Color color) { m_Colors[propertyName] = color; }
		public void SetFloat(string propertyName, float value) { m_Floats[propertyName] = value; }
		public void SetTexture(string propertyName, Texture texture) { m_Textures[propertyName] = texture; }
		public void SetVector(string propertyName, Vector4 vector) { m_Vectors[propertyName] = vector; }

		Color GetColor(string propertyName)
		{
			Color c;
			return m_Colors.TryGetValue(propertyName, out c) ? c : new Color(0f, 0f, 0f, 0f);
		}

		public float GetFloat(string propertyName)
		{
			float f;
			return m_Floats.TryGetValue(propertyName, out f) ? f : 0f;
		}

		Texture GetTexture(string propertyName)
		{
			Texture t;
			return m_Textures.TryGetValue(propertyName, out t) ? t : null;
		}
	}
}
