// Stand-in for Unity: Graphic, MaskableGraphic and UIVertex (state only; no geometry is built).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		Color m_Color = Color.white;
		Material m_Material;
		RectTransform m_RectTransform;

		public virtual Color color
		{
			get { return m_Color; }
			set { if (m_Color == value) return; m_Color = value; SetVerticesDirty(); }
		}

		public bool raycastTarget { get; set; } = true;

		public virtual Material material
		{
			get { return m_Material; }
			set { if (m_Material == value) return; m_Material = value; SetMaterialDirty(); }
		}

		public virtual Texture mainTexture { get { return m_Material != null ? m_Material.mainTexture : null; } }

		public RectTransform rectTransform
		{
			get { return m_RectTransform != null ? m_RectTransform : (m_RectTransform = transform as RectTransform ?? GetComponent<RectTransform>()); }
		}

		/// <summary>The nearest canvas in the parents.</summary>
		public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

		// Nothing is drawn, so marking dirty and rebuilding have nothing to do.
		public virtual void SetAllDirty() { SetLayoutDirty(); SetVerticesDirty(); SetMaterialDirty(); }
		public virtual void SetLayoutDirty() {}
		public virtual void SetVerticesDirty() {}
		public virtual void SetMaterialDirty() {}
		protected virtual void UpdateGeometry() {}
		protected virtual void UpdateMaterial() {}
		protected virtual void OnFillVBO(List<UIVertex> vbo) {}

		public virtual void SetNativeSize() {}

		public Rect GetPixelAdjustedRect() { return rectTransform != null ? rectTransform.rect : new Rect(); }

		// The cross-fades tint only the drawn colour (the canvas renderer's), never `color`, and nothing is drawn.
		public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) {}
		public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) {}
	}

	public abstract class MaskableGraphic : Graphic
	{
		public bool maskable { get; set; } = true;
	}

	public struct UIVertex
	{
		public Vector3 position;
		public Color32 color;
		public Vector2 uv0;

		public static UIVertex simpleVert = new UIVertex { position = Vector3.zero, color = new Color32(255, 255, 255, 255), uv0 = Vector2.zero };
	}
}
