/*
 * Static helpers that read and write integers and strings in PlayerPrefs under the prefixed key,
 * so values that ConfigLineProcessor stored with its default prefix can be read back here.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using Object=System.Object;
using Boo.Lang.Runtime;

[System.Serializable]
public class Config : Object
{
	/// <summary>
	/// This has to match ConfigLineProcessor.VariablePrefix. For example, GetInt("speed") reads the
	/// PlayerPrefs key "conf_speed".
	/// </summary>
	[NonSerialized] private static string VariablePrefix = "conf_";

	public static int GetInt( string key )
	{
		return PlayerPrefs.GetInt( RuntimeServices.op_Addition(VariablePrefix,key));
	}
	
	public static string GetString( string key )
	{
		return PlayerPrefs.GetString( RuntimeServices.op_Addition(VariablePrefix,key));
	}
	
	public static void SetInt( string key, int val )
	{
		PlayerPrefs.SetInt( RuntimeServices.op_Addition(VariablePrefix,key), val );
	}
	
	public static void SetString( string key, string val )
	{
		PlayerPrefs.SetString( RuntimeServices.op_Addition(VariablePrefix,key), val );
	}
}
