// Stand-in for Unity: Texture, Texture2D (pixels kept in memory), RenderTexture, Sprite and Mesh.
using System;

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
		public int anisoLevel { get; set; } = 1;
		public Vector2 texelSize { get { return new Vector2(width > 0 ? 1f / width : 0f, height > 0 ? 1f / height : 0f); } }
	}

	public class Texture2D : Texture
	{
		Color[] pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
		{
			this.format = format;
			Resize(width, height);
		}

		public TextureFormat format { get; private set; }
		/// <summary>
		/// This stub makes a new 4 by 4 texture on each read, while Unity returns one shared
		/// built-in texture.
		/// </summary>
		public static Texture2D whiteTexture { get { Texture2D texture = new Texture2D(4, 4); texture.SetPixels(Fill(16, Color.white)); return texture; } }
		public static Texture2D blackTexture { get { Texture2D texture = new Texture2D(4, 4); texture.SetPixels(Fill(16, Color.black)); return texture; } }

		static Color[] Fill(int count, Color color) { Color[] result = new Color[count]; for (int i = 0; i < count; i++) result[i] = color; return result; }

		public bool Resize(int width, int height)
		{
			base.width = width;
			base.height = height;
			pixels = new Color[Math.Max(0, width * height)];
			return true;
		}
		public Color GetPixel(int x, int y)
		{
			if (width == 0 || height == 0) return Color.clear;
			x = Mathf.Clamp(x, 0, width - 1);
			y = Mathf.Clamp(y, 0, height - 1);
			return pixels[y * width + x];
		}
		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
		}
		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
		public void SetPixels(Color[] colors) { Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }
		public Color32[] GetPixels32() { return Array.ConvertAll(pixels, c => (Color32)c); }
		public void SetPixels32(Color32[] colors) { SetPixels(Array.ConvertAll(colors, c => (Color)c)); }
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
		/// <summary>
		/// Returns true without reading the data in this stub, so the size and pixels stay as they
		/// were; Unity decodes the image into the texture.
		/// </summary>
		public bool LoadImage(byte[] data) { return true; }
		/// <summary>
		/// Gives an empty array here, not PNG bytes as in Unity.
		/// </summary>
		public byte[] EncodeToPNG() { return new byte[0]; }
		public void Compress(bool highQuality) { }
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
		public int depth { get; set; }
		public static RenderTexture active { get; set; }
		public bool Create() { return true; }
		public void Release() { }
		public bool IsCreated() { return true; }
		/// <summary>
		/// Always a new RenderTexture in this stub, where Unity reuses pooled ones;
		/// ReleaseTemporary does nothing.
		/// </summary>
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0) { return new RenderTexture(width, height, depthBuffer); }
		public static void ReleaseTemporary(RenderTexture temp) { }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect { get { return rect; } }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100f;
		public Vector4 border { get; private set; }
		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f)); } }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f, 0, Vector4.zero); }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return Create(texture, rect, pivot, pixelsPerUnit, 0, Vector4.zero); }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, Vector4 border)
		{
			Sprite sprite = new Sprite();
			sprite.texture = texture;
			sprite.rect = rect;
			sprite.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			sprite.pixelsPerUnit = pixelsPerUnit;
			sprite.border = border;
			sprite.name = texture != null ? texture.name : "";
			return sprite;
		}
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public int[] triangles { get; set; } = new int[0];
		public int vertexCount { get { return vertices.Length; } }
		public Bounds bounds { get; set; }

		public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; triangles = new int[0]; }
		public void RecalculateBounds()
		{
			if (vertices.Length == 0) { bounds = new Bounds(); return; }
			Bounds result = new Bounds(vertices[0], Vector3.zero);
			foreach (Vector3 vertex in vertices) result.Encapsulate(vertex);
			bounds = result;
		}
		/// <summary>
		/// Leaves the normals as they are, unlike Unity, which computes them from the triangles.
		/// </summary>
		public void RecalculateNormals() { }
		internal Mesh Copy()
		{
			Mesh copy = new Mesh();
			copy.name = name;
			copy.vertices = (Vector3[])vertices.Clone();
			copy.normals = (Vector3[])normals.Clone();
			copy.uv = (Vector2[])uv.Clone();
			copy.colors = (Color[])colors.Clone();
			copy.triangles = (int[])triangles.Clone();
			copy.bounds = bounds;
			return copy;
		}
	}
}
