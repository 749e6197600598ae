// Stand-in for Unity: UnityEngine.Sprites.DataUtility (a sprite's UVs and padding from its rect).
namespace UnityEngine.Sprites
{
	public static class DataUtility
	{
		/// <summary>The sprite's rect as fractions of its texture: (xMin, yMin, xMax, yMax).</summary>
		public static Vector4 GetOuterUV(Sprite sprite)
		{
			if (sprite == null || sprite.texture == null) return new Vector4(0f, 0f, 1f, 1f);
			Rect r = sprite.rect;
			float w = sprite.texture.width, h = sprite.texture.height;
			return new Vector4(r.xMin / w, r.yMin / h, r.xMax / w, r.yMax / h);
		}

		/// <summary>Sprites are not tightly packed in the stand-in, so there is no padding.</summary>
		public static Vector4 GetPadding(Sprite sprite) { return Vector4.zero; }
	}
}
