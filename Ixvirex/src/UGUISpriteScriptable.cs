/*
 * Holds one atlas's sprite list and finds a sprite by name; by default case is ignored by
 * upper-casing both the query and each sprite name. The fallback overloads retry with a second
 * name when the first finds nothing, and the PNG overloads append ".png" to both names before
 * searching.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class UGUISpriteScriptable : ScriptableObject
{
    public string AtlasName;
    public List<Sprite> Sprites;

    public Sprite GetSprite(string spriteName, bool ignoreCase = true)
    {
        if (ignoreCase)
        {
            spriteName = spriteName.ToUpper();
            return Sprites.Find(s => s.name.ToUpper() == spriteName);
        }
        else
        {
            return Sprites.Find(s => s.name == spriteName);
        }
    }
    public Sprite GetSprite(string spriteName, string fallback, bool ignoreCase = true)
    {
        var sprite = GetSprite(spriteName, ignoreCase);
        if (sprite == null)
        {
            sprite = GetSprite(fallback, ignoreCase);
        }
        return sprite;
    }

    public Sprite GetSpritePNG(string spriteName, bool ignoreCase = true)
    {
        // For example "Coin" is looked up as "Coin.png", which is compared as "COIN.PNG" when case
        // is ignored.
        spriteName += ".png";
        return GetSprite(spriteName, ignoreCase);
    }
    public Sprite GetSpritePNG(string spriteName, string fallback, bool ignoreCase = true)
    {
        spriteName += ".png";
        fallback += ".png";
        return GetSprite(spriteName, fallback, ignoreCase);
    }
}
