/*
 * Image that builds no vertices when overrideSprite is unset, so an image without a sprite draws
 * nothing instead of a plain quad.
 */
using UnityEngine;
using System.Collections.Generic;

namespace UnityEngine.UI 
{
[AddComponentMenu("UI/Extension/ImageEx")]
public class ImageEx : Image 
{
    protected override void OnFillVBO(List<UIVertex> vbo) 
    {
        if(!overrideSprite) return ;
        base.OnFillVBO(vbo); 
    }
}
}
