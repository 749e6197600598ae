// Stand-in for Unity: Material and Shader (named properties kept; nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		readonly Dictionary<string, object> properties = new Dictionary<string, object>();

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			if (source == null) return;
			shader = source.shader;
			name = source.name;
			renderQueue = source.renderQueue;
			foreach (KeyValuePair<string, object> property in source.properties) properties[property.Key] = property.Value;
		}
		/// <summary>
		/// Ignores contents and leaves shader null, whereas Unity's constructor of this form built
		/// a shader from the given source text.
		/// </summary>
		public Material(string contents) { }

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return Get("_MainTex_Scale", Vector2.one); } set { properties["_MainTex_Scale"] = value; } }

		T Get<T>(string name, T fallback)
		{
			object value;
			return properties.TryGetValue(name, out value) && value is T ? (T)value : fallback;
		}

		/// <summary>
		/// Unity answers from the shader's declared properties. Here a name counts only after a Set
		/// call or a copy, so a fresh material reports false for every name.
		/// </summary>
		public bool HasProperty(string propertyName) { return properties.ContainsKey(propertyName); }
		public bool HasProperty(int nameID) { return HasProperty(Shader.NameOf(nameID)); }
		public void SetColor(string propertyName, Color color) { properties[propertyName] = color; }
		public void SetColor(int nameID, Color color) { SetColor(Shader.NameOf(nameID), color); }
		public Color GetColor(string propertyName) { return Get(propertyName, Color.white); }
		public Color GetColor(int nameID) { return GetColor(Shader.NameOf(nameID)); }
		public void SetFloat(string propertyName, float value) { properties[propertyName] = value; }
		public void SetFloat(int nameID, float value) { SetFloat(Shader.NameOf(nameID), value); }
		public float GetFloat(string propertyName) { return Get(propertyName, 0f); }
		public float GetFloat(int nameID) { return GetFloat(Shader.NameOf(nameID)); }
		public void SetInt(string propertyName, int value) { properties[propertyName] = (float)value; }
		public int GetInt(string propertyName) { return (int)GetFloat(propertyName); }
		public void SetVector(string propertyName, Vector4 vector) { properties[propertyName] = vector; }
		public void SetVector(int nameID, Vector4 vector) { SetVector(Shader.NameOf(nameID), vector); }
		public Vector4 GetVector(string propertyName) { return Get(propertyName, Vector4.zero); }
		public void SetTexture(string propertyName, Texture texture) { properties[propertyName] = texture; }
		public void SetTexture(int nameID, Texture texture) { SetTexture(Shader.NameOf(nameID), texture); }
		public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }
		public Texture GetTexture(int nameID) { return GetTexture(Shader.NameOf(nameID)); }
		public void SetTextureOffset(string propertyName, Vector2 offset) { properties[propertyName + "_Offset"] = offset; }
		public Vector2 GetTextureOffset(string propertyName) { return Get(propertyName + "_Offset", Vector2.zero); }
		public void SetTextureScale(string propertyName, Vector2 scale) { properties[propertyName + "_Scale"] = scale; }
		public void EnableKeyword(string keyword) { properties["keyword " + keyword] = true; }
		public void DisableKeyword(string keyword) { properties.Remove("keyword " + keyword); }
	}

	public class Shader : Object
	{
		static readonly List<string> propertyNames = new List<string>();

		/// <summary>
		/// Never returns null here whatever the name, unlike Unity, which returns null for a shader
		/// it cannot find.
		/// </summary>
		public static Shader Find(string name) { Shader shader = new Shader(); shader.name = name; return shader; }

		public static int PropertyToID(string name)
		{
			int id = propertyNames.IndexOf(name);
			if (id < 0) { propertyNames.Add(name); id = propertyNames.Count - 1; }
			return id;
		}
		internal static string NameOf(int nameID) { return nameID >= 0 && nameID < propertyNames.Count ? propertyNames[nameID] : "#" + nameID; }

		public bool isSupported { get { return true; } }
		public static void WarmupAllShaders() { }
	}
}
