/*
 * A Graphic whose redraw and mesh hooks do nothing, so it renders no geometry yet remains a
 * Graphic that a GraphicRaycaster can hit.
 */
using UnityEngine;
using System.Collections.Generic;

namespace UnityEngine.UI 
{
[AddComponentMenu("Tactics/Extension/DummyGraphic")]
public class DummyGraphic : Graphic 
{
    public override void SetVerticesDirty() {}
    public override void SetMaterialDirty() {}
    protected override void UpdateGeometry() {}
    protected override void UpdateMaterial() {}
    protected override void OnFillVBO(List<UIVertex> vbo){}
}
}
