// Stands in for the engine's Material: a named bag of shader properties that keeps what is set.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		private Dictionary<string, float> floats = new Dictionary<string, float>();
		private Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
		private Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		// The renderer whose own copy this is (see Renderer.material).
		internal Renderer instanceOwner;

		public Material()
		{
		}

		public Material(Material source)
		{
			name = source.name;
			floats = new Dictionary<string, float>(source.floats);
			vectors = new Dictionary<string, Vector4>(source.vectors);
			textures = new Dictionary<string, Texture>(source.textures);
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public bool HasProperty(string name)
		{
			// Unlike Unity, which asks the shader, this is true only for names set on this
			// material or copied from its source.
			return floats.ContainsKey(name) || vectors.ContainsKey(name) || textures.ContainsKey(name);
		}

		public void SetFloat(string name, float value) { floats[name] = value; }
		public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0f; }

		public void SetInt(string name, int value) { floats[name] = value; }
		public int GetInt(string name) { return (int)GetFloat(name); }

		public void SetVector(string name, Vector4 value) { vectors[name] = value; }
		public Vector4 GetVector(string name) { Vector4 v; return vectors.TryGetValue(name, out v) ? v : Vector4.zero; }

		public void SetColor(string name, Color value) { vectors[name] = value; }
		public Color GetColor(string name) { return GetVector(name); }

		public void SetTexture(string name, Texture value) { textures[name] = value; }
		public Texture GetTexture(string name) { Texture t; return textures.TryGetValue(name, out t) ? t : null; }
	}
}
