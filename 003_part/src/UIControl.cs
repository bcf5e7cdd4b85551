/*
 * Base UI element holding a local rectangle, UV range, colour, name and texture name, plus an
 * optional tree of child controls. Positions are stored relative to the parent, and
 * ComputeFinalDimensions walks up the parent chain to get absolute coordinates. Setup applies a
 * parsed definition, sizing first so that alignment can use the new size. SetSize, SetDimensions
 * and the UV, colour and visibility setters call NotifyChanged, which forwards to UISystem; the
 * plain position, width, height and alpha setters do not.
 */
using UnityEngine;
using System;



[Serializable]
public class UIControl
{
    protected bool m_Visible;
    protected String m_Name;
    protected float m_ZOffset;
    private Rect m_Dimensions;
    protected Vector2 m_UVMin;
    protected Vector2 m_UVMax;
    protected String m_TextureName;
    protected Texture2D m_CustomTexture;
    protected Color m_Colour;
    /// <summary>
    /// Created lazily by AddChild; FindControl casts its entries back to UIControl.
    /// </summary>
    private UnityScript.Lang.Array m_Children;
    private UIControl m_Parent;

	public UIControl()
	{
        m_Visible = true;
        m_Name = String.Empty;
        m_Colour = Color.white;
    }
    
    public virtual void AddChild(UIControl c) {
        if(m_Children == null)
            m_Children = new UnityScript.Lang.Array();
        // Only the back-link is changed; the control is not taken out of a previous parent's child
        // list.
        c.m_Parent = this;
        m_Children.Add(c);
    }
    
    public virtual UIControl GetParent() {
        return m_Parent;
    }
    
    public virtual void RemoveChild(UIControl c) {
        if(c != null) {
            m_Children.Remove(c);
            c.m_Parent = null;
        }
    }
    
    /// <summary>
    /// Adds every ancestor's offset recursively but keeps this control's own size; e.g. a parent at
    /// (100,50) under a root at (0,0) and a child at (10,5) give (110,55).
    /// </summary>
    public virtual Rect ComputeFinalDimensions() {
	    if(m_Parent != null) {
	        Rect pr = new Rect(m_Parent.ComputeFinalDimensions());
	        return new Rect(pr.x + m_Dimensions.x, pr.y + m_Dimensions.y, m_Dimensions.width, m_Dimensions.height);
	    } else {
	        return m_Dimensions;
	    }
	}
    
    public virtual void SetDimensions(Rect d) {
        m_Dimensions = d;
        NotifyChanged();
    }
    
    public virtual Rect GetDimensions() {
        return m_Dimensions;
    }
    
    public virtual float Width() {
        return m_Dimensions.width;
    }
    
    public virtual float Height() {
        return m_Dimensions.height;
    }
    
    /// <summary>
    /// Unlike SetSize and SetDimensions, this changes the size without calling NotifyChanged.
    /// </summary>
    public virtual void SetHeight(float h) {
        m_Dimensions.height = h;
    }

    public virtual void SetWidth(float w) {
        m_Dimensions.width = w;
    }

    public virtual void SetVisible(bool b) {
        if( b != m_Visible ) {
            m_Visible = b;
            NotifyChanged();
        }
    }
    
    public virtual void SetCustomTexture(Texture2D t) {
        m_CustomTexture = t;
    }
    
    public virtual Texture2D GetCustomTexture() {
        return m_CustomTexture;
    }
    
    public virtual Color Colour() {
        return m_Colour;
    }
    
    public virtual void SetColour(Color c) {
        m_Colour = c;
        NotifyChanged();
    }
    
    public virtual float GetAlpha() {
        return m_Colour.a;
    }
    
    public virtual void SetAlpha(float f) {
        m_Colour.a = f;
    }
    
	public virtual void SetSize(int x, int y) {
	    m_Dimensions.width = x;
	    m_Dimensions.height = y;
	    NotifyChanged();
	}
	
	public virtual void SetUVMin(Vector2 uv) {
	    m_UVMin = uv;
	    NotifyChanged();
	}
	
