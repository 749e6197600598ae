/*
 * RawImage that builds no vertices without a texture, so it draws nothing instead of an untextured
 * quad.
 */
using UnityEngine;
using System.Collections.Generic;

namespace UnityEngine.UI 
{
[AddComponentMenu("UI/Extension/RawImageEx")]
public class RawImageEx : RawImage 
{
    protected override void OnFillVBO(List<UIVertex> vbo) 
    {
        if(texture) base.OnFillVBO(vbo); 
    }
}
}
