// Stand-in for Unity: Image and RawImage (which sprite/texture, fill and size; nothing is drawn).
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

		Sprite m_Sprite;
		Sprite m_OverrideSprite;
		float m_FillAmount = 1f;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { if (m_Sprite == value) return; m_Sprite = value; SetAllDirty(); }
		}

		/// <summary>Shown instead of sprite while set.</summary>
		public Sprite overrideSprite
		{
			get { return m_OverrideSprite == null ? sprite : m_OverrideSprite; }
			set { if (m_OverrideSprite == value) return; m_OverrideSprite = value; SetAllDirty(); }
		}

		public Type type { get; set; }
		public FillMethod fillMethod { get; set; } = FillMethod.Radial360;
		public int fillOrigin { get; set; }
		public bool fillClockwise { get; set; } = true;
		public bool preserveAspect { get; set; }

		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); }
		}

		public override Texture mainTexture { get { return overrideSprite != null ? overrideSprite.texture : base.mainTexture; } }

		/// <summary>Sizes the rect to the sprite's pixel size.</summary>
		public override void SetNativeSize()
		{
			if (overrideSprite == null || rectTransform == null) return;
			rectTransform.anchorMax = rectTransform.anchorMin;
			// Takes the sprite rect's pixel size as it is, while Unity divides it by the sprite's
			// pixels per unit over the canvas reference pixels per unit.
			rectTransform.sizeDelta = new Vector2(overrideSprite.rect.width, overrideSprite.rect.height);
			SetAllDirty();
		}
	}

	public class RawImage : MaskableGraphic
	{
		Texture m_Texture;
		Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

		public Texture texture
		{
			get { return m_Texture; }
			set { if (m_Texture == value) return; m_Texture = value; SetAllDirty(); }
		}

		public Rect uvRect
		{
			get { return m_UVRect; }
			set { m_UVRect = value; SetVerticesDirty(); }
		}

		public override Texture mainTexture { get { return m_Texture; } }

		/// <summary>Sizes the rect to the shown part of the texture.</summary>
		public override void SetNativeSize()
		{
			if (m_Texture == null || rectTransform == null) return;
			rectTransform.anchorMax = rectTransform.anchorMin;
			rectTransform.sizeDelta = new Vector2(m_Texture.width * m_UVRect.width, m_Texture.height * m_UVRect.height);
			SetAllDirty();
		}
	}
}
