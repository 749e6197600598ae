// Replacement for DFGUI: dfAtlas, dfSprite, dfSlicedSprite, dfRadialSprite and dfTextureSprite.
using System.Collections.Generic;
using UnityEngine;

/// <summary>A sprite sheet: the names and pixel sizes of the sprites it holds.</summary>
public class dfAtlas : MonoBehaviour
{
	public class ItemInfo
	{
		public string name;
		public Vector2 sizeInPixels;
	}

	public List<ItemInfo> Items = new List<ItemInfo>();

	/// <summary>The sprite of that name, or null when the atlas lacks it.</summary>
	public ItemInfo this[string spriteName]
	{
		get { return Items.Find(item => item.name == spriteName); }
	}
}

public class dfSprite : dfControl
{
	public dfAtlas Atlas { get; set; }
	public string SpriteName { get; set; }
	public float FillAmount { get; set; } = 1f;

	/// <summary>The atlas entry of the current sprite, or null.</summary>
	public dfAtlas.ItemInfo SpriteInfo
	{
		get { return Atlas != null && SpriteName != null ? Atlas[SpriteName] : null; }
	}

	/// <summary>Sizes the control to the sprite's own pixel size; recursive does the same for the sprites under it.</summary>
	public void MakePixelPerfect(bool recursive = true)
	{
		dfAtlas.ItemInfo info = SpriteInfo;
		if (info != null) Size = info.sizeInPixels;
		if (!recursive) return;
		foreach (dfControl child in Controls)
		{
			dfSprite sprite = child as dfSprite;
			if (sprite != null) sprite.MakePixelPerfect(true);
		}
	}
}

public class dfSlicedSprite : dfSprite
{
}

public class dfRadialSprite : dfSprite
{
}

public class dfTextureSprite : dfControl
{
	public Texture Texture { get; set; }
}
