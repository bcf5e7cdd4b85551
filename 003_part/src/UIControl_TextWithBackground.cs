/*
 * A textured control with a text label drawn by a GUIText GameObject. When double text is set, it
 * also draws a black copy one pixel right and one pixel down, placed behind the main text. The
 * text objects are created lazily in Update while visible and destroyed when the control is
 * hidden, removed or given new text. Each Update also places them again from the control's current
 * rectangle, sets their anchor from the alignment flags and can fade them by height. Text set
 * through SetText is wrapped to m_CharsPerLine, but text from the definition is stored as given.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;

[Serializable]
public partial class UIControl_TextWithBackground : UIControl_TextureRegion
{
    private string m_Text;
    private UnityEngine.GameObject m_GUIText;
    private UnityEngine.GameObject m_ShadowGUIText;
    private string m_FontName;
    private int m_FontSize;
    private int m_CharsPerLine;
    private Vector4 m_TextColour;
    private int m_TextAlign;
    private bool m_DoubleText;
    public bool useYFade;
    public int yFadeCutoff;
    public int yFadeDist;
    /// <summary>
    /// Pixel offset of the shadow copy from the main text: one right, one down.
    /// </summary>
    private Vector2 textControlOffset;

    public UIControl_TextWithBackground()
    {
        this.m_FontName = string.Empty;
        this.m_FontSize = 16;
        this.m_CharsPerLine = 40;
        this.m_TextAlign = Alignment2D.HCentre;
        this.textControlOffset = new Vector2(1, -1);
    }

    public virtual string setChars(string s, int at, string c)
    {
        // Overwrites c's length of characters in s from at. For example, ("hello", 1, "EY") gives
        // "hEYlo". at plus c's length must not pass s's length, or Substring throws.
        return (RuntimeServices.op_Addition(s.Substring(0, at), c) + s.Substring(at + UnityScript.Lang.Extensions.get_length(c)));
    }

    /// <summary>
    /// Wraps t into lines of at most m_CharsPerLine characters, breaking at spaces. A word longer
    /// than a line stands on a line of its own; line breaks already in t are kept.
    /// </summary>
    public virtual string AddLineBreaks(string t)
    {
        if (t == null || this.m_CharsPerLine <= 0) return t;
        string result = string.Empty;
        foreach (string paragraph in t.Split('\n'))
        {
            string line = null;
            foreach (string word in paragraph.Split(' '))
            {
                // The first word always opens the line, even when it is longer than a whole line.
                if (line == null)
                {
                    line = word;
                }
                else if (line.Length > 0 && line.Length + 1 + word.Length > this.m_CharsPerLine)
                {
                    result += line + "\n";
                    line = word;
                }
                else
                {
                    line += " " + word;
                }
            }
            // Each paragraph ends with a newline, and the final one is cut off at the return, so
            // "" comes back as "".
            result += line + "\n";
        }
        return result.Substring(0, result.Length - 1);
    }

    public virtual void SetText(string t)
    {
        this.m_Text = this.AddLineBreaks(t);
        // The next visible Update rebuilds the text objects with the wrapped string.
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
        // Unity object truth test: false once the object is destroyed or null. Placing the text
        // each frame lets it follow a control that moves.
        if (m_GUIText)
        {
            this.UpdateGUIText(m_GUIText, new Vector2(0, 0));
        }
        if (m_ShadowGUIText)
        {
            // The shadow is placed again with its offset, keeping it one pixel right and one pixel
            // down of the main text.
            this.UpdateGUIText(m_ShadowGUIText, textControlOffset);
        }
    }

    public override void OnRemove()
    {
        base.OnRemove();
        this.DestroyGUIText();
    }

    public static UnityEngine.Vector2 CalcPixelOffset(int TextAlign, UnityEngine.Rect Dimensions)
    {
        UnityEngine.Vector2 offset;
        offset = new UnityEngine.Vector2();
        // Only Left changes x, to the rect's left edge. Any other value, Right included, gives the
        // rect centre. y is always the centre, negated to count down from the top.
        if ((TextAlign & Alignment2D.Left) != 0)
        {
            offset = new Vector2(Dimensions.width * 0.5f, -Dimensions.height * 0.5f);
            offset += new Vector2(Dimensions.x, -Dimensions.y);
            offset.x = Dimensions.x;
        }
        else
        {
            offset = new Vector2(Dimensions.width * 0.5f, -Dimensions.height * 0.5f);
            offset += new Vector2(Dimensions.x, -Dimensions.y);
        }
        return offset;
    }

    void UpdateGUIText(UnityEngine.GameObject g, UnityEngine.Vector2 offset)
    {
        UnityEngine.GUIText tc;
        tc = ((UnityEngine.GUIText)g.GetComponent("GUIText"));
        tc.pixelOffset = CalcPixelOffset(m_TextAlign, this.GetDimensions());
        tc.pixelOffset = tc.pixelOffset + offset;
        // Right is tested first, so a value with both Right and Left set anchors right.
        if ((m_TextAlign & Alignment2D.Right) != 0)
        {
            tc.anchor = UnityEngine.TextAnchor.MiddleRight;
        }
        else
        {
            if ((m_TextAlign & Alignment2D.Left) != 0)
            {
                tc.anchor = UnityEngine.TextAnchor.MiddleLeft;
            }
            else
            {
                tc.anchor = UnityEngine.TextAnchor.MiddleCenter;
            }
        }
        if (this.useYFade)
        {
            float a;
            // Alpha is 0 below the cutoff, rises linearly over yFadeDist, and is 1 beyond it. With
            // cutoff 100, distance 50 and y 125, alpha is 0.5. A zero distance never divides,
            // because y at the cutoff already reaches the 1 branch.
            if (!(this.GetDimensions().y >= yFadeCutoff))
            {
                a = 0;
            }
            else
            {
                if (!(this.GetDimensions().y >= (yFadeCutoff + yFadeDist)))
                {
                    a = (-(yFadeCutoff - this.GetDimensions().y) / yFadeDist);
                }
                else
                {
                    a = 1f;
                }
            }
            // Runs on every Update, so while the fade is on it overrides any alpha set by
            // SetAlpha.
            tc.material.color = new Vector4(tc.material.color.r, tc.material.color.g, tc.material.color.b, a);
        }
    }

    public override void SetAlpha(float alpha)
    {
        UnityEngine.GUIText tc;
        if (m_ShadowGUIText)
        {
            tc = ((UnityEngine.GUIText)m_ShadowGUIText.GetComponent("GUIText"));
            // Only alpha changes; each text object keeps its own colour.
            tc.material.color = new Vector4(tc.material.color.r, tc.material.color.g, tc.material.color.b, alpha);
        }
        if (m_GUIText)
        {
            tc = ((UnityEngine.GUIText)m_GUIText.GetComponent("GUIText"));
            tc.material.color = new Vector4(tc.material.color.r, tc.material.color.g, tc.material.color.b, alpha);
        }
    }

    UnityEngine.GameObject CreateTextControl(UnityEngine.Vector2 offset, UnityEngine.Vector4 colour, float zOrder)
    {
        UnityEngine.GameObject textCtrl;
        UnityEngine.GUIText txt;
        UnityEngine.Font pFont;
        textCtrl = new UnityEngine.GameObject(m_Text);
        // z orders the two text objects; the shadow is created at -1, behind the main text at 0.
        textCtrl.transform.position = new Vector3(0, 1, zOrder);
        txt = ((UnityEngine.GUIText)textCtrl.AddComponent("GUIText"));
        pFont = UISystem.LoadBestFont(m_FontName, m_FontSize);
        if (pFont == null)
        {
            // A missing font is logged but the text object is still built, with a null font.
            UnityEngine.Debug.LogError("Error loading font " + m_FontName);
        }
        txt.font = pFont;
        txt.text = m_Text;
        txt.material.color = colour;
        this.UpdateGUIText(textCtrl, offset);
        txt.pixelOffset = txt.pixelOffset + offset;
        return textCtrl;
    }

    void CreateGUIText()
    {
        this.m_GUIText = this.CreateTextControl(new Vector2(0, 0), m_TextColour, 0);
        if (m_DoubleText)
        {
            // The shadow is always opaque black, whatever m_TextColour is.
            this.m_ShadowGUIText = this.CreateTextControl(this.textControlOffset, new Vector4(0, 0, 0, 1), -1f);
        }
    }

    void DestroyGUIText()
    {
        if (m_GUIText != null)
        {
            UnityEngine.Object.Destroy(m_GUIText);
            m_GUIText = null;
        }
        if (m_ShadowGUIText != null)
        {
            UnityEngine.Object.Destroy(m_ShadowGUIText);
            m_ShadowGUIText = null;
        }
    }

    public virtual void SetFontSize(int size)
    {
        // An existing text object keeps its old font; the new size shows only when the text is
        // next rebuilt, such as after SetText or hiding and showing.
        this.m_FontSize = size;
    }

    public virtual int GetFontSize()
    {
        return this.m_FontSize;
    }

    public override void Setup(UIControlDef def)
    {
        base.Setup(def);
        if (def.has_Text)
        {
            this.m_Text = def.Text;
        }
        if (def.has_FontName)
        {
            this.m_FontName = def.FontName;
        }
        if (def.has_FontSize)
        {
            this.m_FontSize = def.FontSize;
        }
        if (def.has_CharsPerLine)
        {
            this.m_CharsPerLine = def.CharsPerLine;
        }
        if (def.has_TextColour)
        {
            this.m_TextColour = (Vector4)def.TextColour;
        }
        if (def.has_TextAlign)
        {
            this.m_TextAlign = def.TextAlign;
        }
        if (def.has_DoubleText)
        {
            // Double text is on only when the definition's value is exactly 1.
            this.m_DoubleText = def.UseDoubleText == 1;
        }
    }
}
