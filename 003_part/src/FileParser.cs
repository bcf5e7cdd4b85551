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

	/// <summary>
	/// Feeds each line to Processor: ProcessLine first, then "key value" split at the first space or
	/// tab. A value that is a number (invariant culture, so "128,64" is not one) goes to
	/// ProcessFloat, and to ProcessString when that declines it or it is no number. Blank lines and
	/// lines starting with "//" are skipped.
	/// </summary>
	public virtual void ParseText(string text, string name)
	{
		foreach (string raw in text.Split('\n'))
		{
			string line = raw.Trim();
			if (line.Length == 0 || line.StartsWith("//") || Processor.ProcessLine(line)) continue;
			int split = line.IndexOfAny(new char[] { ' ', '\t' });
			string key = (split < 0) ? line : line.Substring(0, split);
			string value = (split < 0) ? string.Empty : line.Substring(split + 1);
			float number;
			bool isNumber = float.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number);
			if (isNumber && Processor.ProcessFloat(key, number)) continue;
			if (!Processor.ProcessString(key, value)) Debug.LogWarning(RuntimeServices.op_Addition(RuntimeServices.op_Addition(name, ": line not used: "), line));
		}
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
