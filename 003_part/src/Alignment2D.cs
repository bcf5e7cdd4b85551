/*
 * Bit flags for 2D alignment and a parser that turns a text description into a combination of
 * them; positioning code tests the result with bitwise AND.
 */
using UnityEngine;
using System;

[Serializable]
public class Alignment2D
{
    [NonSerialized]
    public static int Invalid = 0;
    
	[NonSerialized]
	public static int HCentre = 1<<0;
	[NonSerialized]
	public static int VCentre = 1<<1;
	[NonSerialized]
	public static int Left = 1<<2;
	[NonSerialized]
	public static int Right = 1<<3;
	[NonSerialized]
	public static int Top = 1<<4;
	[NonSerialized]
	public static int Bottom = 1<<5;
	
	public static int FromString(String s) {
	    // Matches substrings, so "topleft" or "top left" yields Top|Left; a string with no keyword
	    // returns 0, which equals Invalid.
	    int f = 0;
	    if(s.IndexOf("left") != -1)     f |= Alignment2D.Left;
	    if(s.IndexOf("hcentre") != -1 )  f |= Alignment2D.HCentre;
	    if(s.IndexOf("vcentre") != -1 ) f |= Alignment2D.VCentre;
	    if(s.IndexOf("right") != -1)    f |= Alignment2D.Right;
	    if(s.IndexOf("top") != -1)      f |= Alignment2D.Top;
	    if(s.IndexOf("bottom") != -1)   f |= Alignment2D.Bottom;
	    return f;
	}
}