	public virtual void SetUVMax(Vector2 uv) {
	    m_UVMax = uv;
	    NotifyChanged();
	}
	
	public virtual void SetUVs(Vector2 min, Vector2 max) {
	    SetUVMin(min);
	    SetUVMax(max);
	}
	
	public virtual Vector2 GetSize() {
	    return new Vector2(m_Dimensions.width, m_Dimensions.height);
	}
    
    public virtual Vector2 UVMin() {
        return m_UVMin;
    }
    
    public virtual Vector2 UVMax() {
        return m_UVMax;
    }
    
    /// <summary>
    /// V is flipped with 1 - v; with UVMin (0.25,0.1) and UVMax (0.5,0.3) the top-left corner is
    /// (0.25,0.9) and the bottom-right corner is (0.5,0.7).
    /// </summary>
    public virtual Vector2 GetTopLeftUV() {
        return new Vector2(m_UVMin.x, 1-m_UVMin.y);
    }
    
    public virtual Vector2 GetBottomLeftUV() {
        return new Vector2(m_UVMin.x, 1-m_UVMax.y);
    }
    
    public virtual Vector2 GetTopRightUV() {
        return new Vector2(m_UVMax.x, 1-m_UVMin.y);
    }
    
    public virtual Vector2 GetBottomRightUV() {
        return new Vector2(m_UVMax.x, 1-m_UVMax.y);
    }
    
    public virtual bool IsVisible() {
        return m_Visible;
    }
    
    public virtual float GetZOffset() {
        return m_ZOffset;
    }
    
    public virtual String GetName() {
        return m_Name;
    }
    
    public virtual void SetName(String name) {
        // Rejects null and names shorter than two characters, logging an error and keeping the
        // previous name.
        if( name != null && name.Length > 1 ) {
            m_Name = name;
        } else {
            Debug.LogError("Invalid name: " + name);
        }
    }
    
    public virtual String GetTextureName() {
        return m_TextureName;
    }
    
    public virtual void SetTextureName(String n) {
        m_TextureName = n;
    }
    
    public virtual void SetPos(Vector2 pos) {
        m_Dimensions = new Rect(pos.x, pos.y, m_Dimensions.width, m_Dimensions.height);
    }
    
    public virtual void SetPos(float x, float y) {
        m_Dimensions.x = x;
        m_Dimensions.y = y;
    }
    
    public virtual Vector2 GetPos() {
        return new Vector2(m_Dimensions.x, m_Dimensions.y);
    }
    
    public virtual void NotifyChanged() {
		UISystem.NotifyContentsChanged();
	}

	public virtual void Update() {}

    public virtual void OnRemove() {}
    
    [Serializable]
    public enum Axis {
        X,
        Y
    };
    
    /// <summary>
    /// Treats pos as an offset from the chosen screen edge or centre. Later checks win: Right
    /// overrides HCentre, Left overrides both, and Bottom overrides Top. Example on a 1024x768
    /// screen with size (200,100), pos (10,20) and HCentre|Bottom: x = (1024-200)/2+10 = 422, y =
    /// 768-100+20 = 688.
    /// </summary>
    protected virtual Vector2 CalcScreenAlignedPosition(int align, Vector2 size, Vector2 pos) {
        Vector2 newPos = pos;
        
        Vector2 cameraSpace = UISystem.GetScreenRes();
        
        if( (align & Alignment2D.HCentre) != 0 ) {
            newPos.x = ((cameraSpace.x - size.x) / 2) + pos.x;
        }
        
        if( (align & Alignment2D.VCentre) != 0 ) {
            newPos.y = ((cameraSpace.y - size.y) / 2) + pos.y;
        }
        
        if( (align & Alignment2D.Right) != 0 ) {
            newPos.x = cameraSpace.x - size.x + pos.x;
        }
        
        if( (align & Alignment2D.Left) != 0 ) {
            newPos.x = pos.x;
        }
        
        if( (align & Alignment2D.Top) != 0 ) {
            newPos.y = pos.y;
        }
        
        if( (align & Alignment2D.Bottom) != 0 ) {
            newPos.y = cameraSpace.y - size.y + pos.y;
        }

        return newPos;
    }
    
