/*
 * A button with one text label. The label is a separate GameObject with a GUIText, made lazily by
 * Update while the button is visible and destroyed when it is hidden, removed or given new text.
 * Destroying and recreating is how every change reaches the screen: SetText only drops the old
 * object, and the next visible Update builds a new one with the current text, font, offset and
 * anchor. Subclasses can override the offset and anchor.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;

[Serializable]
public class UIControl_TextButton : UIControl_Button
{
    private string m_Text;
    private UnityEngine.GameObject m_GUIText;
    private string m_FontName;
    private int m_FontSize;

    public UIControl_TextButton()
    {
        this.m_FontName = string.Empty;
        this.m_FontSize = 16;
    }

    public virtual void SetText(string t)
    {
        this.m_Text = t;
        // The label is not edited in place; the next visible Update rebuilds it with the new
        // string.
        this.DestroyGUIText();
    }

    public virtual string GetText()
    {
        return this.m_Text;
    }

    public override void SetVisible(bool b)
    {
        base.SetVisible(b);
        if (!this.IsVisible())
        {
            this.DestroyGUIText();
        }
    }

    public override void Update()
    {
        base.Update();
        // Only one of the two branches can act in a frame, so the label is made or dropped within
        // a frame of visibility changing.
        if (this.m_Visible && m_GUIText == null)
        {
            this.CreateGUIText();
        }
        else
        {
            if (!this.m_Visible && m_GUIText != null)
            {
                this.DestroyGUIText();
            }
        }
    }

    public override void OnRemove()
    {
        base.OnRemove();
        this.DestroyGUIText();
    }

    protected virtual UnityEngine.Vector2 CalcTextPixelOffset()
    {
        return UIControl_TextWithBackground.CalcPixelOffset(0, this.GetDimensions());
    }

    protected virtual UnityEngine.TextAnchor GetTextAnchor()
    {
        return UnityEngine.TextAnchor.MiddleCenter;
    }

    void CreateGUIText()
    {
        m_GUIText = new UnityEngine.GameObject(m_Text);
        // A GUIText is placed in viewport space, so (0, 1) is the top-left of the screen. The
        // pixel offset, whose y CalcPixelOffset negates, counts down from there.
        m_GUIText.transform.position = new Vector3(0, 1, 0);
        UnityEngine.GUIText txt;
        UnityEngine.Font pFont;
        txt = ((m_GUIText.AddComponent("GUIText")) as UnityEngine.GUIText);
        // The font comes from UISystem, which clamps the size to its allowed range before loading.
        pFont = UISystem.LoadBestFont(m_FontName, m_FontSize);
        txt.font = pFont;
        txt.text = m_Text;
        txt.pixelOffset = this.CalcTextPixelOffset();
        txt.anchor = this.GetTextAnchor();
    }

    void DestroyGUIText()
    {
        if (m_GUIText != null)
        {
            UnityEngine.Object.Destroy(m_GUIText);
            m_GUIText = null;
        }
    }

    public override void Setup(UIControlDef def)
    {
        base.Setup(def);
        // Each field is only taken when the definition has it, so the defaults stay otherwise.
        if (def.has_Text)
        {
            m_Text = def.Text;
        }
        if (def.has_FontName)
        {
            m_FontName = def.FontName;
        }
        if (def.has_FontSize)
        {
            m_FontSize = def.FontSize;
        }
    }
}
