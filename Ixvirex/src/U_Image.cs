/*
 * An Image subclass that replaces the sprite mesh with two quads split at a height SetHeight
 * percent of the rect above its pivot. The lower quad is drawn straight. The upper quad's top
 * corners are shifted sideways by tan(Degree) times the distance from the split to the rect top,
 * which shears that part. UVs are split at the matching point, so the texture stays continuous
 * across the seam. Without a sprite, the base Image drawing is used.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class U_Image : Image
{
    public RectTransform.Axis m_Axis;
	public float SetHeight;
	public float Degree;
    protected override void OnFillVBO(System.Collections.Generic.List<UIVertex> vbo)
    {
        if (overrideSprite == null)
        {
            base.OnFillVBO(vbo);
            return;
        }

        UIVertex v = UIVertex.simpleVert;
        v.color = color;

        Vector4 draw = GetDrawingDimensions(preserveAspect);
        Vector4 outer = overrideSprite != null ? UnityEngine.Sprites.DataUtility.GetOuterUV(overrideSprite) : Vector4.zero;

        int height = overrideSprite.texture.height;
        // Height in texture pixels covered by the sprite's outer UVs.
        float temTexWH = (outer.w - outer.y) * height;
        // Split height = bottom + height × pivot.y + height × SetHeight/100, e.g. height 100, pivot 0.5,
        // SetHeight 10 gives 60 above the bottom (10 in local space).
        float sheight = rectTransform.rect.y + rectTransform.rect.height * rectTransform.pivot.y + rectTransform.rect.height * (SetHeight/100f);
        // Distance from the split line up to the top of the rect, used for the shear.
        float downheight = rectTransform.rect.yMax - sheight;
        // The height factors cancel, leaving outer.y + (outer.w − outer.y) × (pivot.y +
        // SetHeight/100). For UVs 0 to 1, pivot 0.5 and SetHeight 10 this gives 0.6.
        float lerpUV = (temTexWH * rectTransform.pivot.y + temTexWH * (SetHeight/100f) /height*height)/height + outer.y;
        // A Degree of 45 gives 1, shifting the top by the full height above the split; a Degree of
        // 0 gives no shear.
        float selfC = Mathf.Tan(Degree * Mathf.Deg2Rad);

        // Lower quad: bottom-left, split-left, split-right, bottom-right.
        v.position = new Vector3(draw.x, draw.y);
        v.uv0 = new Vector2(outer.x, outer.y);
        vbo.Add(v);

        v.position = new Vector3(draw.x, sheight);
        v.uv0 = new Vector2(outer.x, lerpUV);
        vbo.Add(v);

        v.position = new Vector3(draw.z, sheight);
        v.uv0 = new Vector2(outer.z, lerpUV);
        vbo.Add(v);

        v.position = new Vector3(draw.z, draw.y);
        v.uv0 = new Vector2(outer.z, outer.y);
        vbo.Add(v);

        // Upper quad: split-left, top-left, top-right, split-right, with the top corners sheared.
        v.position = new Vector3(draw.x, sheight);
        v.uv0 = new Vector2(outer.x, lerpUV);
        vbo.Add(v);

        v.position = new Vector3(draw.x + selfC * downheight, draw.w);
        v.uv0 = new Vector2(outer.x, outer.w);
        vbo.Add(v);

        v.position = new Vector3(draw.z + selfC * downheight, draw.w);
        v.uv0 = new Vector2(outer.z, outer.w);
        vbo.Add(v);

        v.position = new Vector3(draw.z, sheight);
        v.uv0 = new Vector2(outer.z, lerpUV);
        vbo.Add(v);
    }

    private Vector4 GetDrawingDimensions(bool shouldPreserveAspect)
    {
        var padding = overrideSprite == null ? Vector4.zero : UnityEngine.Sprites.DataUtility.GetPadding(overrideSprite);
        var size = overrideSprite == null ? Vector2.zero : new Vector2(overrideSprite.rect.width, overrideSprite.rect.height);

        var r = GetPixelAdjustedRect();
        int spriteW = Mathf.RoundToInt(size.x);
        int spriteH = Mathf.RoundToInt(size.y);

        // Padding as fractions of the sprite size, giving the inset of the drawn area on each
        // side.
        var v = new Vector4(
                padding.x / spriteW,
                padding.y / spriteH,
                (spriteW - padding.z) / spriteW,
                (spriteH - padding.w) / spriteH);

        // Keeps the sprite's proportions by shrinking the rect on one axis and shifting it by the
        // pivot. For example a 200×100 sprite in a 100×100 rect becomes 50 high, moved up by 25 at
        // pivot 0.5.
        if (shouldPreserveAspect && size.sqrMagnitude > 0.0f)
        {
            var spriteRatio = size.x / size.y;
            var rectRatio = r.width / r.height;

            if (spriteRatio > rectRatio)
            {
                var oldHeight = r.height;
                r.height = r.width * (1.0f / spriteRatio);
                r.y += (oldHeight - r.height) * rectTransform.pivot.y;
            }
            else
            {
                var oldWidth = r.width;
                r.width = r.height * spriteRatio;
                r.x += (oldWidth - r.width) * rectTransform.pivot.x;
            }
        }

        // Turns the fractional insets into local rect coordinates: left, bottom, right, top.
        v = new Vector4(
            r.x + r.width * v.x,
            r.y + r.height * v.y,
            r.x + r.width * v.z,
            r.y + r.height * v.w
        );

        return v;
    }
}
