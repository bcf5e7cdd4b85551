/*
 * Turns a text button into a toggle: each click flips the checked flag, and the look follows it,
 * with the up look when checked and the ghosted look when not. Changes to the look wait for
 * Update: anything that alters the flag or resets the look sets m_Changed, and the next Update
 * applies the matching look once.
 */
using System;

[Serializable]
public class UIControl_Checkbox : UIControl_TextButton
{
    public bool m_Checked;
    public bool m_Changed;

    public UIControl_Checkbox()
    {
        this.m_Changed = true;
    }

    protected override void OnClicked()
    {
        this.m_Checked = !this.m_Checked;
        this.m_Changed = true;
    }

    // The base restores the up look when a press ends off the box, so the box's own look is
    // applied again on the next Update.
    protected override void SetUpTCs()
    {
        base.SetUpTCs();
        this.m_Changed = true;
    }

    private void UpdateTCs()
    {
        if (this.m_Changed)
        {
            if (this.m_Checked)
            {
                this.SetUpTCs();
            }
            else
            {
                this.SetGhostedTCs();
            }
            // Cleared after the Set call because SetUpTCs sets m_Changed again; clearing it first
            // would reapply the look every frame.
            this.m_Changed = false;
        }
    }

    public override void Update()
    {
        base.Update();
        this.UpdateTCs();
    }

    protected override UnityEngine.TextAnchor GetTextAnchor()
    {
        return UnityEngine.TextAnchor.MiddleLeft;
    }

    protected override UnityEngine.Vector2 CalcTextPixelOffset()
    {
        UnityEngine.Rect Dimensions = this.GetDimensions();
        // Rect x 10, width 20 becomes x 22, and the centred offset adds 10 more, giving 32: two
        // pixels past the right edge, where the left-anchored label starts.
        Dimensions.x = Dimensions.x + (Dimensions.width / 2 + 2);
        return UIControl_TextWithBackground.CalcPixelOffset(0, Dimensions);
    }

    public virtual bool IsChecked()
    {
        return this.m_Checked;
    }

    public virtual void SetChecked(bool b)
    {
        this.m_Checked = b;
        this.m_Changed = true;
    }

}
