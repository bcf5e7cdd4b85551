/*
 * A textured-region control that adds nothing to UIControl's own setup.
 */
using System;

[Serializable]
public class UIControl_TextureRegion : UIControl
{
    public UIControl_TextureRegion()
    {
    }

    public override void Setup(UIControlDef def)
    {
        base.Setup(def);
    }
}
