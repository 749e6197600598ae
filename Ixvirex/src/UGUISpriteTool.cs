using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Swaps the sprite of a uGUI Image by name. Sprite names end in ".png" ("Common-btn_default.png");
/// a name given without it gets it. The sprite is loaded from Resources by its name without ".png";
/// when no file holds it, a blank placeholder sprite of that name is used.
/// </summary>
public static class UGUISpriteTool
{
	private const string PNG = ".png";

	private static readonly Dictionary<string, Sprite> mSprites = new Dictionary<string, Sprite>();

	public static void ChangerSprite(this Image image, string spriteName)
	{
		if (image == null || string.IsNullOrEmpty(spriteName))
			return;
		if (!spriteName.EndsWith(PNG))
			spriteName += PNG;
		Sprite sprite;
		if (!mSprites.TryGetValue(spriteName, out sprite) || sprite == null)
		{
			sprite = Resources.Load(RemovePNG(spriteName), typeof(Sprite)) as Sprite;
			if (sprite == null)
				sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
			sprite.name = spriteName;
			mSprites[spriteName] = sprite;
		}
		image.sprite = sprite;
	}

	public static string RemovePNG(string spriteName)
	{
		return spriteName != null && spriteName.EndsWith(PNG) ? spriteName.Substring(0, spriteName.Length - PNG.Length) : spriteName;
	}
}
