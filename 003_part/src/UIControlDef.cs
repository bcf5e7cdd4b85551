/*
 * Plain record of one control definition read from text, with every value paired with a has_ flag
 * that records whether the source supplied it. Setup methods apply only flagged fields, so unset
 * values keep the control's own defaults.
 */
using UnityEngine;
using System;


[Serializable]
public class UIControlDef
{
   
	public UIControlDef()
	{
	    // Text colour starts white, although has_TextColour stays false until the parser sets it.
	    TextColour = Color.white;
	}
	
		
    public bool has_Name;
    public String Name;
    public bool has_TextureName;
    public String TextureName;
    public bool has_ZOffset;
    public float ZOffset;
    public bool has_Type;
    public String Type;
    public bool has_UVs_Normal;
    /// <summary>
    /// Normalised texture coordinates packed as (minU, minV, maxU, maxV), as produced by the
    /// factory's ComputeTCV4.
    /// </summary>
    public Vector4 UVs_Normal;
    public bool has_UVs_Ghost;
    public Vector4 UVs_Ghost;
    public bool has_UVs_Down;
    public Vector4 UVs_Down;
    public bool has_Size;

    public Vector2 Size;
    public bool has_PreferredPos;
    public Vector2 PreferredPos;
    public bool has_Text;
    public String Text;
    public bool has_FontName;
    public String FontName;
    public bool has_FontSize;
    public int FontSize;
    public bool has_CharsPerLine;
    public int CharsPerLine;
    public bool has_Colour;
    public Color Colour;
    public bool has_TextColour;
    public Color TextColour;
    public bool has_TextAlign;
    public int TextAlign;
    public bool has_Align;
    public int Align;
    public bool has_DoubleText;
    /// <summary>
    /// Holds 1 when the source value was exactly "true", otherwise 0.
    /// </summary>
    public int UseDoubleText;
    
    public bool has_UVDisplacement;
    public Vector2 UVDisplacement;
    
    public virtual String DebugText() {
        // The local named Text hides the field, so the field is reached through this.Text.
        String Text = String.Empty;
        Text += "Name(" + Name + ") ";
        Text += "Type(" + Type + ") ";
        Text += "UVs_Normal(" + UVs_Normal + ") ";
        Text += "UVs_Ghost(" + UVs_Ghost + ") ";
        Text += "UVs_Down(" + UVs_Down + ") ";
        Text += "Size(" + Size + ") ";
        Text += "PreferredPos(" + PreferredPos + ") ";
        Text += "zOffset(" + ZOffset + ") ";
        Text += "Text(" + this.Text + ") ";
        Text += "FontName(" + FontName + ") ";
        Text += "CharsPerLine(" + CharsPerLine + ") ";
        Text += "TextColour(" + TextColour + ") ";
        Text += "TextAlign(" + TextAlign + ") ";
        Text += "UseDoubleText(" + UseDoubleText + ") ";
        Text += "UVDisplacement(" + UVDisplacement + ") ";
        return Text;
    }
}
