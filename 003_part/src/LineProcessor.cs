/*
 * A base handler whose methods decline everything. FileParser tries ProcessLine first, then
 * ProcessFloat or ProcessString, and calls FinishedLoading at the end.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using Object=System.Object;
using Boo.Lang.Runtime;

[System.Serializable]
public class LineProcessor : MonoBehaviour
{
	public virtual bool ProcessLine(string s)
	{
		return false;
	}

	public virtual bool ProcessFloat(string key, float number)
	{
		return false;
	}

	public virtual bool ProcessString(string key, string s)
	{
		return false;
	}

	public virtual void FinishedLoading()
	{
	}
}
