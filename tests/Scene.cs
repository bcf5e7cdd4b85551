using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

// The engine and the game keep static state, so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs a scene as the host does: a fresh engine, PlayerPrefs in a new temporary file, and the
/// console captured.
/// </summary>
public static class Scene
{
    public static StringWriter Output;

    public static void Fresh()
    {
        System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
        PlayerLoop.Reset();
        PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "PriralinTests.PlayerPrefs.txt");
        File.Delete(PlayerPrefs.FilePath);
        PlayerPrefs.Reload();
        Output = new StringWriter();
        Console.SetOut(Output);
    }

    public static string Start(string scene, params string[] script)
    {
        Fresh();
        Host.Load(scene);
        return Run(script);
    }

    /// <summary>Goes on from the current frame; script times are on the same clock.</summary>
    public static string Run(params string[] script)
    {
        Host.Run(script);
        return Output.ToString();
    }

    /// <summary>A sample script's events from one time up to another, and a quit at the end.</summary>
    public static string[] Sample(string file, float from, float until) =>
        File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "samples", file))
            .Where(l => l.Trim().Length > 0 && !l.StartsWith("#") && float.Parse(l.Split(' ')[0]) is var t && t >= from && t < until)
            .Append(until + " quit").ToArray();

    /// <summary>A mouse click at a point in screen space, origin bottom-left.</summary>
    public static string[] Click(float t, float x, float y) =>
        new[] { t + " mouse " + x + " " + y + " down", (t + 0.1f) + " mouse " + x + " " + y + " up" };

    /// <summary>Clicks the GUI button whose label starts so, found in a show of the current frame.</summary>
    public static void ClickGui(float t, string label)
    {
        Run(t + " show");
        var m = Regex.Matches(Output.ToString(), @"gui Button \(x:([\d.]+), y:([\d.]+), width:([\d.]+), height:([\d.]+)\) """ + Regex.Escape(label) + @"""").Last();
        float x = float.Parse(m.Groups[1].Value) + float.Parse(m.Groups[3].Value) / 2;
        float y = float.Parse(m.Groups[2].Value) + float.Parse(m.Groups[4].Value) / 2;
        Run(Click(t + 0.1f, x, Screen.height - y));
    }

    public static UIControl Control(string name) => UISystem.GetControlByName(name);
}
