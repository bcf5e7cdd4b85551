using System;
using UnityEngine;
using UnityScript.Lang;
using Object=System.Object;
using Boo.Lang.Runtime;

[System.Serializable]
public partial class FileParser : MonoBehaviour
{
	public TextAsset ConfigFile;
	public TextAsset ConfigFile2;
	public TextAsset ConfigFile3;
	public TextAsset ConfigFile4;
	public TextAsset ConfigFile5;
	public TextAsset ConfigFile6;
	public LineProcessor Processor;
	public string UniqueId;
	public bool ParseOnlyAtStartup;

    /// <summary>
    /// Files are parsed in field order. FinishedLoading is called even when no file is assigned,
    /// and Processor must not be null.
    /// </summary>
    public virtual void Start()
	{
		if (ConfigFile != null) ParseFile(ConfigFile);
		if (ConfigFile2 != null) ParseFile(ConfigFile2);
		if (ConfigFile3 != null) ParseFile(ConfigFile3);
		if (ConfigFile4 != null) ParseFile(ConfigFile4);
		if (ConfigFile5 != null) ParseFile(ConfigFile5);
		if (ConfigFile6 != null) ParseFile(ConfigFile6);
		Processor.FinishedLoading();
	}
	
	public virtual void ParseFile(TextAsset  file)
	{
		string text = file.text;
		string name = file.name;
		ParseText(text, name);
		// The flag is set only after a file is parsed. CheckParsed re-runs Start whenever it isn't
		// 1, for example after PlayerPrefs are cleared.
		PlayerPrefs.SetInt(RuntimeServices.op_Addition("___ParsedConfigFile", UniqueId), 1);
	}

	public virtual void CheckParsed() 
	{
		if (PlayerPrefs.GetInt(RuntimeServices.op_Addition("___ParsedConfigFile", UniqueId)) != 1) Start();
	}

	public virtual void Update() 
	{
		if (!ParseOnlyAtStartup) CheckParsed();
	}
}
