/*
 * A text control whose background UVs are zeroed, leaving only the text visible.
 */
using System;

[Serializable]
public class UIControl_Text : UIControl_TextWithBackground
{
    public UIControl_Text()
    {
    }

    public override void Setup(UIControlDef def)
    {
        base.Setup(def);
        this.m_UVMin.x = this.m_UVMin.y = 0;
        this.m_UVMax.x = this.m_UVMax.y = 0;
    }
}
