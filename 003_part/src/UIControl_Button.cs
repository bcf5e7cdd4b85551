/*
 * Clickable control that polls mouse and touch input in Update and swaps its UVs between up, down
 * and ghosted rectangles. Update clears the one-frame flags first. It then runs either the
 * disabled path, which shows the ghost UVs, or the enabled path, which tracks press and release
 * over the control. A click is reported when the pointer is released while still over a pressed
 * button, and Clicked and ClickedOnce report it from that Update until the next one.
 */
using UnityEngine;
using System;


[Serializable]
public class UIControl_Button : UIControl 
{
    protected Vector2 m_TCUpMin;
    protected Vector2 m_TCUpMax;
    protected Vector2 m_TCDownMin;
    protected Vector2 m_TCDownMax;
    protected Vector2 m_TCGhostMin;
    protected Vector2 m_TCGhostMax;
    
    protected bool m_IsPressed;
    protected bool m_IsPressedOnce;
    /// <summary>
    /// Set for one frame on release over the control; Update clears it at the start of each call.
    /// </summary>
    protected bool m_WasPressed;
    protected bool m_ClickedOnce;
    protected bool m_Ghosted;
    protected bool m_Enabled;

    protected bool m_DisableOnDrag;
    /// <summary>
    /// Pointer position at the moment of pressing, used to cancel on drag. Once a drag is detected
    /// it is moved to a far-off point, so the distance check keeps failing until release.
    /// </summary>
    protected Vector2 m_TouchStartPos;
    protected bool m_CanCancelTouch;

    public UIControl_Button() {
        m_Enabled = true;
        m_TouchStartPos = new Vector2(0,0);
    }
    
    public virtual void SetDisableOnDrag(bool b) {
        m_DisableOnDrag = b;
    }
    
    public virtual bool GetDisableOnDrag() {
        return m_DisableOnDrag;
    }
    
    public virtual void SetEnabled(bool b) {
        if( b != m_Enabled ) {
            m_Enabled = b;
            NotifyChanged();
        }
    }
    
    public virtual bool IsEnabled() {
        return m_Enabled;
    }
    
    public override void SetVisible(bool b) {
        base.SetVisible(b);
        if(!b) {
            m_WasPressed = false;
        }
    }
    
    public virtual void SetUpUVs(Vector2 min, Vector2 max) {
        m_TCUpMin = min;
        m_TCUpMax = max;
        SetUpTCs();
    }
    
    public virtual void SetDownUVs(Vector2 min, Vector2 max) {
        m_TCDownMin = min;
        m_TCDownMax = max;
        NotifyChanged();
    }
    
    public virtual void SetGhostUVs(Vector2 min, Vector2 max) {
        m_TCGhostMin = min;
        m_TCGhostMax = max;
        NotifyChanged();
    }
    
    public virtual bool Clicked() {
        return m_Visible && m_WasPressed;
    }
    
    public virtual bool ClickedOnce() {
        // Within one frame only the first caller gets true; later callers see false until the next
        // Update resets the flag.
        if(Clicked() && !m_ClickedOnce) {
            m_ClickedOnce = true;
            return true;
        }
        return false;
    }
    
    public virtual bool IsPressedOnce() {
        return m_IsPressedOnce;
    }
    
    public virtual bool IsPressed() {
        return m_IsPressed;
    }
    
    protected virtual void SetUpTCs() {
        SetUVs(m_TCUpMin, m_TCUpMax);
    }
    
    protected virtual void SetDownTCs() {
        SetUVs(m_TCDownMin, m_TCDownMax);
    }
    
    protected virtual void SetGhostedTCs() {
        SetUVs(m_TCGhostMin, m_TCGhostMax);
    }
    
    protected virtual void OnClicked() {
    }

    public override void Update() {
        base.Update();
 
        m_WasPressed = false;
        m_IsPressedOnce = false;
        m_ClickedOnce = false;
        if(!m_Enabled) {
            Update_Disabled();
        }else {
            Update_Enabled();
        }
    }

    private void Update_Disabled() {
        if(!m_Ghosted) {
            
            // Ghost UVs are applied once on entering the disabled state, not every frame.
            m_Ghosted = true;
            SetGhostedTCs();
            
            m_IsPressed = false;
            m_WasPressed = false;
        }
    }
    
    private bool IsMouseButtonPressed() {
        return Input.GetMouseButton(0) || Input.GetMouseButton(1) || HasActiveTouch();
    }

