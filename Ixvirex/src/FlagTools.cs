/// <summary>Country flags on DFGUI sprites: the sprite is named by the country code.</summary>
public static class FlagTools
{
	public static bool SpriteExist(dfAtlas atlas, string spriteName)
	{
		return atlas != null && !string.IsNullOrEmpty(spriteName) && atlas[spriteName] != null;
	}

	/// <summary>The country's flag sprite, or the generic flag when the atlas lacks it.</summary>
	public static string GetFlagName(dfAtlas atlas, string country)
	{
		return SpriteExist(atlas, country) ? country : NationInfo.FLAG_OTHERS;
	}

	public static void SetFlag(dfSprite sprite, string country)
	{
		if (sprite != null)
			sprite.SpriteName = GetFlagName(sprite.Atlas, country);
	}
}
