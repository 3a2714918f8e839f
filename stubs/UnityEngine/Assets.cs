// Stands in for UnityEngine's asset objects: TextAsset, Texture, Texture2D, Material, Shader, Font, AudioClip (blank art that keeps its state).
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] m_Bytes;
		internal TextAsset(string name, byte[] bytes) { this.name = name; m_Bytes = bytes; }
		// 去掉 UTF-8 的 BOM
		public string text { get { return Encoding.UTF8.GetString(m_Bytes).TrimStart('\uFEFF'); } }
		public byte[] bytes { get { return m_Bytes; } }
		public override string ToString() { return text; }
	}

	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_All = new Dictionary<string, Shader>();
		public static Shader Find(string name)
		{
			Shader s;
			// Any name yields a shader, created and cached on first use, whereas Unity returns
			// null for a shader it cannot find.
			if (!s_All.TryGetValue(name, out s)) { s = new Shader(); s.name = name; s_All[name] = s; }
			return s;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			shader = source.shader;
			foreach (KeyValuePair<string, float> kv in source.m_Floats) m_Floats[kv.Key] = kv.Value;
		}
		public Shader shader { get; set; }
		public void SetFloat(string propertyName, float value) { m_Floats[propertyName] = value; }
		public float GetFloat(string propertyName) { float v; return m_Floats.TryGetValue(propertyName, out v) ? v : 0f; }
	}

	public class Font : Object
	{
	}

	public class AudioClip : Object
	{
	}
}
