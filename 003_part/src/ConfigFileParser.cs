/*
 * A FileParser that adds a ConfigLineProcessor and sets it as Processor before base.Start, which
 * uses Processor.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public class ConfigFileParser : FileParser
{
	public ConfigFileParser() : base()
	{
	}
	
	public override void Start()
	{
		gameObject.AddComponent(typeof(ConfigLineProcessor));
		Processor = (gameObject.GetComponent(typeof(ConfigLineProcessor)) as ConfigLineProcessor);
		base.Start();
	}
}
