/*
 * Shows one frame of a strip of frames laid out in a single texture. Setup keeps the definition's
 * UV rectangle as frame 0 and takes a per-frame step in texels. SetFrame shifts that original
 * rectangle by step × frame number.
 */
using System;

[Serializable]
public class UIControl_Sprite : UIControl
{
    private UnityEngine.Vector2 m_UVMinOrig;
    private UnityEngine.Vector2 m_UVMaxOrig;
    private UnityEngine.Vector2 m_UVOffset;

    public UIControl_Sprite()
    {
    }

    public virtual void SetFrame(int number)
    {
        UnityEngine.Vector2 uvMin, uvMax;
        float size_y, size_x;
        uvMin = this.m_UVMinOrig;
        uvMax = this.m_UVMaxOrig;
        // The texels-to-UV factor: for a texture 256 wide, a 32 texel step is 0.125 in UV.
        size_y = 1f / UIControlFactory.Instance().TexSize().y;
        size_x = 1f / UIControlFactory.Instance().TexSize().x;
        // Always computed from the stored originals, so frames do not add up. Step 32 of 256 at
        // frame 3 shifts both corners by 0.375.
        uvMin.y = uvMin.y + this.m_UVOffset.y * size_y * number;
        uvMin.x = uvMin.x + this.m_UVOffset.x * size_x * number;
        uvMax.y = uvMax.y + this.m_UVOffset.y * size_y * number;
        uvMax.x = uvMax.x + this.m_UVOffset.x * size_x * number;
        this.SetUVs(uvMin, uvMax);
        this.NotifyChanged();
    }

    public override void Setup(UIControlDef def)
    {
        base.Setup(def);
        this.m_UVMinOrig = this.m_UVMin;
        this.m_UVMaxOrig = this.m_UVMax;
        if (def.has_UVDisplacement)
        {
            // With no displacement the offset stays zero and every frame shows the same region.
            this.m_UVOffset = def.UVDisplacement;
        }
        this.SetFrame(0);
    }
}