    public virtual void Setup(UIControlDef def) {
        // Size is applied before position so CalcScreenAlignedPosition sees the new size through
        // GetSize.
        if (def.has_Size)          SetSize((int)def.Size.x, (int)def.Size.y);

        if (def.has_PreferredPos) {
	        if (def.has_Align) {
		        Vector2 pos = CalcScreenAlignedPosition(def.Align, GetSize(), def.PreferredPos);
	            SetPos(pos);
			} else {
        	    SetPos(def.PreferredPos);
			}
		}
        if (def.has_UVs_Normal)    SetUVs(new Vector2(def.UVs_Normal.x, def.UVs_Normal.y), new Vector2(def.UVs_Normal.z, def.UVs_Normal.w));
        // These are assigned directly, skipping SetName's length check and NotifyChanged.
        if (def.has_Name)          m_Name = def.Name;
        if (def.has_TextureName)   m_TextureName = def.TextureName;
        if (def.has_ZOffset)       m_ZOffset = def.ZOffset;
        if (def.has_Colour)        m_Colour = def.Colour;
    }
    
    public virtual void Move(Vector2 v) {
        m_Dimensions.x += v.x;
        m_Dimensions.y += v.y;
    }
    
    public virtual UIControl FindControl(String name) {
        // Depth-first: checks this control before its children, in insertion order, and returns
        // the first match.
        if(GetName().CompareTo(name) == 0) {
            return this;
        }

        if(m_Children != null) {
            for(int i=0; i<  m_Children.length; ++i) {
                UIControl c = (UIControl)m_Children[i]; 
                if(c != null) {
                    UIControl cc = c.FindControl(name);
                    if(cc != null) {
                        return cc;
                    }
                }
            }
        }
        return null;
    }
    
    /// <summary>
    /// Scales width and height by the same factor so the chosen axis reaches sizePixels, clamped to
    /// [min,max]; e.g. a 50x30 control with sizePixels 100 on X gets scale 2 and becomes 100x60. A
    /// zero size on that axis gives an infinite ratio, which the clamp reduces to max.
    /// </summary>
    public virtual void ScaleUniformlyToPixelsMinMax(int sizePixels, Axis axis, float min, float max) {
        float scale = 0.0f; 
        Rect d = GetDimensions();
        if(axis == Axis.X) {
            float sizeX = d.width;
            scale = sizePixels / sizeX;
        } else {
            float sizeY = d.height;
            scale = sizePixels / sizeY;
        }
        scale = Mathf.Clamp(scale, min, max);
        SetDimensions(new Rect(d.x, d.y, d.width*scale, d.height*scale));
    }

    public virtual void ScaleUniformlyToPixels(int sizePixels, Axis axis) {
        // A lower bound of 0 turns a negative ratio into a zero size; the upper bound only matters
        // for near-zero sizes.
        ScaleUniformlyToPixelsMinMax(sizePixels, axis, 0.0f, 100000.0f);
    }

    /// <summary>
    /// Places the control within its parent's size, or within the screen if it has no parent, with
    /// no extra offset. A local position is enough because ComputeFinalDimensions adds the parent's
    /// position. Axes without a flag stay at 0, and the same override order as
    /// CalcScreenAlignedPosition applies.
    /// </summary>
    public virtual void Align(int flags) {
        float sx = GetParent() != null ? GetParent().Width() : Screen.width;
        float sy = GetParent() != null ? GetParent().Height() : Screen.height;
        Vector2 pos = new Vector2(0,0);
        if((flags & Alignment2D.HCentre) != 0)
            pos.x = (sx-Width())*0.5f;
        if((flags & Alignment2D.VCentre) != 0)
            pos.y = (sy-Height())*0.5f;
        if((flags & Alignment2D.Right) != 0)
            pos.x = sx-Width();
        if((flags & Alignment2D.Left) != 0)
            pos.x = 0;
        if((flags & Alignment2D.Top) != 0)
            pos.y = 0;
        if((flags & Alignment2D.Bottom) != 0)
            pos.y = sy-Height();
        SetPos(pos);
	}
		
}
