// The start: plays Unity's part. It builds a scene's objects as Unity would load them, then runs
// the player loop frame by frame on the simulated clock, feeding it the input of a script.
// Usage: host game|demo SCRIPT
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Host
{
    public static int Main(string[] args)
    {
        if (args.Length != 2)
        {
            Console.Error.WriteLine("usage: host game|demo SCRIPT");
            return 2;
        }
        Load(args[0]);
        Run(File.ReadAllLines(args[1]));
        return 0;
    }

    /// <summary>
    /// Builds a scene: a main camera and the UI definitions parsed into a UIControlFactory, added
    /// first so the definitions exist before the scene's own scripts start.
    /// </summary>
    public static void Load(string scene)
    {
        new GameObject("Main Camera").AddComponent<Camera>();
        var ui = new GameObject("UI");
        var parser = ui.AddComponent<FileParser>();
        parser.ConfigFile = (TextAsset)Resources.Load("UISystem/UIDefinitions", typeof(TextAsset));
        parser.Processor = ui.AddComponent<UIControlFactory>();
        if (scene == "game")
        {
            new GameObject("Game").AddComponent<game>();
            new GameObject("DebugUtils").AddComponent<DebugUtils>();
        }
        else if (scene == "demo")
            new GameObject("UISystemDemo").AddComponent<UISystemDemo>();
        else
            throw new ArgumentException("unknown scene: " + scene);
    }

    /// <summary>
    /// Runs the loop until the script's last event or its quit. One event a line, # comments, times in
    /// seconds: T mouse X Y down|up|move, T focus true|false, T pause true|false, T screen W H, T show,
    /// T quit. Mouse positions are in screen space, origin bottom-left.
    /// </summary>
    public static void Run(IEnumerable<string> script)
    {
        var events = script.Select(l => l.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
            .Where(e => e.Length >= 2).OrderBy(e => Number(e[0])).ToList();
        int next = 0;
        bool quit = false;
        while (!quit && next < events.Count)
        {
            float now = (Time.frameCount + 1) * PlayerLoop.Step;
            bool show = false;
            for (; next < events.Count && Number(events[next][0]) <= now + 0.0001f; next++)
            {
                var e = events[next];
                switch (e[1])
                {
                    case "mouse":
                        Input.SetMouse(new Vector2(Number(e[2]), Number(e[3])), e[4] == "move" ? Input.GetMouseButton(0) : e[4] == "down");
                        break;
                    case "focus": PlayerLoop.SendMessage("OnApplicationFocus", e[2] == "true"); break;
                    case "pause": PlayerLoop.SendMessage("OnApplicationPause", e[2] == "true"); break;
                    case "screen": Screen.SetResolution((int)Number(e[2]), (int)Number(e[3]), false); break;
                    case "show": show = true; break;
                    case "quit": quit = true; break;
                    default: throw new FormatException("unknown event: " + string.Join(" ", e));
                }
            }
            PlayerLoop.RunFrame();
            if (show) PlayerLoop.Show();
        }
        PlayerLoop.Quit();
    }

    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);
}
