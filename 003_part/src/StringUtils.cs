/*
 * Parses comma-separated number strings into Unity vectors. BreakDownVector turns the text into
 * boxed floats. Each ParseVec method then checks that it got enough of them and unboxes the first
 * two, three or four.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using Object=System.Object;
using Boo.Lang.Runtime;
using Array = UnityScript.Lang.Array;

[System.Serializable]
public partial class StringUtils : Object
{
	public StringUtils() : base()
	{
	}

	/// <summary>
	/// The comma-separated numbers of s as boxed floats, or null when a part is not a number.
	/// </summary>
	public static Array BreakDownVector(string s)
	{
		// A null input returns null, so the ParseVec callers throw their own exception rather than
		// a null reference error.
		if (s == null) return null;
		Array array = new Array();
		foreach (string part in s.Split(','))
		{
			float f;
			// A single bad part fails the whole string, so "1,x" and "" both give null. Spaces
			// around a number are allowed, so "1, 2" parses.
			if (!float.TryParse(part, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out f)) return null;
			array.Add(f);
		}
		return array;
	}

	public static Vector2 ParseVec2(string s)
	{
		Array array = BreakDownVector(s);
		// Extra parts are ignored, so "1,2,3" yields (1, 2). A null input, a non-number part or
		// fewer than two parts throws.
		if (RuntimeServices.EqualityOperator(array, null) || array.length < 2)
		{
			throw new Exception(RuntimeServices.op_Addition(RuntimeServices.op_Addition("Error parsing vector 2 string '", s), "'"));
		}
		return new Vector2(RuntimeServices.UnboxSingle(array[0]), RuntimeServices.UnboxSingle(array[1]));
	}

	public static Vector4 ParseVec4(string s)
	{
		Array array = BreakDownVector(s);
		// Needs at least four parts. "1,2,3" throws, and any part after the fourth is dropped.
		if (RuntimeServices.EqualityOperator(array, null) || array.length < 4)
		{
			throw new Exception(RuntimeServices.op_Addition(RuntimeServices.op_Addition("Error parsing vector 4 string '", s), "'"));
		}
		return new Vector4(RuntimeServices.UnboxSingle(array[0]), RuntimeServices.UnboxSingle(array[1]), RuntimeServices.UnboxSingle(array[2]), RuntimeServices.UnboxSingle(array[3]));
	}

	public static Vector3 ParseVec3(string s)
	{
		Array array = BreakDownVector(s);
		if (RuntimeServices.EqualityOperator(array, null) || array.length < 3)
		{
			throw new Exception(RuntimeServices.op_Addition(RuntimeServices.op_Addition("Error parsing vector 3 string '", s), "'"));
		}
		return new Vector3(RuntimeServices.UnboxSingle(array[0]), RuntimeServices.UnboxSingle(array[1]), RuntimeServices.UnboxSingle(array[2]));
	}
}
