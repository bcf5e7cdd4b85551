/*
 * A line processor that accepts every parsed number and string and stores each one in PlayerPrefs
 * under VariablePrefix plus the key.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using Object=System.Object;
using Boo.Lang.Runtime;

[System.Serializable]
public class ConfigLineProcessor : LineProcessor
{
	public string VariablePrefix;
	
	public ConfigLineProcessor() : base()
	{
		VariablePrefix = "conf_";
	}

	public override bool ProcessFloat(string key, float number)
	{
		// Numbers are stored as rounded ints, so 3.7 becomes 4 and 2.5 becomes 2.
		int n = Mathf.RoundToInt(number);
		PlayerPrefs.SetInt(RuntimeServices.op_Addition(VariablePrefix, key), n);
		return true;
	}

	public override bool ProcessString(string key, string s)
	{
		PlayerPrefs.SetString(RuntimeServices.op_Addition(VariablePrefix, key), s);
		return true;
	}
}
