/*
 * Drags a list of other controls by the mouse while this invisible button is held, and after
 * release keeps them moving with momentum. When snapping is on, release also pulls them back
 * inside an optional vertical range and onto a grid. The controls are never asked where they are.
 * All positions come from m_TotalScrolled, the sum of every move applied through DragElements, so
 * snapping and limits are measured from where the controls were added. Update drives it all once
 * per frame.
 */
using System;
using UnityScript.Lang;
using UnityEngine;
using Boo.Lang.Runtime;

[Serializable]
public class UIControl_Scroller : UIControl_Button
{
    public UnityScript.Lang.Array m_ControlsToScroll;
    public bool m_IsDragging;
    public Vector2 m_LastMousePos;
    public ScrollAxis m_ScrollAxis;
    public float m_SnapTo;
    public Vector2 m_TotalScrolled;
    public Vector2 m_LastDirection;
    /// <summary>
    /// Holds (min, max) of allowed vertical scroll. The default (1, 0) has max below min, which
    /// turns the limit off.
    /// </summary>
    public Vector2 m_VertConstrain;

    public UIControl_Scroller()
    {
        this.m_ControlsToScroll = new UnityScript.Lang.Array();
        this.m_ScrollAxis = ScrollAxis.Y;
        this.m_VertConstrain = new Vector2(1, 0);
    }

    public virtual Vector2 GetTotalScrolled()
    {
        return this.m_TotalScrolled;
    }

    public virtual void ConstrainVertically(float min, float max)
    {
        this.m_VertConstrain = new Vector2(min, max);
    }

    public virtual float GetSnapTo()
    {
        return this.m_SnapTo;
    }

    public virtual void SetSnapTo(float f)
    {
        this.m_SnapTo = f;
    }

    public virtual ScrollAxis GetScrollAxis()
    {
        return this.m_ScrollAxis;
    }

    public virtual void SetScrollAxis(ScrollAxis s)
    {
        this.m_ScrollAxis = s;
    }

    public virtual void AddControl(UIControl control)
    {
        if (!RuntimeServices.EqualityOperator(control, null))
        {
            this.m_ControlsToScroll.Add(control);
        }
    }

    public virtual void RemoveControl(UIControl control)
    {
        this.m_ControlsToScroll.Remove(control);
    }

    public virtual void DragElements(Vector2 delta)
    {
        for (int i = 0; i < this.m_ControlsToScroll.length; i++)
        {
            object element = this.m_ControlsToScroll[i];
            if (!(element is UIControl))
            {
                // Elements that are not already UIControl are converted through the Boo runtime
                // before the cast.
                element = RuntimeServices.Coerce(element, typeof(UIControl));
            }
            UIControl ctrl = (UIControl)element;
            ctrl.Move(delta);
            ctrl.NotifyChanged();
        }
        // Each move is added here, so callers that move the controls another way leave this total
        // out of step with them.
        this.m_TotalScrolled += delta;
    }

    public virtual bool HasAxis(ScrollAxis axis)
    {
        // XY counts as both X and Y.
        bool b = this.m_ScrollAxis == axis;
        if (!b)
        {
            b = this.m_ScrollAxis == ScrollAxis.XY;
        }
        return b;
    }

    public virtual Vector2 CalcSnapForce()
    {
        Vector2 v = Vector2.zero;
        if (!(this.m_SnapTo <= 0))
        {
            float f = 0;
            if (this.HasAxis(ScrollAxis.X))
            {
                // Snap 100 and total 130 give Round(1.3) × 100 = 100, so the force is -30, pulling
                // back to the nearest grid line.
                f = Mathf.Round(this.m_TotalScrolled.x / this.m_SnapTo) * this.m_SnapTo;
                v.x = f - this.m_TotalScrolled.x;
            }
            if (this.HasAxis(ScrollAxis.Y))
            {
                f = Mathf.Round(this.m_TotalScrolled.y / this.m_SnapTo) * this.m_SnapTo;
                v.y = f - this.m_TotalScrolled.y;
            }
        }
        return v;
    }

