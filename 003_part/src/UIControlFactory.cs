/*
 * Builds UIControlDef records from key/value callbacks and later turns them into controls by type
 * name. A name key opens a new record, and every other per-control key fills the most recently
 * opened one, so key order within the source matters. CreateControl looks up a definition by name,
 * instantiates the matching control class and runs its Setup. The constructor also registers the
 * instance in a static slot that Instance returns.
 */
using UnityEngine;
using System;


[Serializable]
public class UIControlFactory : LineProcessor
 {
    protected UnityScript.Lang.Array m_Entries;
    [NonSerialized] private static UIControlFactory s_Instance;
    [NonSerialized] private static bool s_HasInstance;
    
    protected Vector2 m_TexSize;
    
    public virtual Vector2 TexSize() {
	    return m_TexSize;
	}
    
    public UIControlFactory() {
        m_TexSize = new Vector2(512,512);
        // Each new factory replaces the stored instance, so Instance returns the one constructed
        // last.
        s_Instance = this;
        m_Entries = new UnityScript.Lang.Array();
        s_HasInstance = true;
    }

    public static UIControlFactory Instance() {
        return s_Instance;
    }

    public static bool HasInstance() {
        return s_HasInstance;
    }
    
    /// <summary>
    /// Turns a pixel origin string plus a pixel size into normalised corners. Example with a
    /// 512x512 texture, an origin parsed as (64,128) and size (32,32): x = 0.125, y = 0.25, z =
    /// 0.1875, w = 0.3125.
    /// </summary>
    public virtual Vector4 ComputeTCV4(String s, Vector2 size) {
		Vector2 touse = StringUtils.ParseVec2(s);
        Vector4 ret = new Vector4();
        ret.x = touse.x/m_TexSize.x;
        ret.y = touse.y/m_TexSize.y;
        ret.z = ret.x + size.x/m_TexSize.x;
        ret.w = ret.y + size.y/m_TexSize.y;
        return ret;
	}
    
    public override bool ProcessFloat(String key, float number) {
	    // Float keys are compared as given, without the lower-casing done in ProcessString, and
	    // need an entry already opened by a name key.
	    if(m_Entries.length == 0) {
            Debug.LogError("Error: we still don't have an element, cannot process '" + key + "'");
            return false;
        }
        UIControlDef e = m_Entries[m_Entries.length-1] as UIControlDef;
	
        if(key == "line_length") {
            e.CharsPerLine = (int)number;
            e.has_CharsPerLine = true;
            return true;
        } else if(key == "font_size") {
            e.FontSize = (int)number;
            e.has_FontSize = true;
            return true;
        } else if(key == "zoffset") {
            e.has_ZOffset = true;
            e.ZOffset = number;
            return true;
        }
        return false;
    }
    
    public override bool ProcessString(String key, String s) {
        // Lower-casing lets keys match regardless of case; values keep their case.
        key = key.ToLower();
        
        // Handled before the entry check, so it may come before any name; it affects only uvs_
        // keys processed after it.
        if(key == "@tex_size") {
            m_TexSize = StringUtils.ParseVec2(s);
            return true;
        } else if(key == "name") {
            UIControlDef e = new UIControlDef();
            e.Name = s;
            e.has_Name = true;
            m_Entries.Add(e);
            return true;
        } else {
            if(m_Entries.length == 0) {
                Debug.LogError("Error: we still don't have an element, cannot process '" + key + "'");
                return false;
            }
            
            UIControlDef e2 = m_Entries[m_Entries.length-1] as UIControlDef;
        
            if(key == "texture") {
                e2.has_TextureName = true;
                e2.TextureName = s.Trim();
                return true;
            } else if(key == "text") {
                
                e2.Text = s.Trim();
                e2.has_Text = true;
                return true;
            } else if(key == "font") {
                
                e2.FontName = s;
                e2.has_FontName = true;
                return true;
            } else if(key == "type") {
                e2.Type = s;
                e2.has_Type = true;
                return true;
            } else if(key == "size") {
                e2.Size = StringUtils.ParseVec2(s);
                e2.has_Size = true;
                return true;
            } else if(key == "pixel_pos") {
                e2.PreferredPos = StringUtils.ParseVec2(s);
                e2.has_PreferredPos = true;
                return true;
            } else if(key == "uvs_displ") {
                e2.UVDisplacement = StringUtils.ParseVec2(s);
                e2.has_UVDisplacement = true;
                return true;
            } else if(key == "colour") {
                e2.Colour = StringUtils.ParseVec4(s);
                e2.has_Colour = true;
                return true;
            } else if(key == "text_colour") {
                e2.TextColour = StringUtils.ParseVec4(s);
                e2.has_TextColour = true;
                return true;
            } else if(key == "uvs_down") {
                // Uses the entry's current Size, so size must come before uvs_down, uvs_normal and
                // uvs_ghost; otherwise the size is (0,0) and the rectangle collapses to its
                // origin.
                e2.UVs_Down = ComputeTCV4(s, e2.Size);
                e2.has_UVs_Down = true;
                return true;
            } else if(key == "uvs_normal") {
                e2.UVs_Normal = ComputeTCV4(s, e2.Size);
                e2.has_UVs_Normal = true;
                return true;
            } else if(key == "uvs_ghost") {
                e2.UVs_Ghost = ComputeTCV4(s, e2.Size);
                e2.has_UVs_Ghost = true;
                return true;
            } else if(key == "doubletext") {
                // Only the exact lower-case value true enables it; any other text stores 0 but
                // still counts as supplied.
                if(s == "true")
                    e2.UseDoubleText = 1;
                else
                    e2.UseDoubleText = 0;
                e2.has_DoubleText = true;
                return true;
            } else if(key == "textalign") {
                e2.TextAlign = Alignment2D.FromString(s);
                // FromString returns 0 when no keyword matches, which equals Invalid, so the key
                // is rejected and the flag stays unset.
                if(e2.TextAlign != Alignment2D.Invalid) {
                    e2.has_TextAlign = true;
                    return true;
                } else {
                    Debug.Log("Invalid alignment string");
                    return false;
                }
            } else if(key == "align") {
                e2.Align = Alignment2D.FromString(s);
                if(e2.Align != Alignment2D.Invalid) {
                    e2.has_Align = true;
                    return true;
                } else {
                    Debug.Log("Invalid alignment string");
                    return false;
                }
            }
        }
        
        return false;
    }
    
    /// <summary>
    /// Linear search with case-sensitive equality; when names repeat, the earliest entry wins.
    /// </summary>
    public virtual UIControlDef FindDefByName(String Name) {
	    int size = m_Entries.length;
        for ( int i=0; i != size; i++ ) {
            UIControlDef elm = m_Entries[i] as UIControlDef;
            if(elm.Name == Name) {
              return elm;
            }
        }
        return null;	
	}
    
    public virtual UIControl CreateControl(String Name) {
        UIControlDef def = FindDefByName(Name);

        if(def == null) {
            Debug.LogError("Error: Could not create hud element '" + Name + "' because it's definition has not been found.");
            return null;
        }
        return CreateControlFromDef(def);
    }
    
    /// <summary>
    /// Built-in type names map straight to control classes. Any other type is looked up as the name
    /// of another definition and built recursively, and this definition's Setup then runs on the
    /// result, so its flagged fields override the base's. Example: OkButton of type BigButton, with
    /// BigButton of type Button, gives a UIControl_Button set up with BigButton's values and then
    /// with OkButton's. An unresolved type returns null.
    /// </summary>
    private UIControl CreateControlFromDef(UIControlDef def) {
        UIControl ret = null;
        
        if(def.Type == "Button") {
            ret = new UIControl_Button();
        } if(def.Type == "TextButton") {
            ret = new UIControl_TextButton();
        } else if(def.Type == "TextureRegion") {
            ret = new UIControl_TextureRegion();
        } else if(def.Type == "TextWithBackground") {
            ret = new UIControl_TextWithBackground();
        } else if(def.Type == "Text") {
            ret = new UIControl_Text();
        } else if(def.Type == "Sprite") {
            ret = new UIControl_Sprite();
        } else if(def.Type == "Checkbox") {
            ret = new UIControl_Checkbox();
        } else if(def.Type == "Scroller") {
            ret = new UIControl_Scroller();
        }

        if(ret == null) {
            UIControlDef e = FindDefByName(def.Type);
            if(e != null) {
                ret = CreateControlFromDef(e);
            }
        }
            
        if(ret != null) {
            ret.Setup(def);
        }
        
        return ret;
    }
 }
