/*
 * Checks the key and value configuration readers. The Priralin parser is run on strings, text
 * assets and resources and read through its typed getters, numbered overrides and defaults. The
 * Config component stores parsed values through PlayerPrefs. FileParser hands each line to a
 * LineProcessor. xUnit builds a new instance for every test, so each one starts after
 * Scene.Fresh().
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ConfigTests
{
    public ConfigTests() { Scene.Fresh(); }

    [Fact]
    public void PriralinConfigParsesKeyValueLinesAndMerges()
    {
        // In this text "$ settings" is a comment line, and "speed_2 4 $ faster" gives speed_2 the
        // value 4 once its trailing comment is cut. "empty $" leaves an empty value, and "last 7"
        // is still read though no newline ends it.
        var c = Priralin.ConfigFileParser.ParseString(
            "$ settings\r\nspeed 2.5\nspeed_2 4 $ faster\ntitle Hello World\ncolour 255,128,0\nitem0 a\nitem1 b\nitem3 c\nempty $\nlast 7");
        Assert.Equal(2.5f, c.GetFloat("speed"));
        // An override number n reads key_n when it is present (speed_2 is 4). Otherwise it falls
        // back to the plain key: speed_3 is absent, so the result is 2.5.
        Assert.Equal(4f, c.GetFloat_Override("speed", 2));
        Assert.Equal(2.5f, c.GetFloat_Override("speed", 3));
        Assert.Equal(7, c.GetInt_Override("missing", 1, 7));
        Assert.Equal(4, c.GetInt_Override("speed", 2));
        Assert.Equal("Hello World", c.GetString("title"));
        Assert.Equal("", c.GetString("empty"));
        Assert.Equal("x", c.GetString("$ settings", "x"));
        // Colour parts are 0 to 255 values divided by 255, with alpha 1, so 255,128,0 becomes (1,
        // 0.502, 0, 1).
        Assert.Equal(new Color(1, 128 / 255f, 0, 1), c.GetColor("colour", Color.black));
        // Counting stops at the first missing index: item0 and item1 count, item2 is absent, so
        // item3 is never reached.
        Assert.Equal(2, c.CountItems("item"));
        Assert.Equal(7, c.GetInt("last"));

        // Passing existing contents merges into that same object and returns it: speed becomes 9
        // while title stays.
        Assert.Same(c, Priralin.ConfigFileParser.ParseString("speed 9", c));
        Assert.Equal(9f, c.GetFloat("speed"));
        Assert.Equal("Hello World", c.GetString("title"));

        Assert.Equal(3, Priralin.ConfigFileParser.ParseTextAsset(new TextAsset("lives 3")).GetInt("lives"));
        Assert.Equal(1, Priralin.ConfigFileParser.ParseTextResource("Specific/Config").GetInt("free_version"));
        Assert.False(Priralin.ConfigFileParser.ParseTextResource("Specific/Missing").ContainsKey("free_version"));
    }

    [Fact]
    public void PriralinConfigGettersFallBackToDefaults()
    {
        var c = Priralin.ConfigFileParser.ParseString("n many\ncolour 1,2\nkeyonly");
        Assert.Equal(5, c.GetInt("missing", 5));
        // A value that is no number gives the default. For the override, n_2 is absent and the
        // fallback n is "many", so the result is also the default 7.
        Assert.Equal(5, c.GetInt("n", 5));
        Assert.Equal(2.5f, c.GetFloat("n", 2.5f));
        Assert.Equal(7, c.GetInt_Override("n", 2, 7));
        Assert.Equal(Color.white, c.GetColor("colour", Color.white));
        Assert.Contains("Invalid color: 1,2", Scene.Output.ToString());
        // A key with nothing after it on its line is not stored at all.
        Assert.False(c.ContainsKey("keyonly"));
        Assert.False(c.ContainsKey(null));
        Assert.Equal("d", new Priralin.ConfigFileContents(null).GetString("n", "d"));
    }

    [Fact]
    public void ConfigComponentStoresRoundedNumbersAndParsesAgainOnceItsFlagIsCleared()
    {
        var parser = new GameObject("Config").AddComponent<ConfigFileParser>();
        parser.ConfigFile = new TextAsset("lives 3\nratio 1.6\nname Bob\n");
        parser.ConfigFile2 = new TextAsset("lives 4");
        PlayerLoop.RunFrame();
        // ConfigFile2 is read after ConfigFile, so its lives 4 wins over 3. ratio 1.6 is kept
        // rounded to 2.
        Assert.Equal(4, Config.GetInt("lives"));
        Assert.Equal(2, Config.GetInt("ratio"));
        Assert.Equal("Bob", Config.GetString("name"));
        Assert.Equal(0, Config.GetInt("missing"));
        Config.SetInt("lives", 9);
        Config.SetString("name", "Ann");
        Assert.Equal(9, Config.GetInt("lives"));
        Assert.Equal("Ann", PlayerPrefs.GetString("conf_name"));

        // While the parsed flag is still set, another frame does not parse again, so the set 9
        // stays. Deleting all PlayerPrefs clears the flag, and the next frame brings back the
        // files' values.
        PlayerLoop.RunFrame();
        Assert.Equal(9, Config.GetInt("lives"));
        PlayerPrefs.DeleteAll();
        PlayerLoop.RunFrame();
        Assert.Equal(4, Config.GetInt("lives"));
        Assert.Equal("Bob", Config.GetString("name"));
    }

    class Recorder : LineProcessor
    {
        public readonly List<string> Calls = new List<string>();
        public override bool ProcessLine(string s)
        {
            if (s != "whole line") return false;
            Calls.Add("line");
            return true;
        }
        public override bool ProcessFloat(string key, float number) { Calls.Add(key + "=" + number); return key != "declined"; }
        public override bool ProcessString(string key, string s) { Calls.Add(key + ":" + s); return true; }
        public override void FinishedLoading() => Calls.Add("done");
    }

    [Fact]
    public void FileParserSendsNumbersAndStringsToItsProcessor()
    {
        var go = new GameObject("Parser");
        var recorder = go.AddComponent<Recorder>();
        var parser = go.AddComponent<FileParser>();
        parser.Processor = recorder;
        parser.ConfigFile = new TextAsset("// comment\n\nwhole line\nsize 12\npos 128,64\ndeclined 3\nname\tHello there\r\nflag\n");
        PlayerLoop.RunFrame();
        // Comment and blank lines give no calls. A number that ProcessFloat declines is offered
        // again as a string. "128,64" is no float. A tab also parts key from value, the \r is
        // dropped, and a bare key gives an empty string.
        Assert.Equal(new[] { "line", "size=12", "pos:128,64", "declined=3", "declined:3", "name:Hello there", "flag:", "done" }, recorder.Calls);
    }
}