    public virtual Vector2 CalcConstraintForce()
    {
        Vector2 v = Vector2.zero;
        // Only active when max is above min; then at most one of the two checks below can be true.
        if (!(this.m_VertConstrain.y <= this.m_VertConstrain.x))
        {
            if (!(this.m_TotalScrolled.y <= this.m_VertConstrain.y))
            {
                // Min -200, max 0 and total 50 give a force of -50, back to the top limit.
                v.y = this.m_VertConstrain.y - this.m_TotalScrolled.y;
            }
            if (!(this.m_TotalScrolled.y >= this.m_VertConstrain.x))
            {
                v.y = this.m_VertConstrain.x - this.m_TotalScrolled.y;
            }
        }
        return v;
    }

    public override void Update()
    {
        base.Update();
        Vector2 delta;
        delta = Vector2.zero;
        if (this.m_IsDragging)
        {
            if (!this.IsPressed())
            {
                this.m_IsDragging = false;
            }
            else
            {
                // Previous position minus current position, so the controls move by the reverse of
                // the mouse's screen-space motion.
                delta = this.m_LastMousePos - (Vector2)UnityEngine.Input.mousePosition;
                // Half-and-half average of recent deltas, kept as the momentum used once the press
                // ends.
                this.m_LastDirection = 0.5f * this.m_LastDirection + 0.5f * delta;
                this.m_LastMousePos = (Vector2)UnityEngine.Input.mousePosition;
                if (this.m_ScrollAxis == ScrollAxis.Y)
                {
                    delta.x = 0;
                    this.m_LastDirection.x = 0;
                }
                else if (this.m_ScrollAxis == ScrollAxis.X)
                {
                    delta.y = 0;
                    this.m_LastDirection.y = 0;
                }
                // Moves of one pixel or less are dropped, and because the last position was
                // already updated they are lost, not saved up.
                if (!(delta.sqrMagnitude <= 1))
                {
                    this.DragElements(delta);
                }
            }
        }
        else
        {
            if (this.IsPressed())
            {
                this.m_IsDragging = true;
                // The start position is only recorded on this frame, so the drag begins moving the
                // controls on the next frame.
                this.m_LastMousePos = (Vector2)UnityEngine.Input.mousePosition;
            }
            // Without a snap size the controls stop dead on release: no momentum, limits or
            // snapping.
            if (!(this.m_SnapTo <= 0))
            {
                delta = this.CalcConstraintForce() * UnityEngine.Time.deltaTime * 1.25f;
                // The snap force joins only once the range force is almost zero, so the controls
                // return inside the range before they settle on the grid.
                if (!(delta.sqrMagnitude >= 0.001f))
                {
                    delta = delta + this.CalcSnapForce() * UnityEngine.Time.deltaTime * 4.25f;
                }
                // Momentum decays by max(1 − 4·dt, 0), so at dt 0.02 it keeps 92% per frame, and a
                // very long frame clears it.
                this.m_LastDirection = this.m_LastDirection * UnityEngine.Mathf.Max(1 - UnityEngine.Time.deltaTime * 4, 0);
                delta = delta + this.m_LastDirection;
                // The whole move, with the pulls included, becomes next frame's momentum, so
                // snapping and limits carry motion over frames.
                this.m_LastDirection = delta;
                if (!(delta.sqrMagnitude <= 0.001f))
                {
                    this.DragElements(delta);
                }
            }
        }
    }

    public override void Setup(UIControlDef def)
    {
        base.Setup(def);
        // Zeroes the up, down and ghosted texture coordinates and the UVs taken from the
        // definition, so every state uses the same zero-sized region.
        this.m_TCUpMin.x = this.m_TCUpMin.y = this.m_UVMin.x = this.m_UVMin.y = 0;
        this.m_TCUpMax.x = this.m_TCUpMax.y = this.m_UVMax.x = this.m_UVMax.y = 0;
        this.m_TCDownMin.x = this.m_TCDownMin.y = this.m_TCDownMax.x = this.m_TCDownMax.y = 0;
        this.m_TCGhostMin.x = this.m_TCGhostMin.y = this.m_TCGhostMax.x = this.m_TCGhostMax.y = 0;
    }

    [Serializable]
    public enum ScrollAxis
    {
        X = 0,
        Y = 1,
        XY = 2,
    }

}