    private void Update_Enabled() {
        // Re-enabling restores the up UVs and clears any press state left from before.
        if(m_Ghosted) {
            
            SetUpTCs();
            
            m_IsPressed = false;
            m_WasPressed = false;
            m_Ghosted = false;
        }
        
        bool isOver = IsMouseOrTouchOver();
        
        //check if the user moved, then cancel it
        if(m_DisableOnDrag) {
            // Moving more than 20 pixels (400 squared) from the press point while over the control
            // cancels the press: isOver is forced false, and the code below then releases the
            // press without a click.
            if(isOver && m_CanCancelTouch)
                if((m_TouchStartPos-GetMouseOrTouchPosition()).sqrMagnitude > (20*20)) {
                    m_TouchStartPos = new Vector2(1000000000.0f,10000000.0f);
                    isOver = false;
                }
        }
        
        // Clearing this once no button or touch is down ends the drag cancel, so the next press is
        // measured afresh.
        if(!IsMouseButtonPressed()) {
            m_CanCancelTouch = false;
        }
        
        if(isOver) {
            if(IsMouseButtonPressed()) {
                if(!m_IsPressed) {
                    m_IsPressed = true;
                    m_IsPressedOnce = true;
                    SetDownTCs();
                    if(m_DisableOnDrag) {
                        m_TouchStartPos = GetMouseOrTouchPosition();
                        m_CanCancelTouch = true;
                    }
                }
            } else {
                if(m_IsPressed) { 
                    SetUpTCs();
                    m_IsPressed = false;
                    m_WasPressed = true;
                    OnClicked();
                }
            }
        } else {
            // Leaving the control while pressed returns it to the up UVs without a click.
            if(m_IsPressed) {
                SetUpTCs();
                m_IsPressed = false;
                m_WasPressed = false;
            }
        }
    }
    
    /// <summary>
    /// Counts only touches inside the control in the Began, Moved or Stationary phases, so a touch
    /// elsewhere does not hold a press.
    /// </summary>
    private bool HasActiveTouch() {
        if(Input.touchCount > 0) {
            foreach(Touch t in Input.touches) {
                Vector2 pos = t.position;
                // Touch and mouse positions have a bottom-left origin; flipping y matches the
                // top-left coordinates of the control's rectangle.
                pos.y = Screen.height - pos.y;
                if(Collide(pos)) {
                    if( t.phase == TouchPhase.Began ||
                        t.phase == TouchPhase.Moved ||
                        t.phase == TouchPhase.Stationary ) {
                        return true;
                    }
                }
            }
        }
        //Return false anyway
        return false;
    }
    
    private Vector2 GetMouseOrTouchPosition() {
        if(Input.touchCount > 0) {
            // Only the first touch is used when several are active.
            foreach(Touch t in Input.touches) {
                Vector2 pos = t.position;
                pos.y = Screen.height - pos.y;
                return pos;
            }
        }
        //Anyway, return the mouse position
        Vector2 mousePos = Input.mousePosition;
        mousePos.y = Screen.height - mousePos.y;
        return mousePos;
    }
    
    private bool IsMouseOrTouchOver() {
        if(Input.touchCount > 0) {
            foreach(Touch t in Input.touches) {
                Vector2 pos = t.position;
                pos.y = Screen.height - pos.y;
                if(Collide(pos)) {
                    return true;
                }
            }
        }
        
        Vector2 mousePos = Input.mousePosition;
        mousePos.y = Screen.height - mousePos.y;
        return Collide(mousePos);
    }
	
	/// <summary>
	/// Edges are inclusive, and the test uses the rectangle from GetDimensions.
	/// </summary>
	private bool Collide(Vector2 pos) {
        Rect d = GetDimensions();
	    return !(d.x > pos.x ||
	             d.y > pos.y ||
	             d.x + d.width < pos.x ||
	             d.y + d.height < pos.y);
	}
	
	public override void Setup(UIControlDef def) {
        base.Setup(def);
        if (def.has_UVs_Down)      SetDownUVs(new Vector2(def.UVs_Down.x, def.UVs_Down.y), new Vector2(def.UVs_Down.z, def.UVs_Down.w));
        if (def.has_UVs_Ghost)     SetGhostUVs(new Vector2(def.UVs_Ghost.x, def.UVs_Ghost.y), new Vector2(def.UVs_Ghost.z, def.UVs_Ghost.w));
        // Applied last so the up UVs also become the control's current UVs.
        if (def.has_UVs_Normal)    SetUpUVs(new Vector2(def.UVs_Normal.x, def.UVs_Normal.y), new Vector2(def.UVs_Normal.z, def.UVs_Normal.w));
	}  
}
